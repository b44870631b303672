/*
 * RV_Shown event with Ad_Type and Ad_Number; AnalyticsManager increments its rewarded-video
 * counter before filling the number, so shown videos in a session are numbered 1, 2, 3.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventRVShown : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName
    {
        get { return "RV_Shown"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;
            dic.Add("Ad_Type", adType);
            dic.Add("Ad_Number", adNumber);
            return dic;
        }
    }    
}
