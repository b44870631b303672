/*
 * Shared shape of every analytics event: subclasses supply the event name and extend Data, while
 * AnalyticsManager.SendEvent fills the common properties just before serialising. Data builds a
 * new dictionary on each read, so overrides can add their own keys to base.Data without affecting
 * other reads. GetData instead collects every public property by reflection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization.Json;

public abstract class AnalyticsEventBase
{
    public abstract string EventName { get; }

    public int EventID { get; set; }

    public int PlayerLevel { get; set; }

    public int SessionID { get; set; }

    public string Version { get; set; }

    public string GameID { get; set; }

    public string JellyID { get; set; }

    public string IP { get; set; }

    public string UDID { get; set; }

    public string IDFA { get; set; }

    public string AppsFlyerID { get; set; }

    public string OS { get; set; }

    public string ApplicationPlatrofm { get; set; }

    public Dictionary<string, object> GetData()
    {
        System.Type type = this.GetType();
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        foreach (PropertyInfo property in type.GetProperties())
        {
            // Public properties of the runtime subclass are included, as are EventName and Data
            // themselves; public fields such as adNumber are not returned by GetProperties.
            eventData.Add(property.Name, property.GetValue(this));
        }
        return eventData;
    }

    public virtual Dictionary<string, object> Data
    {
        get
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("GameID", GameID);
            dic.Add("JellyID", JellyID);
            dic.Add("EventID", EventID);
            dic.Add("PlayerLevel", PlayerLevel);
            // Some payload keys differ from the property names: SessionID goes out as
            // SessionNumber and OS as OperatingSystem.
            dic.Add("SessionNumber", SessionID);
            dic.Add("OperatingSystem", OS);
            dic.Add("ApplicationPlatform", ApplicationPlatrofm);
            dic.Add("Version", Version);
            dic.Add("UDID", UDID);
            dic.Add("IDFA", IDFA);
            dic.Add("AppsflyerID", AppsFlyerID);
            dic.Add("IP", IP);
            return dic;
        }
    }
}
