// Stand-in for UnityEngine.Time: simulated time, 1/60 s a frame, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        const float FrameLength = 1f / 60f;

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float realtimeSinceStartup => unscaledTime;

        public static float deltaTime => FrameLength * timeScale;

        public static float unscaledDeltaTime => FrameLength;

        /// <summary>
        /// This value is fixed and has no setter, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            time += deltaTime;
            unscaledTime += FrameLength;
        }

        internal static void Reset()
        {
            time = 0;
            unscaledTime = 0;
            timeScale = 1f;
        }
    }
}
