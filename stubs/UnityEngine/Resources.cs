// Stand-in for the Unity engine: Resources.Load reads the shipped file for a path under
// Assets/Resources of the build output. A ScriptableObject is plain JSON with Unity's field rules
// ("$type" names a subclass); a prefab is a JSON tree {name, active, tag, layer, components:
// [{"$type": type, field: value}], children: [...]}, where a field value {"$ref": "Child/Grand"}
// points to an object of the same prefab, or {"$ref": "Child:Type"} to a component of it. Any
// other file is a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object
        {
            if (!s_Loaded.TryGetValue(path, out var asset))
            {
                var dir = Path.GetDirectoryName(Path.Combine(Root, path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                if (file == null) return null;
                var text = File.ReadAllText(file);
                if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
                    asset = (Object)JsonConvert.DeserializeObject(text, typeof(T), JsonUtility.Settings);
                else if (typeof(T) == typeof(TextAsset))
                    asset = new TextAsset(text);
                else
                    asset = Host.BuildPrefab(() => ReadPrefab(JObject.Parse(text)));
                asset.name = Path.GetFileName(path);
                s_Loaded[path] = asset;
            }
            return asset as T ?? (asset as GameObject)?.GetComponent<T>();
        }

        /// <summary>Builds the objects and components of a prefab tree, then sets the fields.</summary>
        static GameObject ReadPrefab(JObject root)
        {
            var fields = new List<(Component, JObject)>();
            var go = ReadObject(root, fields);
            var serializer = JsonSerializer.Create(JsonUtility.Settings);
            foreach (var (component, values) in fields)
                foreach (var field in JsonUtility.SerializedFields(component.GetType()))
                    if (values.TryGetValue(field.Name, out var value))
                        field.SetValue(component, value is JObject o && o.TryGetValue("$ref", out var path)
                            ? Find(go, (string)path) : value.ToObject(field.FieldType, serializer));
            return go;
        }

        static GameObject ReadObject(JObject json, List<(Component, JObject)> fields)
        {
            var go = new GameObject((string)json["name"] ?? "");
            go.m_Active = (bool?)json["active"] ?? true;
            go.tag = (string)json["tag"] ?? go.tag;
            go.layer = (int?)json["layer"] ?? 0;
            foreach (JObject values in json["components"] ?? new JArray())
            {
                var type = Host.FindType((string)values["$type"]);
                fields.Add((go.GetComponent(type) is Transform t && t.GetType() == type ? t : go.AddComponent(type), values));
            }
            foreach (JObject child in json["children"] ?? new JArray())
                ReadObject(child, fields).transform.SetParent(go.transform, false);
            return go;
        }

        static Object Find(GameObject root, string reference)
        {
            var parts = reference.Split(':');
            var t = root.transform;
            foreach (var name in parts[0].Split('/', StringSplitOptions.RemoveEmptyEntries))
                t = t.Find(name);
            return parts.Length > 1 ? t.GetComponent(Host.FindType(parts[1])) : t.gameObject;
        }

        internal static void Reset() => s_Loaded.Clear();
    }
}
