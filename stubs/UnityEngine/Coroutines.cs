// Stand-in for UnityEngine (coroutine yield instructions): not the package itself; only the members this project calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits while keepWaiting is true, checked once a frame.
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    // Waits in scaled time: it stalls while Time.timeScale is 0.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Waits in unscaled time, counted from the yield; at least one frame.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                {
                    until = Time.realD + seconds;
                }
                return Time.realD < until - 1e-6;
            }
        }
    }

    // Waits until after the next physics step.
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private object waitingFor;
        private int yieldFrame;
        private int yieldStep;
        private double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Wait(object yielded)
        {
            waitingFor = yielded;
            yieldFrame = Time.frameCount;
            yieldStep = Engine.physicsStep;
            if (yielded is WaitForSeconds w)
            {
                resumeAt = Time.timeD + w.seconds;
            }
            else if (yielded is CustomYieldInstruction custom)
            {
                bool start = custom.keepWaiting;
            }
        }

        // A frame's coroutine pass (afterPhysics false) or the pass after a physics step (true).
        internal bool Ready(bool afterPhysics)
        {
            if (waitingFor is WaitForFixedUpdate)
            {
                return afterPhysics && Engine.physicsStep > yieldStep;
            }
            if (afterPhysics || Time.frameCount <= yieldFrame)
            {
                return false;
            }
            if (waitingFor is WaitForSeconds)
            {
                return Time.timeD >= resumeAt - 1e-6;
            }
            if (waitingFor is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            if (waitingFor is Coroutine other)
            {
                return other.done;
            }
            return true;
        }
    }
}
