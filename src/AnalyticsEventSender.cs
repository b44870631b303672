/*
 * Scene-side transport and lifecycle hook for analytics: on init it starts AnalyticsManager with
 * the lower-cased game ID and, when SendAdsEvents is set, forwards IronSource ad callbacks to it.
 * AnalyticsManager hands each encoded event back to SendEvent, which uses the SQS component when
 * given a message string and otherwise posts the bytes to eventsURL. Pause and resume callbacks
 * close and reopen sessions, treating a pause that begins within two seconds of an ad as the ad
 * taking focus.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization.Json;
using System;

public class AnalyticsEventSender : MonoSingleton<AnalyticsEventSender>
{
    public string eventsURL;
    public string gameID;
    public bool SendAdsEvents = true;

	public AWSSDK.Examples.SQSExample SQS;

    public bool UseAmazonSQS = true;

    float _lastPause;
    bool _pausedForAd;
    bool _didPause;

    protected override void InternalInit()
    {
        // Lower-cased before AnalyticsManager.Init so every event payload carries this form of the
        // ID.
        gameID = gameID.ToLower();
        AnalyticsManager.Init(gameID);
        if (SendAdsEvents)
        {
			IronSourceManager.AdShown += OnAdShown;
			IronSourceManager.AdClicked += OnAdClicked;
			IronSourceManager.RVShown += OnRVShown;
			IronSourceManager.RVCompleted += OnRVCompleted;
        }
    }

    public void SendEvent(byte[] data, string SQSMessage = null)
    {
        if (!String.IsNullOrEmpty(SQSMessage))
        {
			SQS.SendMessageViaAnalytics (SQSMessage);
        }
        else
        {
            StartCoroutine(SendEventCoroutine(eventsURL, data));
        }
    }

    static IEnumerator SendEventCoroutine(string url, byte[] data)
    {
        WWW www = new WWW(url, data);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError(string.Format("Failed to send event to {0} with error {1}", url, www.error));
        }
    }
    

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            _didPause = true;
            // Example: an ad shown at 100.0 s and a pause at 101.5 s gives 1.5 < 2, so the pause
            // is put down to the ad and the session stays open for now.
            if (Time.realtimeSinceStartup - IronSourceManager.instance.LastAdShowTime < 2)
            {
                _pausedForAd = true;
                StartCoroutine(WaitTestForQuitAfterAd());
            }
            else
            {                
                _pausedForAd = false;
                // An ordinary pause ends the session and advances the stored session number; the
                // next Session_Start is sent on resume.
                AnalyticsManager.PromoteSession();
            }
        }
        else
        {
            // Without this guard a resume with no earlier pause would send a second Session_Start
            // on top of the one Init already sent.
            if (_didPause)
            {
                //if not paused for ad, start a session
                if (!_pausedForAd)
                {
                    AnalyticsManager.SendSessionStartEvent();
                }
                
                _pausedForAd = false;
            }
        }

    }

    IEnumerator WaitTestForQuitAfterAd()
    {
        float waitTime = 45f;
        yield return new WaitForSecondsRealtime(waitTime);

        // A resume during the wait clears _pausedForAd, so only an unbroken 45 s absence closes
        // the session, with those 45 s subtracted from its length.
        if (_pausedForAd)
        {
            AnalyticsManager.PromoteSession(waitTime);
            _pausedForAd = false;
        }
    }

    void OnApplicationQuit()
    {
        AnalyticsManager.SendSessionEndEvent();
    }


    void OnAdShown()
    {
        AnalyticsManager.SendAdShownEvent();
    }

    void OnAdClicked()
    {
        AnalyticsManager.SendAdClickedEvent();
    }

    void OnRVShown()
    {
        AnalyticsManager.SendRVShownEvent();
    }
	void OnRVCompleted()
	{
        AnalyticsManager.SendRVCompletedEvent();
	}

	protected override void InternalOnDestroy ()
	{
		 if (SendAdsEvents)
		 {
			IronSourceManager.AdShown -= OnAdShown;
			IronSourceManager.AdClicked -= OnAdClicked;			
			IronSourceManager.RVShown -= OnRVShown;
			IronSourceManager.RVCompleted -= OnRVCompleted;
		 }
	}
}
