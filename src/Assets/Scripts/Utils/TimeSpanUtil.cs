using System;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Countdown label helpers.
    /// </summary>
    public static class TimeSpanUtil
    {
        /// <summary>
        /// Hours, minutes and seconds, e.g. 3725 s gives "01:02:05".
        /// </summary>
        public static string GetFormattedTime(TimeSpan timeSpan)
        {
            return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
        }

        public static TimeSpan AsTimeSpanFromSeconds(int seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }
    }
}
