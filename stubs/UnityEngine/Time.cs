// Stand-in for the Unity engine's Time and Screen: the clock moves only in Player.Frame; the screen is 1920x1080.
namespace UnityEngine
{
    public static class Time
    {
        internal static double realClock;   // unscaled seconds, for WaitForSecondsRealtime

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            realClock = 0;
            deltaTime = time = 0;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
