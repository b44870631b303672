/*
 * Ad_Shown event that extends the base payload with Ad_Type and Ad_Number; AnalyticsManager
 * increments its interstitial counter before filling the number, so the first shown ad of a
 * session is 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventAdShown : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName
    {
        get { return "Ad_Shown"; }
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
