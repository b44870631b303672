// Stand-in for the AppsFlyer attribution service wrapper: logs sent events; attribution comes from the host.
using System;
using System.Collections.Generic;
using JellyTools.JellyAdIdentifier;
using UnityEngine;

namespace JellyTools.Appsflyer
{
    /// <summary>
    /// Logs every event sent.
    /// </summary>
    public class AppsflyerExecuter : MonoBehaviour
    {
        private const string IdKey = "appsflyer_id";

        public static event Action<string> GotAttributionData;

        public static AppsflyerExecuter instance { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        public void SendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            Debug.Log("AppsFlyer event: " + eventName);
        }

        /// <summary>
        /// One id per install, kept in PlayerPrefs.
        /// </summary>
        public string GetAppsFlyerID() => JellyAdIdentifierUtil.KeptId(IdKey);

        /// <summary>
        /// Host call: the service delivers the raw attribution data.
        /// </summary>
        public static void DeliverAttribution(string raw)
        {
            GotAttributionData?.Invoke(raw);
        }
    }
}
