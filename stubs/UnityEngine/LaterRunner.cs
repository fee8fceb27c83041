// Stand-in helper (not part of the Unity engine): the hidden persistent behaviour on which the SDK stand-ins answer a call on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class LaterRunner : MonoBehaviour
    {
        private static readonly Dictionary<string, LaterRunner> runners = new Dictionary<string, LaterRunner>();
        private readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        /// <summary>True while the named runner lives (Engine.Reset destroys it, and its queue with it).</summary>
        public static bool Alive(string name)
        {
            LaterRunner runner;
            return runners.TryGetValue(name, out runner) && runner != null;
        }

        /// <summary>How many answers the named runner still holds.</summary>
        public static int Count(string name)
        {
            return Alive(name) ? runners[name].queue.Count : 0;
        }

        /// <summary>Drops what the named runner still holds.</summary>
        public static void Clear(string name)
        {
            if (Alive(name))
            {
                runners[name].queue.Clear();
            }
        }

        public static void Later(string name, Action action)
        {
            if (!Alive(name))
            {
                GameObject go = new GameObject(name + " (stand-in)");
                DontDestroyOnLoad(go);
                runners[name] = go.AddComponent<LaterRunner>();
            }
            runners[name].queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            List<KeyValuePair<int, Action>> due = queue.FindAll(p => p.Key < Time.frameCount);
            queue.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> p in due)
            {
                try
                {
                    p.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
