// Stand-in for UnityEngine (touch input): not the package itself; only the members this project calls.
//
// Host-settable state: Input.SetTouches(params Touch[]) replaces the current touches. They persist
// (every frame sees them) until the host calls SetTouches again; SetTouches() with no argument clears
// them. Engine.Reset does not clear them, so tests that set touches should clear them afterwards.
using System;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static Touch[] touches = new Touch[0];

        // Host only: the touches the next frames will see (last one = newest).
        public static void SetTouches(params Touch[] current)
        {
            touches = current == null ? new Touch[0] : (Touch[])current.Clone();
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touches[index];
        }
    }
}
