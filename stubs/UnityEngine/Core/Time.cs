// Stand-in for UnityEngine (Unity engine core): Time, driven by the host's fixed frame step. Not Unity's code; written from the game's calls.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_fixedTime, s_realtime, s_levelLoad;
        internal static float s_deltaTime;
        internal static int s_frame;
        internal static bool s_inFixed;
        static float s_timeScale = 1f;
        static float s_fixedDeltaTime = 0.02f;

        public static float deltaTime { get { return s_inFixed ? s_fixedDeltaTime : s_deltaTime; } }
        public static float time { get { return (float)(s_inFixed ? s_fixedTime : s_time); } }
        /// <summary>
        /// Gives whatever the host stored in s_realtime, not the wall-clock time that Unity reads.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_realtime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoad); } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }

        internal static void Reset()
        {
            s_time = s_fixedTime = s_realtime = s_levelLoad = 0;
            s_deltaTime = 0f;
            s_frame = 0;
            s_inFixed = false;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
        }
    }
}
