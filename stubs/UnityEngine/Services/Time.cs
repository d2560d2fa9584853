// Engine stand-in: Time (simulated; no real clock). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    /// <summary>
    /// No real clock runs here. Every time value, realtimeSinceStartup included, changes only when
    /// host code sets these fields.
    /// </summary>
    public static class Time
    {
        internal static double s_time;
        internal static double s_fixedTime;
        internal static double s_realtime;
        internal static float s_deltaTime;
        internal static float s_fixedDeltaTime = 1f / 30f;
        internal static int s_frameCount;
        static float s_timeScale = 1f;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float fixedTime { get { return (float)s_fixedTime; } }
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }
        public static float realtimeSinceStartup { get { return (float)s_realtime; } }
        public static int frameCount { get { return s_frameCount; } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            s_time = 0;
            s_fixedTime = 0;
            s_realtime = 0;
            s_deltaTime = 0f;
            s_frameCount = 0;
            s_timeScale = 1f;
        }
    }
}
