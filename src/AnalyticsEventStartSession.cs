using UnityEngine;
using System.Runtime.Serialization.Json;

public class AnalyticsEventStartSession : AnalyticsEventBase
{
    public override string EventName
    {
        get { return "Session_Start"; }
    }
}
