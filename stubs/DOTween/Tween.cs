// Stand-in for DOTween (tweens, settings, eases, the updater): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InBounce,
        InElastic,
        InExpo,
        InFlash,
        OutCirc,
        OutExpo
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        LocalAxisAdd
    }

    /// <summary>
    /// A running tween: plays `duration` seconds per loop, eases the progress and hands it to its setter.
    /// The setter was built by a shortcut from the start value read when the tween was created.
    /// </summary>
    public abstract class Tween
    {
        internal Component target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal int completedLoops;
        internal bool complete;
        internal bool killed;

        internal abstract void Apply(float easedProgress);

        // Moves the tween on by dt seconds; sets `complete` once the last loop has ended.
        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed >= duration)
            {
                int passed = (int)(elapsed / duration);
                if (loops >= 0 && completedLoops + passed >= loops)
                {
                    GoToEnd();
                    return;
                }
                completedLoops += passed;
                elapsed -= passed * duration;
            }
            float p = elapsed / duration;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1)
            {
                p = 1f - p;
            }
            Apply(Easing.Evaluate(ease, p));
        }

        // Jumps to the value the last loop ends on (a Yoyo with an even number of loops ends at the start).
        internal void GoToEnd()
        {
            completedLoops = loops;
            elapsed = duration;
            bool forward = loopType != LoopType.Yoyo || (loops - 1) % 2 == 0;
            Apply(forward ? 1f : 0f);
            complete = true;
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Action<float> setter;

        internal Tweener(Component target, float duration, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.setter = setter;
        }

        internal override void Apply(float easedProgress)
        {
            setter(easedProgress);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Number of plays; -1 plays forever. Restart is the loop type.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return SetLoops(t, loops, LoopType.Restart);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.complete)
            {
                t.loops = loops < 0 ? -1 : Math.Max(1, loops);
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>true: the tween runs on unscaled time (keeps going while timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Called once on the update after the last loop ends (never inside the DOxxx call).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>Holds the live tweens; the hidden persistent updater steps them once a frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenUpdater updater;

        internal static Tweener Add(Component target, float duration, Action<float> setter)
        {
            EnsureUpdater();
            Tweener t = new Tweener(target, duration, setter);
            tweens.Add(t);
            if (duration <= 0f)
            {
                // A zero-duration tween lands at once; its OnComplete waits for the next update.
                t.duration = 0f;
                t.Apply(1f);
                t.complete = true;
            }
            return t;
        }

        /// <summary>A tween on a missing target does nothing but log, as DOTween's safe mode does.</summary>
        internal static Tweener Missing()
        {
            Debug.Log("DOTween: the target of a tween is missing; the tween is ignored");
            return new Tweener(null, 0f, e => { }) { complete = true, killed = true };
        }

        private static void EnsureUpdater()
        {
            if (updater != null)
            {
                return;
            }
            tweens.RemoveAll(t => t.target == null);
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<DOTweenUpdater>();
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0)
            {
                return;
            }
            Tween[] snapshot = tweens.ToArray();
            foreach (Tween t in snapshot)
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.target == null)
                {
                    // The target was destroyed: drop the tween without its OnComplete.
                    Remove(t);
                    continue;
                }
                float dt = t.unscaled ? unscaledDeltaTime : deltaTime;
                if (!t.complete && dt > 0f)
                {
                    // No time passed (timeScale 0 for a scaled tween): the tween holds still.
                    t.Advance(dt);
                }
                if (t.complete)
                {
                    Remove(t);
                    Fire(t);
                }
            }
        }

        /// <summary>Kills the tweens of `target`; with complete, finite ones first land on their end and call OnComplete.</summary>
        internal static int Kill(Component target, bool complete)
        {
            List<Tween> found = tweens.FindAll(t => ReferenceEquals(t.target, target));
            foreach (Tween t in found)
            {
                if (t.killed)
                {
                    continue;
                }
                Remove(t);
                if (complete && t.target != null)
                {
                    if (!t.complete && t.loops >= 0)
                    {
                        t.GoToEnd();
                    }
                    if (t.complete)
                    {
                        Fire(t);
                    }
                }
            }
            return found.Count;
        }

        private static void Remove(Tween t)
        {
            t.killed = true;
            tweens.Remove(t);
        }

        private static void Fire(Tween t)
        {
            TweenCallback callback = t.onComplete;
            t.onComplete = null;
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // As DOTween's safe mode does, an error inside a callback is logged and the other tweens go on.
                Debug.Log("DOTween: an error inside a tween callback was caught: " + e);
            }
        }
    }

    /// <summary>The hidden persistent behaviour that updates every tween once a frame.</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }

    /// <summary>The ease curves used: progress 0..1 in, eased value out (0 at 0, 1 at 1; some overshoot between).</summary>
    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.InElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    const float period = 0.3f;
                    float s = period / 4f;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - s) * (2 * Math.PI) / period));
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InFlash:
                    // Two flashes back to the start under a growing (InQuad) envelope, ending at 1.
                    double wave = Math.Sin(Math.PI * 2.5 * t);
                    return (float)(t * t * wave * wave);
                default:
                    return -t * (t - 2f);
            }
        }

        private static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}
