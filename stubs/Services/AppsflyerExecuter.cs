// Stand-in for the AppsFlyer attribution service wrapper: keeps sent events; attribution comes from the host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JellyTools.Appsflyer
{
    /// <summary>
    /// Keeps every event sent, in order.
    /// </summary>
    public class AppsflyerExecuter : MonoBehaviour
    {
        private const string IdKey = "appsflyer_id";

        public static event Action<string> GotAttributionData;

        public static AppsflyerExecuter instance { get; private set; }

        [NonSerialized]
        public readonly List<(string Name, Dictionary<string, string> Values)> SentEvents =
            new List<(string Name, Dictionary<string, string> Values)>();

        private void Awake()
        {
            instance = this;
        }

        public void SendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            SentEvents.Add((eventName, eventValues));
            Debug.Log("AppsFlyer event: " + eventName);
        }

        /// <summary>
        /// One id per install, kept in PlayerPrefs.
        /// </summary>
        public string GetAppsFlyerID()
        {
            var id = PlayerPrefs.GetString(IdKey, "");
            if (id == "")
            {
                id = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(IdKey, id);
            }
            return id;
        }

        /// <summary>
        /// Host call: the service delivers the raw attribution data.
        /// </summary>
        public static void DeliverAttribution(string raw)
        {
            GotAttributionData?.Invoke(raw);
        }
    }
}
