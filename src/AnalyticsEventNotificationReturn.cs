/*
 * Event for an app opened from a local notification: AnalyticsManager fills the days and message
 * from NotificationManager's callback, and Data tags the payload with Type LocalNotification.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventNotificationReturn : AnalyticsEventBase
{
    public int DaysAfterPlaying;
    public string Message;

    public override string EventName
    {
        get { return "Notification_Clicked"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;
            dic.Add("Type", "LocalNotification");
            // DaysAfterPlaying is sent under the key DaysSinceLastLogin.
            dic.Add("DaysSinceLastLogin", DaysAfterPlaying);
            dic.Add("Message", Message);
            return dic;
        }
    }
}
