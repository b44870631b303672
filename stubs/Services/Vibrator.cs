// Stand-in for the Android vibrator (android.os.Vibrator bridge): keeps the last amplitude.
namespace ToolShed.Android.OS
{
    public static class Vibrator
    {
        public static int LastAmplitude { get; private set; }

        /// <summary>
        /// Amplitude 0..255.
        /// </summary>
        public static void Vibrate(long milliseconds, int amplitude)
        {
            LastAmplitude = amplitude;
        }
    }
}
