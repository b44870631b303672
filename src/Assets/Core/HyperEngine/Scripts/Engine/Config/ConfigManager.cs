/*
 * Resolves the game configuration for the run. It starts from the built-in asset named by the
 * engine config in Resources. When a remote URL is set, it switches to a copy stored in player
 * prefs and then to a freshly downloaded one. Readers get whatever is current at call time, so
 * values can change once the download completes.
 */
using Assets.Core.JellyTools.External_Utils.PlayerPrefs;
using JellyTools.Utils;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine.Config
{
    public static class ConfigManager
    {
        static ConfigManager()
        {
            LoadConfig();
        }

        private static BaseGameConfiguration _loadedConfig;
        
        [RuntimeInitializeOnLoadMethod]
        private static void LoadConfig()
        {
            // Both the static constructor and the load hook call this method; the null check keeps
            // the second call from loading again.
            if (_loadedConfig != null)
            {
                return;
            }
            
            var engineConfig = Resources.Load<HyperEngineConfig>("Hyper Engine Config");
            
            if (engineConfig == null)
            {
                Debug.LogError("[HyperEngine] Failed to find engine config file!");
                return;
            }

            if (engineConfig.Configuration == null)
            {
                Debug.LogError("[HyperEngine] No game configuration set up!");
                return;
            }

            _loadedConfig = engineConfig.Configuration;

            // Calls the generic loader through reflection with the asset's runtime type, so the
            // stored copy is keyed and deserialized as the concrete subclass rather than the base
            // class.
            typeof(ConfigManager)
                .GetMethod(nameof(LoadConfigInternal), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .MakeGenericMethod(engineConfig.Configuration.GetType())
                .Invoke(null, new object[]{engineConfig.RemoteConfigUrl, engineConfig.Configuration});
        }

        private static void LoadConfigInternal<T>(string url, T builtInConfig)
            where T : BaseGameConfiguration
            , new()
        {
            if (StringUtil.IsNullOrEmpty(url))
            {
                _loadedConfig = builtInConfig;
                return;
            }

            var emptyConfig = ScriptableObject.CreateInstance<T>();
            
            var storedConfig 
                = new ScriptableObjectPlayerPrefField<T>(typeof(T).ToString(), default(T));

            if(storedConfig.Value != null)
            {
                _loadedConfig = storedConfig.Value;
            }

            WWWUtil.LoadData<T>(url, 10f, defaultValue: emptyConfig)
                   .Done(loadedConfig =>
                   {
                       // A null result falls back to the stored copy, or to the built-in asset
                       // when nothing is stored; only a non-null download replaces the stored
                       // copy.
                       if (loadedConfig == null)
                       {
                           loadedConfig = storedConfig.Value ?? builtInConfig;
                       }
                       else
                       {
                           storedConfig.Value = loadedConfig;
                       }

                       _loadedConfig = loadedConfig;
                   });
        }

        public static BaseGameConfiguration GetLoadedBaseConfig()
        {
            return _loadedConfig;
        }

        public static T GetLoadedConfig<T>() where T : BaseGameConfiguration
        {
            // Returns null when nothing loaded or when the loaded config is not a T.
            return _loadedConfig as T;
        }
    }
}
