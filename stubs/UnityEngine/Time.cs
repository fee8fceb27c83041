// Stand-in for UnityEngine (Time): not the package itself; only the members this project calls.
// The clock is driven by Engine.Frame, not by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double realD;
        private static float scale = 1f;

        // Scaled seconds since the start, and of the current frame.
        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get { return (float)realD; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        // Physics steps of this length (scaled time) run as the frames pass.
        public static float fixedDeltaTime { get; set; } = 0.02f;

        // Frames since the process started (not reset by Engine.Reset).
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * scale;
            realD += seconds;
            timeD += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            timeD = 0;
            realD = 0;
            scale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
        }
    }
}
