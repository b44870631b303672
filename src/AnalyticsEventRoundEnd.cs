/*
 * Round_End event adding a round's score, start level, levels passed, duration, final progression
 * and whether the player continued; AnalyticsManager.SendRoundEndEvent copies each argument into
 * the matching field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public class AnalyticsEventRoundEnd : AnalyticsEventBase
{
    public int Score;
    public int StartLevel;
    public int LevelsPassed;
    public float RoundTime;
    public float FinalLevelProgression;
    public bool DidContinue;

    public override string EventName
    {
        get { return "Round_End"; }
    }

    public override Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = base.Data;            
            dic.Add("Score", Score);
            dic.Add("StartLevel", StartLevel);
            dic.Add("LevelsPassed", LevelsPassed);
            dic.Add("RoundTime", RoundTime);
            dic.Add("FinalLevelProgression", FinalLevelProgression);
            // Values keep their C# types, so Newtonsoft writes RoundTime and FinalLevelProgression
            // as JSON numbers and DidContinue as a JSON boolean.
            dic.Add("DidContinue", DidContinue);
            return dic;
        }
    }
}
