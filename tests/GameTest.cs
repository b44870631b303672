using System;
using System.IO;
using Assets.Core.HyperEngine.Scripts.Meta;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: the host reset (objects, time, prefs), the session's cached
/// progress back to a new profile, a phone's settings, and the start's scene builders.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Host.PrefsPath = Path.Combine(Path.GetTempPath(), "jump-pole-test-prefs.json");
        Host.Reset();
        // The promo servers the code names are not reachable here: a closed port of this machine.
        Host.Redirects.Clear();
        Host.Redirects["https://promo-data.example/"] = Host.Redirects["https://cdn.promo-data.example/"] = "http://127.0.0.1:9/";
        var fresh = new PlayerProgressData();
        foreach (var field in typeof(PlayerProgressData).GetFields())
            field.SetValue(PlayerProgression.GetPlayerProgress(), field.GetValue(fresh));
        Application.platform = RuntimePlatform.Android;
        Application.systemLanguage = SystemLanguage.English;
        Scenes.Register();
    }

    /// <summary>Boots the first scene and steps until the game sub-scene has started.</summary>
    protected static void Launch()
    {
        Host.Boot(typeof(GameStarter).Assembly, "Startup");
        StepUntil(() => SceneManager.GetSceneByBuildIndex(SceneConsts.Game).isLoaded);
        Host.Step(2);
    }

    protected static void StepUntil(Func<bool> done, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !done(); i++) Host.Step();
        Assert.True(done(), "the awaited state never came");
    }
}
