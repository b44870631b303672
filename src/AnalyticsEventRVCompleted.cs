/*
 * RV_Completed event with Ad_Type and Ad_Number; the number is the current rewarded-video count,
 * not incremented on completion, so it matches the RV_Shown event of the same video.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventRVCompleted : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName
    {
        get { return "RV_Completed"; }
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
