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
        public static string GetAdvertisingIdentifier()
        {
            var id = PlayerPrefs.GetString(IdKey, "");
            if (id == "")
            {
                id = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(IdKey, id);
            }
            return id;
        }
    }
}
