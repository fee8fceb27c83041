// Stand-in for UnityEngine (the player loop, host side): not the package itself; only the members this project calls.
// The host (start, tests) calls Engine.Frame/Run/RunUntil in place of the engine's player loop.
//
// Host API:
//   Engine.FrameStep                      real seconds per frame when Frame gets no argument (1/60)
//   Engine.Frame(seconds = -1)            one frame: Start -> Update -> coroutines -> LateUpdate ->
//                                         physics steps of Time.fixedDeltaTime in scaled time (FixedUpdate,
//                                         bodies, triggers, WaitForFixedUpdate) -> end of frame (deferred
//                                         Destroy, then a pending SceneManager.LoadScene)
//   Engine.Run(seconds)                   frames of FrameStep until `seconds` of real time passed
//   Engine.RunUntil(done, maxSeconds)     frames until done() or timeout; returns done()
//   Engine.Reset()                        destroys everything now; time back to 0; scene registry kept
//   Engine.RegisterScene(name, build)     what SceneManager.LoadScene(name) builds
//   Engine.MouseDown(gameObject)          the player clicks the object: sends OnMouseDown
//   Engine.Pause(paused), Engine.Quit()   the application pauses (or resumes) or ends: sends
//                                         OnApplicationPause(paused) or OnApplicationQuit
// A message method that throws is logged (as the engine does) and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameStep = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, double due)> pendingDestroy = new List<(Object, double)>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "";
        private static string pendingScene;
        private static double fixedAccumulator;
        internal static int physicsStep;

        public static void Frame(float seconds = -1f)
        {
            Time.Advance(seconds < 0f ? FrameStep : seconds);
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.started && IsRunning(mb))
                {
                    mb.started = true;
                    SendMessage(mb, "Start", null);
                }
            }
            SendToStarted("Update");
            ResumeCoroutines(false);
            SendToStarted("LateUpdate");

            // Physics steps of fixedDeltaTime in scaled time (none while timeScale is 0).
            double step = Math.Max(Time.fixedDeltaTime, 0.0001f);
            // Unlike Unity, which runs FixedUpdate, its physics step and WaitForFixedUpdate
            // resumptions before Update, these steps run after LateUpdate. Update and LateUpdate
            // therefore see the physics results of the previous frame, not the current one.
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= step - 1e-9)
            {
                fixedAccumulator -= step;
                SendToStarted("FixedUpdate");
                Physics2D.Step((float)step);
                physicsStep++;
                ResumeCoroutines(true);
            }
            EndOfFrame();
        }

        public static void Run(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float step = FrameStep > 0f ? FrameStep : 1f / 60f;
            for (double passed = 0; !done() && passed < maxSeconds - 1e-6; passed += step)
            {
                Frame(step);
            }
            return done();
        }

        public static void Reset()
        {
            // Objects made by OnDisable/OnDestroy handlers meanwhile go too.
            for (int round = 0; round < 5 && objects.Count > 0; round++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            activeScene = "";
            fixedAccumulator = 0;
            physicsStep = 0;
            Physics2D.ClearContacts();
            Time.Reset();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void MouseDown(GameObject target)
        {
            target.SendMessage("OnMouseDown");
        }

        public static void Pause(bool paused)
        {
            SendToRunning("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            SendToRunning("OnApplicationQuit", null);
        }

        private static void SendToRunning(string message, object arg, bool startedOnly = false)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if ((mb.started || !startedOnly) && IsRunning(mb))
                {
                    SendMessage(mb, message, arg);
                }
            }
        }

        // As in the engine the load happens at the end of the frame (the next Frame when called
        // between frames), after the deferred destroys.
        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        private static void DoLoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }
            activeScene = name;
            if (scenes.TryGetValue(name, out Action build) && build != null)
            {
                build();
            }
        }

        internal static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return mb.enableSent && mb.gameObject.liveActive && !mb.destroyed;
        }

        private static void SendToStarted(string message)
        {
            SendToRunning(message, null, true);
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (go.liveActive && !go.destroyed)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour mb)
                        {
                            list.Add(mb);
                        }
                    }
                }
            }
            return list;
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        // Calls a message method by name (private too); an IEnumerator result runs as a coroutine.
        internal static void SendMessage(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return;
            }
            object result = Call(target, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            // Unlike Unity, which accepts an IEnumerator result only from messages such as Start
            // and refuses it for Awake or Update, this stub starts any message's IEnumerator
            // result as a coroutine.
            if (result is IEnumerator routine)
            {
                StartCoroutine(target, routine, null);
            }
        }

        internal static object InvokeMethod(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            return m == null || m.GetParameters().Length != 0 ? null : Call(target, m, null);
        }

        private static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner == owner && (which == null || which(c)))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }

        // Runs the coroutine until its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    coroutines.Remove(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        coroutines.Remove(c);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.Wait(yielded);
                return;
            }
        }

        private static void ResumeCoroutines(bool afterPhysics)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.liveActive)
                {
                    c.done = true;
                    coroutines.Remove(c);
                    continue;
                }
                if (c.Ready(afterPhysics))
                {
                    Step(c);
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add((obj, Time.timeD + Math.Max(0f, delay)));
        }

        private static void EndOfFrame()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach ((Object target, double due) in pendingDestroy.ToArray())
                {
                    if (due <= Time.timeD + 1e-9)
                    {
                        pendingDestroy.Remove((target, due));
                        DestroyNow(target);
                        any = true;
                    }
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                DoLoadScene(name);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.liveActive)
                {
                    go.SetActiveFlag(false);
                    go.RefreshActive();
                }
                DestroyTree(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.SendDisable();
                    StopCoroutines(mb, null);
                    if (mb.awoken)
                    {
                        SendMessage(mb, "OnDestroy", null);
                    }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    SendMessage(mb, "OnDestroy", null);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }
    }
}
