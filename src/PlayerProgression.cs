/*
 * Loads and saves the player's progress as JSON in player prefs, keeping one lazily loaded shared
 * copy that callers change and later save.
 */
using System;
using Assets.Core.HyperEngine.Scripts.Meta;
using JellyTools.Utils;
using UnityEngine;

public static class PlayerProgression
{
    private const string ProgressPlayerPrefKey = "Player_Progress";

    private static readonly Lazy<PlayerProgressData> _dataLazy;

    static PlayerProgression()
    {
        _dataLazy = new Lazy<PlayerProgressData>(() => GetPlayerProgress(false));
    }

    public static PlayerProgressData GetPlayerProgress(bool useCache = true)
    {
        if (useCache)
        {
            // All cached callers share one instance, so changes made through it persist once
            // SaveCachedPlayerProgress runs; passing false reads a separate copy.
            return _dataLazy.Value;
        }

        var loadedData = PlayerPrefs.GetString(ProgressPlayerPrefKey, string.Empty);
        if (StringUtil.IsNullOrEmpty(loadedData))
        {
            // With no save yet, a fresh default progress is returned.
            return new PlayerProgressData();
        }

        return JsonUtil.Deserialize<PlayerProgressData>(loadedData);
    }
    
    public static void SaveCachedPlayerProgress()
    {
        SavePlayerProgress(_dataLazy.Value);
    }

    public static void SavePlayerProgress(PlayerProgressData data)
    {
        var json = JsonUtil.Serialize(data);
        PlayerPrefs.SetString(ProgressPlayerPrefKey, json);
    }
}
