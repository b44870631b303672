/*
 * Notification event carrying an ID and text on top of the base payload; it shares the name
 * Notification_Clicked with NotificationReturn, so its Notification_ID and Text keys tell them
 * apart.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventNotificationLanding : AnalyticsEventBase
{
    public int notificationID;
    public string text;

    public override string EventName
    {
        get { return "Notification_Clicked"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;
            dic.Add("Notification_ID", notificationID);
            dic.Add("Text", text);
            return dic;
        }
    }
}
