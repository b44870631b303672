// Stand-in for the Soomla Traceback crash reporting service: records and logs its initialisation.
using UnityEngine;

namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        public static string AppKey { get; private set; }
        public static string DeviceId { get; private set; }

        public static void Initialize(string appKey, string deviceId)
        {
            AppKey = appKey;
            DeviceId = deviceId;
            Debug.Log("Crash reporting initialised, app key " + appKey + ", device " + deviceId);
        }
    }
}
