/*
 * Session_End event whose payload adds SessionLength, the whole seconds AnalyticsManager computes
 * from the session start time minus any ad wait.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventEndSession : AnalyticsEventBase
{
    public int SessionLength { get; set; }

    public override string EventName
    {
        get { return "Session_End"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;
            dic.Add("SessionLength", SessionLength);
            return dic;
        }
    }
}
