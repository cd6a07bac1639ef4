// Stand-in for Unity's Time: follows EngineLoop's frames (fixed deltaTime each Step); game time scaled by timeScale,
// unscaled and "real" time advance by the unscaled frame time, so runs are deterministic.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_timeScale = 1f;
        private static float s_levelLoadTime;

        private static double s_time;
        private static double s_unscaledTime;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)s_unscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This follows the simulated unscaled frame time, not the wall clock as it does in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
        public static float fixedTime { get { return time; } }
        public static float fixedUnscaledTime { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// This returns the raw deltaTime, whereas Unity smooths it over several frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float _dt)
        {
            frameCount++;
            unscaledDeltaTime = _dt;
            s_unscaledTime += _dt;
            deltaTime = _dt * s_timeScale;
            s_time += (double)_dt * s_timeScale;
        }

        internal static void MarkLevelLoad() { s_levelLoadTime = time; }

        internal static void ResetClock()
        {
            s_time = 0.0; deltaTime = 0f; s_unscaledTime = 0.0; unscaledDeltaTime = 0f; frameCount = 0;
            s_timeScale = 1f; s_levelLoadTime = 0f; fixedDeltaTime = 0.02f;
        }
    }
}
