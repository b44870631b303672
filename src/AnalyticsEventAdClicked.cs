/*
 * Ad_Clicked event that extends the base payload with Ad_Type and Ad_Number; the number is the
 * current interstitial count, so a click is tied to the most recently shown ad.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventAdClicked : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName
    {
        get { return "Ad_Clicked"; }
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
