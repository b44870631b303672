/*
 * Runs the app through the host and checks the launch language and scenes, the lobby widgets, the
 * debug panel, the remote config loader, saved progress, the timed bonus and the start of crash
 * reporting. Each test begins from GameTest's fresh install. Launch boots the Startup scene and
 * steps frames until the game sub-scene is up, and UI is reached by Transform paths under
 * Scenes.GameUi or Scenes.MenuUi. The config tests call ConfigManager's private loader by
 * reflection against a local Server that the config host is redirected to, stepping frames while
 * real HTTP runs. Dispose puts the process-wide config and device id back after each test.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Core.HyperEngine.Scripts.Engine;
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Core.HyperEngine.Scripts.Engine.Localization;
using Assets.Game.Scripts.Data;
using Assets.Scripts.UI;
using JellyTools.Utils;
using Soomla.Traceback;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Launch, localized UI, lobby, debug tools, remote config, kept progress and crash reporting.
/// </summary>
public class AppTests : GameTest, IDisposable
{
    const string ConfigUrl = "https://config.test/jump-pole.json";
    /// <summary>
    /// The PlayerPrefs key under which the tests plant a stored config and later find the fetched
    /// one saved.
    /// </summary>
    const string StoredConfigKey = "Assets.Game.Scripts.Data.JumpPoleConfig";

    /// <summary>
    /// Field initializers run before GameTest's constructor, so these two values are captured
    /// before its reset.
    /// </summary>
    readonly BaseGameConfiguration _config = ConfigManager.GetLoadedBaseConfig();
    readonly string _deviceId = SystemInfo.deviceUniqueIdentifier;

    /// <summary>ConfigManager and the device id are process-wide: put them back for the next test.</summary>
    public void Dispose()
    {
        // Reloads the captured configuration through the same private loader that the config tests
        // use.
        LoadConfig("", _config);
        SystemInfo.deviceUniqueIdentifier = _deviceId;
    }

    /// <summary>
    /// The expected "Level 1" comes from the fresh progress that GameTest gives each test.
    /// </summary>
    [Fact]
    public void LaunchLoadsEnglishTextsTheMenuAndTheGameSubScene()
    {
        Launch();
        Assert.Equal("EN", LocalizationManager.instance.CurrentLanguage);
        Assert.Equal("MenuScreen", SceneManager.GetSceneByBuildIndex(SceneConsts.SharedUi).name);
        Assert.True(SceneManager.GetSceneByBuildIndex(SceneConsts.Game).isLoaded);
        Assert.Equal("Level 1", Text("Level Indicator/Level Up"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ChineseSystemLanguageLoadsTheChineseTexts()
    {
        // Set before Launch, because GameTest's constructor sets English and the language is read
        // during the launch.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        Launch();
        Assert.Equal("CN", LocalizationManager.instance.CurrentLanguage);
        Assert.Equal("第1关", Text("Level Indicator/Level Up"));
    }

    /// <summary>
    /// The English object starts inactive and the Chinese one active, so the final asserts show
    /// that each switcher flipped its target under the English launch.
    /// </summary>
    [Fact]
    public void LocalizedTextsAndObjectsFollowTheLoadedLanguage()
    {
        Launch();
        var known = Localized("Level");
        var unknown = Localized("No Such Key");
        var english = new GameObject("EN art");
        english.SetActive(false);
        var chinese = new GameObject("CN art");
        ShownFor(english, "EN");
        ShownFor(chinese, "CN");
        Host.Step();
        // The key "Level" gives its raw format string, with no level filled in.
        Assert.Equal("Level {0}", known.text);
        Assert.Equal("Localized text not found", unknown.text);
        Assert.True(english.activeSelf);
        Assert.False(chinese.activeSelf);
    }

    /// <summary>
    /// The sound setting is stored as 0 before Launch, so the lobby starts muted; the press turns
    /// the volume back to 1 and stores 1.
    /// </summary>
    [Fact]
    public void LobbyKeepsTheSoundSettingShowsLevelProgressAndOpensTheCollection()
    {
        PlayerPrefs.SetInt("SoundSettings", 0);
        // Level 14 in the cached progress makes the indicator read 14 and the next level 15.
        PlayerProgression.GetPlayerProgress().Level = 14;
        Launch();
        Assert.Equal(0f, AudioListener.volume);
        MenuButton("Sound Button").Press();
        Assert.Equal((1f, 1), (AudioListener.volume, PlayerPrefs.GetInt("SoundSettings")));

        Assert.Equal(("14", "15"), (Text("Level Indicator/Level"), Text("Level Indicator/Next Level")));
        // The last argument is a precision in decimal places, so 0.01 is compared to 4 places; the
        // anchored position below is compared to 3.
        Assert.Equal(0.01f, GameImage("Level Indicator/Progress Bar").fillAmount, 4);
        Assert.Equal((0f, Color.white), (GameImage("Level Indicator/Star 3").color.a, GameImage("Level Indicator/Star 6").color));
        Assert.Equal((Color.white, Color.grey), (GameImage("World Progression/Steps/Step 7").color, GameImage("World Progression/Steps/Step 6").color));
        Assert.Equal(150.5f, ((RectTransform)Scenes.GameUi.transform.Find("World Progression/Player Indicator")).anchoredPosition.y, 3);
        var balls = Scenes.Balls.Balls.ToList();
        // The thumbnail is the second ball's, and the next-character sprite is the first rank of
        // the third ball.
        Assert.Same(balls[1].CharacterThumbnail, GameImage("Character Thumbnail").sprite);
        Assert.Same(balls[2].Ranks[0], GameImage("World Progression/Next Character").sprite);

        MenuButton("Collection Button").Press();
        // LoadScene only queues the load for the start of the next frame, so the collection scene
        // is loaded only after this step.
        Host.Step();
        Assert.True(SceneManager.GetSceneByBuildIndex(SceneConsts.Collection).isLoaded);
        Assert.False(Scenes.MenuUi.transform.Find("Lobby/Lobby Buttons").gameObject.activeSelf);
    }

    [Fact]
    public void DebugPanelInDebugModeTogglesAdsDeliveryAndDeletesProgress()
    {
        LaunchInDebugMode();
        var panel = Scenes.GameUi.transform.Find("Debug Panel");
        panel.Find("Toggle").GetComponent<Button>().Press();
        Assert.True(panel.Find("Panel").gameObject.activeSelf);
        panel.Find("Ads Button").GetComponent<Button>().Press();
        Assert.False(IronSourceManager.instance.Deliver);
        Assert.Equal("Ads Off", Text("Debug Panel/Ads Button/Text"));
        // Launch has already saved progress, so the key exists before Delete Progress removes it.
        Assert.True(PlayerPrefs.HasKey("Player_Progress"));
        panel.Find("Panel/Delete Progress").GetComponent<Button>().Press();
        Assert.False(PlayerPrefs.HasKey("Player_Progress"));
    }

    [Fact]
    public void DebugPanelRemovesItselfOutsideDebugMode()
    {
        Launch();
        // Transform.Find gives null for a missing child, so this shows that the panel is gone from
        // the hierarchy.
        Assert.Null(Scenes.GameUi.transform.Find("Debug Panel"));
    }

    [Fact]
    public void DebugButtonsAddPowerUpsSuperJumpAndChangeTheLevel()
    {
        LaunchInDebugMode();
        Button Tool(string name) => Scenes.GameUi.transform.Find("Debug Panel/" + name).GetComponent<Button>();
        Tool("Toggle").Press();
        Tool("Panel/Power Ups").Press();
        Assert.Equal("1", Text("Power Ups/Hyper Jump/Amount"));

        var ball = Player.instance.transform;
        var y = ball.position.y;
        Tool("Panel/Superjump").Press();
        // Twenty frames give the jump time to lift the ball more than 10 units above where it
        // started.
        Host.Step(20);
        Assert.True(ball.Find("Superjump Particles").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(ball.position.y > y + 10);

        foreach (var level in new[] { "-1", "+1", "+1" }) Tool("Panel/Level " + level).Press();
        Assert.Equal("3", Text("Level Indicator/Level"));
        // GameManager saves level 3 as it levels up, so the saved level then goes 3 + 1.
        Tool("Panel/Saved Level +1").Press();
        Host.Step(3);
        Assert.Equal(4, PlayerProgression.GetPlayerProgress(false).Level);
        Assert.Equal("4", Text("Level Indicator/Level"));
    }

    [Fact]
    public void RemoteConfigUsesTheStoredOneFirstThenSavesAndUsesTheFetchedOne()
    {
        // The built-in values are checked first, so the later 120 and 150 can only have come from
        // the stored and fetched configs.
        var builtIn = ConfigManager.GetLoadedConfig<JumpPoleConfig>();
        Assert.Equal((100, 1000), (builtIn.LevelHeight, builtIn.BonusCurrencyAmount));
        // Stored before loading, so the loader can apply it at once, before the fetch answers.
        PlayerPrefs.SetString(StoredConfigKey, "{\"LevelHeight\":120}");
        // The using declaration closes the listener when the test ends.
        using var server = ServeConfig("{\"LevelHeight\":150,\"BonusCurrencyAmount\":5}");
        LoadConfig(ConfigUrl, builtIn);
        Assert.Equal(120, Loaded.LevelHeight);
        AwaitNetwork(() => Loaded.LevelHeight == 150);
        Assert.Equal(5, Loaded.BonusCurrencyAmount);
        Assert.Contains("\"LevelHeight\":150", PlayerPrefs.GetString(StoredConfigKey));
    }

    [Fact]
    public void FailedConfigFetchFallsBackToTheStoredConfigElseTheBuiltIn()
    {
        var builtIn = BuiltInConfig();
        // With no config given, the server answers the fetch with 404.
        using var server = ServeConfig();
        PlayerPrefs.SetString(StoredConfigKey, "{\"LevelHeight\":120}");
        LoadConfig(ConfigUrl, builtIn);
        var stored = Loaded;
        // Waits for one answered request and for a config object other than the stored one to be
        // loaded; its height is still 120, so the stored config was used again.
        AwaitNetwork(() => server.Answered == 1 && Loaded != stored);
        Assert.Equal(120, Loaded.LevelHeight);

        // With nothing stored, the failed fetch must leave the built-in object itself loaded,
        // compared by reference, and store nothing.
        PlayerPrefs.DeleteAll();
        LoadConfig(ConfigUrl, builtIn);
        AwaitNetwork(() => server.Answered == 2 && ConfigManager.GetLoadedBaseConfig() == builtIn);
        Assert.False(PlayerPrefs.HasKey(StoredConfigKey));
    }

    [Fact]
    public void ProgressIsSavedAsJsonAndReadBackUncached()
    {
        var cached = PlayerProgression.GetPlayerProgress();
        cached.Level = 7;
        cached.EnsureHasDefaultCollectible("Ball 1");
        // Writes the cached progress as JSON under Player_Progress; GetPlayerProgress(false) then
        // parses a new object, so changing that object leaves the cached level at 7.
        PlayerProgression.SaveCachedPlayerProgress();
        Assert.Contains("\"Level\":7", PlayerPrefs.GetString("Player_Progress"));

        var saved = PlayerProgression.GetPlayerProgress(false);
        Assert.NotSame(cached, saved);
        Assert.Equal((7, "Ball 1", true), (saved.Level, saved.SelectedCollectible, saved.HasCollectible("Ball 1")));
        saved.Level = 2;
        Assert.Equal(7, PlayerProgression.GetPlayerProgress().Level);
    }

    [Fact]
    public void SavedProgressKeepsDefaultsForWhatItLacks()
    {
        Assert.Equal(100, PlayerProgression.GetPlayerProgress(false).PlayerSkill);
        // The JSON lacks Level, PlayerSkill and BoxAvailable, so they keep their defaults 1, 100
        // and true; the null Collectibles leaves Ball 1 unowned until EnsureHasDefaultCollectible
        // adds it, and the selection stays Ball 3.
        PlayerPrefs.SetString("Player_Progress", "{\"Currency\":40,\"SelectedCollectible\":\"Ball 3\",\"Collectibles\":null}");
        var loaded = PlayerProgression.GetPlayerProgress(false);
        Assert.Equal((40, 1, 100, true), (loaded.Currency, loaded.Level, loaded.PlayerSkill, loaded.BoxAvailable));
        Assert.Empty(loaded.PowerUps);
        Assert.False(loaded.HasCollectible("Ball 1"));
        loaded.EnsureHasDefaultCollectible("Ball 1");
        Assert.Equal(("Ball 3", true), (loaded.SelectedCollectible, loaded.HasCollectible("Ball 1")));
    }

    [Fact]
    public void TimedBonusIsRefusedUntilItsCooldownEnds()
    {
        // Claimed 59 minutes ago, the next bonus is due 60 minutes after the claim, so the claim
        // is refused and no currency is given; at 61 minutes it succeeds with 1000, and the claim
        // moves the next time almost an hour ahead.
        var claimed = DateTime.Now.AddMinutes(-59);
        PlayerPrefs.SetString("LastBonusTime", JsonUtil.Serialize(claimed));
        Assert.Equal(claimed.AddMinutes(60), BonusManager.GetNextBonusTime());
        Assert.False(BonusManager.TryClaimBonus());
        Assert.Equal(0, PlayerProgression.GetPlayerProgress().Currency);

        PlayerPrefs.SetString("LastBonusTime", JsonUtil.Serialize(DateTime.Now.AddMinutes(-61)));
        Assert.True(BonusManager.TryClaimBonus());
        Assert.Equal(1000, PlayerProgression.GetPlayerProgress(false).Currency);
        Assert.True(BonusManager.GetNextBonusTime() > DateTime.Now.AddMinutes(59));
    }

    [Fact]
    public void CrashReportingStartsWithTheAppKeyAndTheDeviceId()
    {
        // Set before Boot, so the id that crash reporting starts with is this one; one step after
        // Boot is enough here, with no full Launch.
        SystemInfo.deviceUniqueIdentifier = "crash-test-device";
        Host.Boot(typeof(GameStarter).Assembly, "Startup");
        Host.Step();
        Assert.Equal(("jump-pole-app-key", "crash-test-device"), (SoomlaTraceback.AppKey, SoomlaTraceback.DeviceId));
    }


    static Image GameImage(string path) => Scenes.GameUi.transform.Find(path).GetComponent<Image>();

    static Button MenuButton(string name) => Scenes.MenuUi.transform.Find("Lobby/Lobby Buttons/" + name).GetComponent<Button>();

    /// <summary>
    /// Reads through the object's TextAdapter, the same accessor that Text uses for the scene UI.
    /// </summary>
    static TextAdapter Localized(string key)
    {
        var go = new GameObject(key);
        go.AddComponent<LocalizedText>().key = key;
        return go.GetComponent<TextAdapter>();
    }

    /// <summary>
    /// Each switcher is its own object; its targets follow whether its Language matches the loaded
    /// one.
    /// </summary>
    static void ShownFor(GameObject target, string language)
    {
        var switcher = new GameObject(language + " switch").AddComponent<LocalizedGameObject>();
        switcher.targets = new[] { target };
        switcher.Language = language;
    }

    /// <summary>Launches as the start does with --debug: GameConfiguration's debug mode on.</summary>
    static void LaunchInDebugMode()
    {
        // The finally resets the flag even when Launch fails an assert, so later tests launch
        // normally.
        Scenes.DebugMode = true;
        try { Launch(); } finally { Scenes.DebugMode = false; }
    }

    /// <summary>
    /// Re-read on each access, so after a reload it gives the newly loaded config.
    /// </summary>
    static JumpPoleConfig Loaded => ConfigManager.GetLoadedConfig<JumpPoleConfig>();

    static BaseGameConfiguration BuiltInConfig() => Resources.Load<HyperEngineConfig>(HyperEngineConfig.Filename).Configuration;

    /// <summary>ConfigManager.LoadConfig's own call of its private loader, with this URL.</summary>
    static void LoadConfig(string url, BaseGameConfiguration builtIn)
        => typeof(ConfigManager).GetMethod("LoadConfigInternal", BindingFlags.NonPublic | BindingFlags.Static)
            .MakeGenericMethod(builtIn.GetType()).Invoke(null, new object[] { url, builtIn });

    /// <summary>The config URL points to this server, which serves the config only when given one.</summary>
    static Server ServeConfig(string config = null)
    {
        var server = new Server();
        // A null config registers no file, so a GET gets 404 from Serve.
        if (config != null) server.Files["/jump-pole.json"] = Encoding.UTF8.GetBytes(config);
        Host.Redirects["https://config.test/"] = server.Url;
        return server;
    }
}
