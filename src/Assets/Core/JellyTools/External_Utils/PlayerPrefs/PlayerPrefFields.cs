using JellyTools.Utils;
using Newtonsoft.Json;
using UnityEngine;
using Prefs = UnityEngine.PlayerPrefs;

namespace Assets.Core.JellyTools.External_Utils.PlayerPrefs
{
    /// <summary>
    /// A value kept in PlayerPrefs under a key, as JSON unless a subclass stores it plainly.
    /// </summary>
    public abstract class PlayerPrefField<T>
    {
        protected readonly string Key;
        private readonly T _defaultValue;

        protected PlayerPrefField(string key, T defaultValue)
        {
            Key = key;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// The stored value, or the default while none is stored; setting it stores it.
        /// </summary>
        public virtual T Value
        {
            get { return Prefs.HasKey(Key) ? Read() : _defaultValue; }
            set
            {
                Write(value);
                Prefs.Save();
            }
        }

        protected virtual T Read()
        {
            return JsonUtil.Deserialize<T>(Prefs.GetString(Key));
        }

        protected virtual void Write(T value)
        {
            Prefs.SetString(Key, JsonUtil.Serialize(value));
        }
    }

    public class BooleanPlayerPrefField : PlayerPrefField<bool>
    {
        public BooleanPlayerPrefField(string key, bool defaultValue) : base(key, defaultValue)
        {
        }
    }

    /// <summary>
    /// Stored as the plain string.
    /// </summary>
    public class StringPlayerPrefField : PlayerPrefField<string>
    {
        public StringPlayerPrefField(string key, string defaultValue) : base(key, defaultValue)
        {
        }

        protected override string Read()
        {
            return Prefs.GetString(Key);
        }

        protected override void Write(string value)
        {
            Prefs.SetString(Key, value);
        }
    }

    public class StructPlayerPrefField<T> : PlayerPrefField<T> where T : struct
    {
        public StructPlayerPrefField(string key, T defaultValue) : base(key, defaultValue)
        {
        }
    }

    /// <summary>
    /// Keeps the object it returns, so changes made to it are written by SaveChanges.
    /// </summary>
    public class ClassPlayerPrefField<T> : PlayerPrefField<T> where T : class
    {
        private T _value;

        public ClassPlayerPrefField(string key, T defaultValue) : base(key, defaultValue)
        {
        }

        public override T Value
        {
            get { return _value ?? (_value = base.Value); }
            set { base.Value = _value = value; }
        }

        public void SaveChanges()
        {
            base.Value = Value;
        }
    }

    /// <summary>
    /// Read into a new ScriptableObject.CreateInstance, since a ScriptableObject cannot be made
    /// with new; only the members the type's Json.NET attributes let in are stored and read.
    /// </summary>
    public class ScriptableObjectPlayerPrefField<T> : PlayerPrefField<T> where T : ScriptableObject
    {
        public ScriptableObjectPlayerPrefField(string key, T defaultValue) : base(key, defaultValue)
        {
        }

        protected override T Read()
        {
            var value = ScriptableObject.CreateInstance<T>();
            JsonConvert.PopulateObject(Prefs.GetString(Key), value);
            return value;
        }
    }
}
