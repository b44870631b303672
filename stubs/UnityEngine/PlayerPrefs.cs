// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file (Host.PrefsPath), so progress
// survives a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(Host.PrefsPath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Host.PrefsPath))
                        : new Dictionary<string, object>();
                return s_Values;
            }
        }

        internal static void Unload() => s_Values = null;

        static void Store(string key, object value)
        {
            Values[key] = value;
            // Writes the file on every Set, unlike Unity, whose PlayerPrefs reach disk only on
            // Save or when the application quits.
            Save();
        }

        public static void Save() => File.WriteAllText(Host.PrefsPath, JsonConvert.SerializeObject(Values));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Store(key, (long)value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Store(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
