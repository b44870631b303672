using Newtonsoft.Json;

namespace JellyTools.Utils
{
    /// <summary>
    /// JSON through Json.NET, so its attributes (JsonObject, JsonProperty, JsonConstructor) apply.
    /// </summary>
    public static class JsonUtil
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
