// Stand-in for the Unity engine: simulated time, advanced by Host frame by frame.
namespace UnityEngine
{
    /// <summary>
    /// Internally set clock; fixedDeltaTime stays 0.02, unlike Unity, where it is settable.
    /// </summary>
    public static class Time
    {
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;

        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
