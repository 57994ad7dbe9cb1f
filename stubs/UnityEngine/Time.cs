// Stand-in for the Unity engine: Time, advanced by EngineLoop.Frame by the frame length that the host sets.
namespace UnityEngine
{
    public class Time
    {
        internal static float _levelLoadTime;

        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }

        /// <summary>Unscaled time of the frames run so far (the host's frame lengths, not the wall clock).</summary>
        public static float realtimeSinceStartup { get; internal set; }

        public static float timeSinceLevelLoad => time - _levelLoadTime;

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
            realtimeSinceStartup = 0f;
            _levelLoadTime = 0f;
        }
    }
}
