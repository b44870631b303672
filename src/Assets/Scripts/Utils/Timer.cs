using System;
using System.Collections;
using JellyTools.Utils;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Counts whole seconds down in real time, so it runs while Time.timeScale is 0, until it is
    /// disposed. Its coroutine runs on the helper object, so it outlives the scene that made it.
    /// </summary>
    public class Timer : IDisposable
    {
        private readonly Coroutine _countdown;

        /// <summary>
        /// onTick gets the seconds left after each second, and at once too when tickAtStart is
        /// set; onComplete is called instead when none are left.
        /// </summary>
        public Timer(int seconds, Action<int> onTick, bool tickAtStart, Action onComplete)
        {
            _countdown = JBMonoHelper.HelperGameObject.StartCoroutine(Countdown(seconds, onTick, tickAtStart, onComplete));
        }

        private static IEnumerator Countdown(int seconds, Action<int> onTick, bool tickAtStart, Action onComplete)
        {
            if (tickAtStart && seconds > 0) onTick(seconds);
            while (seconds > 0)
            {
                yield return new WaitForSecondsRealtime(1f);
                if (--seconds > 0) onTick(seconds);
            }
            onComplete();
        }

        public void Dispose()
        {
            JBMonoHelper.HelperGameObject.StopCoroutine(_countdown);
        }
    }
}
