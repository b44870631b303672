/*
 * Static hub that stamps and ships analytics events: Init must run first (AnalyticsEventSender
 * calls it) to reset counters, bump the persisted session number, gather device data and send
 * Session_Start. Each Send*Event method builds an event object, some also bump per-session ad
 * counters or send a copy to AppsFlyer, and all end in SendEvent, which fills the shared fields,
 * wraps the payload with a name and GUID and encodes it as Base64 JSON for the sender.
 * PromoteSession closes one session and numbers the next, while the session clock restarts only in
 * SendSessionStartEvent.
 */
using UnityEngine;
using JellyTools.Appsflyer;
using System.Collections.Generic;
using JellyTools.JellyAdIdentifier;
using System.Net;

public static class AnalyticsManager
{
    //static fields
    static string _gameID;
    /// <summary>
    /// Last level passed to SendLevelUpEvent; stamped on every event and every AppsFlyer payload.
    /// </summary>
    static int _playerLevel;
    static string _UDID;
    static string _IDFA;
    static string _version;
    static string _jellyID;
    static string _appsFlyerId;
    
    //Counters
    static int _eventNumber;
    /// <summary>
    /// Per-session counts of shown interstitials and rewarded videos; both reset in Init and
    /// PromoteSession.
    /// </summary>
    static int _interstitialNumber;
    static int _rvNumber;
    static string _playerId;
    static int _sessionLength;
    /// <summary>
    /// Session number persisted in PlayerPrefs under AnalyticsEventTypes.SessionNumber and read
    /// back plus one at each Init or PromoteSession.
    /// </summary>
    static int _sessionNumber;
    static string _ip;
    static string _applicationPlatform;
    static string _OS;
    static string _AttributionData;

    public static void Init(string gameID)
    {
        _eventNumber = 0;
        _interstitialNumber = 0;
        _rvNumber = 0;

        // Example: a stored value of 4 makes this session 5 and writes 5 back; on a first install
        // the default 0 gives 1.
        _sessionNumber = (PlayerPrefs.GetInt(AnalyticsEventTypes.SessionNumber, 0)) + 1;
        PlayerPrefs.SetInt(AnalyticsEventTypes.SessionNumber, _sessionNumber);

        _UDID = SystemInfo.deviceUniqueIdentifier;
        _applicationPlatform = Application.platform.ToString();
        _OS = SystemInfo.operatingSystem;
        _version = Application.version;

        // need to take last IPAdress, when connected to WIFI on iOS
        IPHostEntry host;
        string localIP = "";
        host = Dns.GetHostEntry(Dns.GetHostName());
        localIP = host.AddressList[host.AddressList.Length - 1].ToString();
        _ip = localIP;

        _IDFA = JellyAdIdentifierUtil.GetAdvertisingIdentifier();
        _gameID = gameID;

        // These handlers are added on every Init call, so initialising twice would deliver each
        // callback twice.
        AppsflyerExecuter.GotAttributionData += SendAttributionDataEvent;
        NotificationManager.OpenedViaNotification += SendNotificationReturnEvent;
        // Sending the start event here also sets startTime, which session lengths are measured
        // from.
        SendSessionStartEvent();
    }

    public static void SendNotificationReturnEvent(int days, string text)
    {
        AnalyticsEventNotificationReturn analyticsEvent = new AnalyticsEventNotificationReturn();
        analyticsEvent.DaysAfterPlaying = days;
        analyticsEvent.Message = text;
        SendEvent(analyticsEvent);
    }

    public static void SendAttributionDataEvent(string data)
    {
        AnalyticsEventPlayerAttribution analyticsEvent = new AnalyticsEventPlayerAttribution();
        analyticsEvent.RawData = data;
        SendEvent(analyticsEvent);
    }

    public static void SendAdShownEvent()
    {
        AnalyticsEventAdShown analyticsEvent = new AnalyticsEventAdShown();
        analyticsEvent.adType = AdTypes.Interstitial.ToString();
        // Incremented before use, so the first interstitial in a session is number 1 and a later
        // click reports that same number.
        _interstitialNumber++;
        analyticsEvent.adNumber = _interstitialNumber;
        SendEvent(analyticsEvent);
        // The AppsFlyer copy needs an AppsflyerExecuter instance; the analytics event sent above
        // does not depend on it.
        if (AppsflyerExecuter.instance != null)
        {
            var eventValues = new Dictionary<string, string>();
            eventValues.Add("Interstitial_Number", _interstitialNumber.ToString());
            eventValues.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(analyticsEvent.adType + " Shown", eventValues);
        }
    }

    public static void SendAdClickedEvent()
    {
        AnalyticsEventAdClicked analyticsEvent = new AnalyticsEventAdClicked();
        analyticsEvent.adType = AdTypes.Interstitial.ToString();
        // No increment here: the click reuses the number of the ad last shown, or 0 if none was
        // shown this session.
        analyticsEvent.adNumber = _interstitialNumber;
        SendEvent(analyticsEvent);
        if (AppsflyerExecuter.instance != null)
        {
            var eventValues = new Dictionary<string, string>();
            eventValues.Add("Interstitial_Number", _interstitialNumber.ToString());
            eventValues.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(analyticsEvent.adType + "_clicked", eventValues);
        }
    }
    
    public static void SendRVShownEvent()
    {
        AnalyticsEventRVShown analyticsEvent = new AnalyticsEventRVShown();
        analyticsEvent.adType = AdTypes.Rewarded.ToString();
        // Same numbering as interstitials: the first rewarded video in a session is 1, and
        // RV_Completed reuses the value.
        _rvNumber++;
        analyticsEvent.adNumber = _rvNumber;
        SendEvent(analyticsEvent);
        if (AppsflyerExecuter.instance != null)
        {
            var eventValues = new Dictionary<string, string>();
            eventValues.Add("RV_Number", _rvNumber.ToString());
            eventValues.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(analyticsEvent.adType + "_shown", eventValues);
        }
    }

    public static void SendRVCompletedEvent()
    {
        AnalyticsEventRVCompleted analyticsEvent = new AnalyticsEventRVCompleted();
        analyticsEvent.adType = AdTypes.Rewarded.ToString();
        analyticsEvent.adNumber = _rvNumber;
        SendEvent(analyticsEvent);
        if (AppsflyerExecuter.instance != null)
        {
            var eventValues = new Dictionary<string, string>();
            eventValues.Add("RV_Number", _rvNumber.ToString());
            eventValues.Add("Player_Level", _playerLevel.ToString());
            AppsflyerExecuter.instance.SendEvent(analyticsEvent.adType + "_completed", eventValues);
        }
    }

    public static void SendRoundEndEvent(int score, int startLevel, int levelsPassed, float roundTime, float finalLevelProgression, bool didContinue)
    {
        AnalyticsEventRoundEnd analyticsEvent = new AnalyticsEventRoundEnd();
        analyticsEvent.Score = score;
        analyticsEvent.StartLevel = startLevel;
        analyticsEvent.LevelsPassed = levelsPassed;
        analyticsEvent.RoundTime = roundTime;
        analyticsEvent.FinalLevelProgression = finalLevelProgression;
        analyticsEvent.DidContinue = didContinue;
        SendEvent(analyticsEvent);
    }

    public static void SendLevelUpEvent(int level)
    {
        // Updated before sending so this event and every later one, AppsFlyer payloads included,
        // carry the new level.
        _playerLevel = level;
        AnalyticsEventLevelUp analyticsEvent = new AnalyticsEventLevelUp();
        analyticsEvent.level = level;
        SendEvent(analyticsEvent);
        if (AppsflyerExecuter.instance != null)
        {
            var eventValues = new Dictionary<string, string>();
            eventValues.Add("Player_Level", _playerLevel.ToString());
            // Example: level 7 produces the AppsFlyer event name Level_Reached_7.
            AppsflyerExecuter.instance.SendEvent("Level_Reached_" + level, eventValues);
        }
    }

    /// <summary>
    /// Realtime timestamp of the last session start; SendSessionEndEvent subtracts it to get the
    /// session length.
    /// </summary>
    static float startTime;

    public static void SendSessionStartEvent()
    {
        startTime = Time.realtimeSinceStartup;
        AnalyticsEventStartSession analyticsEvent = new AnalyticsEventStartSession();
        SendEvent(analyticsEvent);
    }

    public static void PromoteSession(float waitTime = 0)
    {
        // The end event is sent before the counters reset, so it still carries the ending
        // session's number and its next event ID.
        SendSessionEndEvent(waitTime);
        _eventNumber = 0;
        _interstitialNumber = 0;
        _rvNumber = 0;

        // The new number is persisted at once, while startTime waits for SendSessionStartEvent on
        // the next resume.
        _sessionNumber = (PlayerPrefs.GetInt(AnalyticsEventTypes.SessionNumber, 0)) + 1;
        PlayerPrefs.SetInt(AnalyticsEventTypes.SessionNumber, _sessionNumber);
    }

    public static void SendSessionEndEvent(float waitTime = 0)
    {
        // Example: a start at 10.0 s and an end at 130.4 s after a 45 s ad wait give 75.4, rounded
        // to 75 seconds.
        int sessionLength = Mathf.RoundToInt(Time.realtimeSinceStartup - startTime - waitTime);
        AnalyticsEventEndSession analyticsEvent = new AnalyticsEventEndSession();
        analyticsEvent.SessionLength = sessionLength;
        SendEvent(analyticsEvent);
    }

    public static void SendEvent(AnalyticsEventBase analyticsEvent)
    {
        // Without a sender instance the event is dropped before _eventNumber advances, so no ID is
        // used up.
        if (!AnalyticsEventSender.instance)
            return;

        analyticsEvent.PlayerLevel = _playerLevel;
        // Post-increment: the first event of a session gets ID 0, the next 1, until PromoteSession
        // resets the counter.
        analyticsEvent.EventID = _eventNumber++;
        analyticsEvent.SessionID = _sessionNumber;
        analyticsEvent.Version = _version;
        analyticsEvent.IP = _ip;
        analyticsEvent.GameID = _gameID;
        analyticsEvent.OS = _OS;
        analyticsEvent.ApplicationPlatrofm = _applicationPlatform;
        analyticsEvent.JellyID = _jellyID;
        analyticsEvent.UDID = _UDID;
        analyticsEvent.IDFA = _IDFA;
        if (AppsflyerExecuter.instance != null)
        {
            analyticsEvent.AppsFlyerID = AppsflyerExecuter.instance.GetAppsFlyerID();
        }
        

        // Data is read only after the shared fields are set, because the base getter copies their
        // current values.
        Dictionary<string, object> eventProperties = analyticsEvent.Data;

        Dictionary<string, object> sendEventJson = new Dictionary<string, object>();
        sendEventJson.Add("event", analyticsEvent.EventName);
        sendEventJson.Add("properties", eventProperties);
        // A fresh GUID per send gives each message its own identifier, apart from the per-session
        // EventID.
        sendEventJson.Add("guid", System.Guid.NewGuid().ToString());

        string json = Newtonsoft.Json.JsonConvert.SerializeObject(sendEventJson);

        // Example: the JSON text {} encodes as e30=, which the next step turns into four ASCII
        // bytes.
        string base64String = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));

		// Encode the string
		 byte[] newBytes = System.Text.Encoding.ASCII.GetBytes(base64String);

		 // With SQS enabled the Base64 string selects the SQS path in the sender; otherwise only
		 // the bytes are posted to eventsURL.
		 if (AnalyticsEventSender.instance.UseAmazonSQS)
        	AnalyticsEventSender.instance.SendEvent(newBytes, base64String);
		 else
			AnalyticsEventSender.instance.SendEvent(newBytes);

    }
}
