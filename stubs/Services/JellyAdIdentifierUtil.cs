// Stand-in for the device advertising id reader (IDFA/GAID): one id per device, kept across runs.
using System;
using UnityEngine;

namespace JellyTools.JellyAdIdentifier
{
    public static class JellyAdIdentifierUtil
    {
        private const string IdKey = "advertising_id";

        /// <summary>
        /// Made on first use and kept in PlayerPrefs.
        /// </summary>
        public static string GetAdvertisingIdentifier() => KeptId(IdKey);

        /// <summary>
        /// A new guid kept in PlayerPrefs under this key, or the one kept there.
        /// </summary>
        internal static string KeptId(string key)
        {
            var id = PlayerPrefs.GetString(key, "");
            if (id == "")
            {
                id = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(key, id);
            }
            return id;
        }
    }
}
