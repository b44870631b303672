/*
 * Player_Attribution event that forwards the attribution string received from AppsflyerExecuter
 * unchanged as Raw_Data alongside the shared base payload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventPlayerAttribution : AnalyticsEventBase
{
    public string RawData;

    public override string EventName
    {
        get { return "Player_Attribution"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;
            dic.Add("Raw_Data", RawData);
            return dic;
        }
    }
}
