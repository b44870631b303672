/*
 * Level_Up event adding the reached level under the key Level; AnalyticsManager stores the same
 * value as the player level before sending, so both match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventLevelUp : AnalyticsEventBase
{
    public int level;

    public override string EventName
    {
        get { return "Level_Up"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;
            dic.Add("Level", level);
            return dic;
        }
    }
}
