using System;

namespace Assets.Game.Scripts.Lobby
{
    /// <summary>
    /// The lobby start screen, shown by SharedUi's lobby buttons before a round starts.
    /// </summary>
    public static class Lobby
    {
        /// <summary>
        /// True when the lobby buttons show, false when they hide.
        /// </summary>
        public static event Action<bool> StartScreenOn;

        public static void SetStartScreenOn(bool on)
        {
            AnimationUtils.SafeInvoke(StartScreenOn, on);
        }
    }
}
