/*
 * Grants a timed currency bonus: a claim succeeds only once the configured minutes have passed
 * since the stored claim time, then adds the configured amount to the shared cached progress,
 * records the claim time and saves progress.
 */
using System;
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Core.JellyTools.External_Utils.PlayerPrefs;

namespace Assets.Core.HyperEngine.Scripts.Engine
{
    public static class BonusManager
    {
        /// <summary>
        /// Before any claim this yields a next bonus time far in the past, so the first claim
        /// succeeds.
        /// </summary>
        private static readonly StructPlayerPrefField<DateTime> LastBonusTime = new StructPlayerPrefField<DateTime>("LastBonusTime", DateTime.MinValue);
        
        public static bool TryClaimBonus()
        {
            var nextBonusTime = GetNextBonusTime();
            if (DateTime.Now < nextBonusTime)
            {
                return false;
            }

            var config = ConfigManager.GetLoadedBaseConfig();
            
            PlayerProgression.GetPlayerProgress().Currency += config.BonusCurrencyAmount;
            LastBonusTime.Value = DateTime.Now;
            
            PlayerProgression.SaveCachedPlayerProgress();

            return true;
        }

        public static DateTime GetNextBonusTime()
        {
            var config = ConfigManager.GetLoadedBaseConfig();
            
            // A claim at 12:00 with 60 minutes gives a next bonus time of 13:00.
            return LastBonusTime.Value.AddMinutes(config.BonusDurationMinutes);
        }
    }
}
