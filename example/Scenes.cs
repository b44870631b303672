/*
 * Builds in code the objects of each scene the host loads, and the prefabs those scenes share,
 * filling private serialized fields by name through Set and Host.Set. Register hands each builder
 * to the host with its scene name and build index. BuildStartup, BuildMenu, BuildGame and
 * BuildCollection store the analytics queue and the UI roots in public statics so the start
 * program can reach them once a scene is built. Most prefab properties build their prefab on first
 * read and cache it in a static field, so every later scene build reuses the same one. Balls is
 * cached the same way. The helpers Go, Add, Text and Btn make each object a named child, so tests
 * can walk to it with Transform.Find.
 */
using System.Collections.Generic;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.UI;
using Assets.HyperPromo.Scripts;
using Assets.Scripts.UI;
using AWSSDK.Examples;
using JellyTools.Appsflyer;
using QuadeVo.AtoB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Unity's part for the scenes: each builder makes in code the objects that scene holds, with the
/// serialized fields the Inspector would set. Objects are named so tests find them child by child
/// (Transform.Find) under the UI roots below; prefabs are built once and kept.
/// </summary>
public static class Scenes
{
    /// <summary>Build index of the first scene, "Startup".</summary>
    public const int Startup = 4;

    /// <summary>The analytics queue of the last first scene.</summary>
    public static SQSExample Queue;

    /// <summary>Roots of the last built UIs: "Shared UI" (MenuScreen), "Game UI", "Collection".</summary>
    public static GameObject MenuUi, GameUi, CollectionUi;

    /// <summary>GameConfiguration's debug mode in the next first scene (the start's --debug).</summary>
    public static bool DebugMode;

    /// <summary>
    /// Prefab caches: each is null until its property is first read and is never cleared
    /// afterwards, so a second build of the Game scene gets the same prefabs back.
    /// </summary>
    static GameObject s_Bumper, s_BadBumper, s_Star, s_Segment, s_Ring, s_LevelUp, s_Pachinko, s_Socket, s_CoinsBumper, s_Score;
    /// <summary>
    /// Cache for the Balls property; shared by the Game and Collection builders.
    /// </summary>
    static BallsData s_Balls;
    /// <summary>
    /// One motion preset shared by every coin sender that Coins sets up.
    /// </summary>
    static MotionPresetScriptable s_Motion;

    /// <summary>
    /// The start program calls this before Host.Boot, so every builder is known before the first
    /// scene loads.
    /// </summary>
    public static void Register()
    {
        // Startup uses its own constant; the other scenes take their build index from SceneConsts.
        Host.RegisterScene("Startup", Startup, BuildStartup);
        Host.RegisterScene("MenuScreen", SceneConsts.SharedUi, BuildMenu);
        // The lobby start screen is SharedUi's lobby buttons; no script needs objects here.
        Host.RegisterScene("Lobby", SceneConsts.Lobby, () => { });
        Host.RegisterScene("Collection", SceneConsts.Collection, BuildCollection);
        Host.RegisterScene("Game", SceneConsts.Game, BuildGame);
    }

    /// <summary>
    /// Creates the singletons and services of the first scene. DebugMode must be set before this
    /// scene loads, because it is read here.
    /// </summary>
    static void BuildStartup()
    {
        var texts = Add<LocalizationManager>("LocalizationManager");
        texts.EN = Resources.Load<TextAsset>("EN");
        texts.CN = Resources.Load<TextAsset>("CN");
        var config = Add<GameConfiguration>("GameConfiguration");
        // The arguments are name/value pairs: _SRLogger gets a new "SR Logger" child of the
        // configuration, and _debugMode gets the current DebugMode.
        Set(config, "_SRLogger", Go("SR Logger", config.transform), "_debugMode", DebugMode);
        // SoomlaManager keeps this object across scenes; Appsflyer wakes first so every event has its id.
        var services = new GameObject("Services", typeof(SoomlaManager), typeof(IronSourceManager), typeof(AppsflyerExecuter), typeof(SQSExample));
        // The GameObject constructor has already added the components, so the key can be set right
        // away.
        services.GetComponent<SoomlaManager>().AppKey = "jump-pole-app-key";
        // The sender is added after the other components rather than in the constructor list, and
        // its fields are set just below.
        var sender = services.AddComponent<AnalyticsEventSender>();
        // The chained assignment makes the sender's SQS and Scenes.Queue the same component. The
        // start program reads and decodes the messages from Queue after the round, and each new
        // Startup build replaces it.
        Queue = sender.SQS = services.GetComponent<SQSExample>();
        sender.gameID = "JumpPole";
        sender.UseAmazonSQS = true;
        // Created last, after the services object and its sender are fully set up.
        new GameObject("StartupManager", typeof(StartupManager));
    }

    /// <summary>
    /// Builds the "Shared UI" root, which carries SharedUi and GameStarter together with the lobby
    /// buttons and the coin text.
    /// </summary>
    static void BuildMenu()
    {
        MenuUi = Go("Shared UI");
        var t = MenuUi.transform;
        var ui = MenuUi.AddComponent<SharedUi>();
        MenuUi.AddComponent<GameStarter>();
        // LobbyButtons sits above the panel that SharedUi hides, so its re-enable wait goes on.
        var lobby = Add<LobbyButtons>("Lobby", t);
        var buttons = Go("Lobby Buttons", lobby.transform).transform;
        // Btn attaches ToggleSound as the click listener.
        var sound = Btn("Sound Button", buttons, lobby.ToggleSound);
        // _soundBtnStates gets two sprites. _buttonImage is the Image on the sound button itself,
        // and the rate-us button sits one level deeper, under a "Rate Us" child.
        Set(lobby, "_soundBtnStates", new[] { new Sprite(), new Sprite() }, "_buttonImage", sound.gameObject.AddComponent<Image>(),
            "_rateUsButton", Btn("Rate Us Button", Go("Rate Us", buttons).transform), "_collectionButton", Btn("Collection Button", buttons));
        // _lobbyButtons is the "Lobby Buttons" container, not the LobbyButtons component's own
        // object.
        Set(ui, "_lobbyButtons", buttons.gameObject, "_coinText", Text("Coins", t), "_backButton", Btn("Back Button", t).gameObject);
    }

    /// <summary>
    /// Components are added in the order the existing comment requires. The ball and the pole come
    /// after the UI, because their fields point at UI objects built first.
    /// </summary>
    static void BuildGame()
    {
        // Start order matters: GameManager and the HUD listen to LevelUp before LevelManager.Start raises it.
        var cam = Go("Main Camera");
        cam.tag = "MainCamera";
        // The camera sits 20 units in front of the pole's axis and 8 below the origin. The ball
        // starts at y 1 on that axis.
        cam.transform.position = new Vector3(0, -8, -20);
        var camera = cam.AddComponent<Camera>();
        var shake = cam.AddComponent<Shakeable>();
        Set(cam.AddComponent<CameraController>(), "shake", shake);
        var manager = Add<GameManager>("GameManager");
        var sounds = Add<SoundPlayer>("Sounds");
        // A local helper: each call adds a named AudioSource child under "Sounds".
        AudioSource A(string name) => Add<AudioSource>(name, sounds.transform);
        // redBumperAS and coinsArrivalAS each take an array of two sources. Every clip is a fresh
        // empty AudioClip.
        Set(sounds, "_announcementsAudioSource", A("Announcements"), "bumpAS", A("Bump"), "jumpAS", A("Jump"), "superJumpAS", A("Super Jump"),
            "redBumperAS", new[] { A("Red Bumper 1"), A("Red Bumper 2") }, "levelUpAS", A("Level Up"), "coinsLoopAS", A("Coins Loop"),
            "coinsArrivalAS", new[] { A("Coin Arrival 1"), A("Coin Arrival 2") }, "_coinBumpMechanic", Clips(), "_pachinkoWhooshClip", new AudioClip(),
            "_pachinkoStartClip", new AudioClip(), "_pachinkoEndClip", new AudioClip(), "_diedClip", new AudioClip());
        Add<TimeManager>("TimeManager");
        Add<InputManager>("InputManager");

        // Stored so the start program can find "Game Over" and its Score and High Score texts by
        // name.
        GameUi = Go("Game UI");
        var ui = GameUi.transform;
        var scaler = GameUi.AddComponent<UIScaler>();
        Set(scaler, "_tutorial", Go("Tutorial", ui));
        Go("Background", ui).AddComponent<GrabCameraBackgroundColor>();
        var score = Text("Score", ui);
        var combo = Text("Combo", ui);
        combo.gameObject.AddComponent<HitScaler>();
        var coins = Text("Coins", ui);
        // WalletDisplay's _adapter is set to the same Coins text that GameManager later gets as
        // _coinsAmontAdapter.
        Set(coins.gameObject.AddComponent<WalletDisplay>(), "_adapter", coins);
        var powers = Add<PowerUps>("Power Ups", ui);
        // Each call adds a HitScaler icon under Power Ups and sets the given point field of
        // PowerUps to it as a side effect. It then returns the icon's "Amount" text. The params
        // array is filled left to right, so each point field is set before the outer Set assigns
        // the amount fields.
        TextAdapter Power(string name, string point)
        {
            var icon = Add<HitScaler>(name, powers.transform);
            Set(powers, point, icon);
            return Text("Amount", icon.transform);
        }
        Set(powers, "_secondChanceAmountText", Power("Second Chance", "_secondChancePoint"), "_hyperJumpAmountText", Power("Hyper Jump", "_hyperJumpPoint"),
            "_redsBreakerAmountText", Power("Reds Breaker", "_redsBreakerPoint"), "_ringPrefab", PowerRingPrefab());

        // The level HUD lives with the game: LevelManager raises LevelProgressed unguarded, so LevelIndicator must be there.
        var indicator = Add<LevelIndicator>("Level Indicator", ui);
        var li = indicator.transform;
        var declarer = Add<BonusLevelDeclarer>("Bonus Declarer", li);
        // The host Animator maps a clip name to an action: when "Start" plays, BonusTitleArrived
        // runs.
        var title = declarer.gameObject.AddComponent<Animator>();
        title.Clips["Start"] = declarer.BonusTitleArrived;
        // The rotator sprite starts inactive.
        Set(declarer, "_rotatorRenderer", Add<SpriteRenderer>("Rotator", declarer.transform, false), "_animator", title);
        Set(indicator, "_levelText", Text("Level", li), "_nextLevelText", Text("Next Level", li), "progressBar", Add<Image>("Progress Bar", li),
            "levelUpNotifier", Text("Level Up", li), "_bonusLevelDeclarer", declarer);
        // Adds three star images, for levels 3, 6 and 9, each with a PachinkoStarHider whose
        // _level is that number.
        foreach (var level in new[] { 3, 6, 9 })
            Set(Add<Image>("Star " + level, li).gameObject.AddComponent<PachinkoStarHider>(), "_level", level);
        // Made with the constructor so it has a RectTransform from the start; sizeDelta is then
        // set to 40 by 500.
        var world = new GameObject("World Progression", typeof(RectTransform));
        world.transform.SetParent(ui, false);
        ((RectTransform)world.transform).sizeDelta = new Vector2(40, 500);
        var steps = Go("Steps", world.transform).transform;
        // Ten step images under "Steps", the container that WorldProgression gets as
        // _scaleContainer.
        for (int i = 0; i < 10; i++) Add<Image>("Step " + i, steps);
        Set(world.AddComponent<WorldProgression>(), "_playerIndicator", Add<RectTransform>("Player Indicator", world.transform),
            "_nextCharacterThumbnail", Add<Image>("Next Character", world.transform), "_scaleContainer", steps, "_data", Balls,
            "_endWorldThumbnail", new Sprite(), "_passedColor", Color.white, "_unpassedColor", Color.grey);
        Add<Image>("Character Thumbnail", ui).gameObject.AddComponent<CharacterThumbnailUpdater>();

        // Starts inactive. The start program steps frames until FindObjectOfType returns it, then
        // reads its Score and High Score children.
        var over = Add<GameOverScreen>("Game Over", ui, false);
        var ot = over.transform;
        Set(over, "_scoreText", Text("Score", ot), "_highScoreText", Text("High Score", ot));
        // The "Retry text" label sits under the Play Again button, whose click calls
        // OnClickedPlayAgain.
        Text("Retry text", Btn("Play Again", ot, over.OnClickedPlayAgain).transform);
        Go("Box info", Btn("Box", ot, over.OnClickedBox).transform);
        Btn("Lobby", ot, over.OnClickedBackToLobby);
        // SDK.showdVideo calls back RVCompleted on the object of this name.
        var offer = Add<ContinueScreen>("Continue Screen", ui, false);
        var ct = offer.transform;
        Set(offer, "RVButton", Btn("Video Button", ct), "SkipButton", Btn("Skip Button", ct), "_scoreText", Text("Score", ct),
            "_highScoreText", Text("High Score", ct), "fillBack", Add<Image>("Fill Back", ct), "fillFront", Add<Image>("Fill Front", ct));
        // The panel starts inactive. _text is a format with one placeholder.
        var bonus = Add<DoubleBonusPopup>("Double Bonus", ui);
        var panel = Go("Panel", bonus.transform, false).transform;
        Set(bonus, "_prizeAmount", Text("Prize", panel), "_panel", panel, "_rvButton", Btn("Video Button", panel),
            "_closeButtons", new[] { Btn("Close", panel) }, "_text", "+{0}");
        var resume = Add<ResumeCountdown>("Resume Countdown", ui);
        // The countdown text starts inactive, and the countdown holds a reference to the game over
        // screen built above.
        Set(resume, "_countdownText", Text("Count", resume.transform, false), "_gameOverScreen", over);
        var news = Add<WorldAnnouncement>("New World", ui, false);
        Set(news, "_textOBj", Text("Title", news.transform), "_thumbnail", Add<Image>("Thumbnail", news.transform),
            "_button", Btn("Continue", news.transform), "_metadata", Balls);
        // The level and superjump buttons read LevelManager.instance and Player.instance only when
        // clicked. They do not need those objects at build time, even though the pole and the ball
        // are created further down.
        var debug = Add<DebugPanel>("Debug Panel", ui);
        var ads = Btn("Ads Button", debug.transform);
        var tools = Go("Panel", debug.transform).transform;
        Btn("Delete Progress", tools, debug.DeletePlayerProgression);
        Btn("Saved Level +1", tools, () => manager.DebugLevelChange(1));
        Btn("Saved Level -1", tools, () => manager.DebugLevelChange(-1));
        Btn("Level +1", tools, () => LevelManager.instance.DebugChangeLevel(1));
        Btn("Level -1", tools, () => LevelManager.instance.DebugChangeLevel(-1));
        Btn("Superjump", tools, () => Player.instance.DebugSuperjump());
        Btn("Power Ups", tools, powers.DebugAddPowerups);
        Set(debug, "_panel", tools.gameObject, "_toggleButton", Btn("Toggle", debug.transform), "_adsButton", ads, "_adsBtnText", Text("Text", ads.transform));
        Add<Debugger>("Promo Debugger", ui);

        // The ball: its root stays on the pole's axis; PlayerInitializer enables it once the pole turns.
        var ball = Go("Player");
        ball.tag = "Player";
        ball.transform.position = Vector3.up;
        ball.AddComponent<Collider>();
        ball.AddComponent<Rigidbody>();
        var player = ball.AddComponent<Player>();
        ball.AddComponent<PlayerInitializer>();
        var character = Add<CharacterLoader>("Character", ball.transform);
        // Sits 3 units toward the camera from the axis, the same z offset as the bumper, coin and
        // socket bodies, so the ball's body and theirs lie at one distance from the pole.
        character.transform.localPosition = new Vector3(0, 0, -3);
        Set(character, "_data", Balls);
        Set(ball.AddComponent<CharacterSqueeze>(), "_bodyTransform", character.transform);
        Set(ball.AddComponent<CharacterSounds>(), "_badHits", Clips(), "_superJump", Clips());
        Set(ball.AddComponent<CharacterParticles>(), "_particlesOnBump", Add<ParticleSystem>("Bump Particles", ball.transform));
        var wings = Go("Wings", ball.transform, false);
        Add<Wing>("Left Wing", wings.transform);
        // The right wing is mirrored by a negative x scale.
        Add<Wing>("Right Wing", wings.transform).transform.localScale = new Vector3(-1, 1, 1);
        // Goes from 0 to 1 over time 0 to 1: it starts with slope 2 and ends flat. The same curve
        // object serves as jump, super jump and bad jump curve.
        var rise = new AnimationCurve(new Keyframe(0, 0, 2, 2), new Keyframe(1, 1, 0, 0));
        player.jumpCurve = player.superJumpCurve = rise;
        player.badJumpCurve = rise;
        Set(player, "shake", shake, "superjumpParticles", Add<ParticleSystem>("Superjump Particles", ball.transform),
            "_deathParticles", Add<ParticleSystem>("Death Particles", ball.transform), "_reviveParticles", Add<ParticleSystem>("Revive Particles", ball.transform),
            "_wingsHolder", wings);

        var pole = Go("Pole");
        // SegmentsCreator and LevelManager share the Pole object, and the player's pole field
        // points at the creator.
        var creator = pole.AddComponent<SegmentsCreator>();
        var levels = pole.AddComponent<LevelManager>();
        player.pole = creator;
        creator.segmentPrefab = SegmentPrefab;
        // Reading these prefab properties here is what builds them on the first Game build.
        // _startSegmentPrefab and _bumpersRingPrefab get the same ring prefab.
        Set(creator, "_polePrefab", Piece("Pole Piece"), "_levelUpPrefab", LevelUpPrefab, "_bumpersRingPrefab", BumperRingPrefab,
            "_pachinkoPrefab", PachinkoPrefab, "_startSegmentPrefab", BumperRingPrefab, "_levelManager", levels);
        // The promotion text is a Game UI child that starts inactive. _newWorldAnnouncement takes
        // the New World screen's GameObject, not the component.
        Set(levels, "segsCreator", creator, "_promotionText", Text("Promotion", ui, false), "_newWorldAnnouncement", news.gameObject,
            "_newWorldParticles", Add<ParticleSystem>("New World Particles", pole.transform));
        // Links GameManager to the UI and game objects built above. The "pole" field is the Pole
        // transform.
        Set(manager, "_scoreText", score, "_comboText", combo, "_levelManager", levels, "_player", player, "_gameOverScreen", over,
            "instantScorePrefab", ScorePrefab, "pole", pole.transform, "_continueScreen", offer, "_resumeCountdown", resume,
            "_coinsAmontAdapter", coins, "_UIscaler", scaler, "_doubleBonusPopup", bonus);

        // Predefined layouts that Segment picks by level: 1 bumper, -1 red, a run of 2s one swinging bumper.
        var designs = Go("Level Design").transform;
        // Each call adds a SegmentLD under "Level Design" with a minimum level and exactly four
        // floors. Passing fewer than four arrays throws IndexOutOfRangeException.
        void Design(string name, int minLevel, params int[][] floors)
        {
            var ld = Add<SegmentLD>(name, designs);
            ld.minLevel = minLevel;
            (ld.Floor1, ld.Floor2, ld.Floor3, ld.Floor4) = (floors[0], floors[1], floors[2], floors[3]);
        }
        // From level 1: a single bumper moves one slot per floor (slot 0, 1, 2). The fourth floor
        // holds a run of three 2s in slots 1 to 3.
        Design("Steps", 1, new[] { 1, 0, 0, 0, 0, 0, 0, 0 }, new[] { 0, 1, 0, 0, 0, 0, 0, 0 }, new[] { 0, 0, 1, 0, 0, 0, 0, 0 }, new[] { 0, 2, 2, 2, 0, 0, 0, 0 });
        // From level 3: red bumpers (-1) share the first two floors with ordinary bumpers, four
        // slots apart.
        Design("Reds", 3, new[] { 1, 0, 0, 0, -1, 0, 0, 0 }, new[] { 0, 0, 1, 0, 0, 0, -1, 0 }, new[] { 1, 0, 0, 0, 0, 0, 0, 0 }, new[] { 0, 0, 0, 0, 1, 0, 0, 0 });

        var back = Add<WorldBackground>("World Background");
        // The trigger box spans x -30 to 30, y -20 to 60 and z 10 to 50 (center plus or minus half
        // the size), which places it on the far side of the pole from the camera.
        var area = back.gameObject.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.center = new Vector3(0, 20, 30);
        area.size = new Vector3(60, 80, 40);
        // Eight sets, one per world, matching the eight balls. In world i the themes' green
        // channel is 0.1 times i, so world 0 gets 0 and world 7 gets 0.7.
        var sets = new WorldBackgroundSet[8];
        for (int i = 0; i < 8; i++)
            sets[i] = new WorldBackgroundSet { MaxAmount = 6, BackgroundItems = new[] { BackgroundItemPrefab() },
                _theme1 = new Theme { BackgroundColor = new Color(0.2f, 0.1f * i, 0.4f) }, _theme2 = new Theme { BackgroundColor = new Color(0.3f, 0.1f * i, 0.5f) } };
        Set(back, "_worldsArt", sets, "_areaCollider", area);
        // The camera and three fresh materials are handed to the theme changer.
        Set(Add<ThemeChanger>("Theme"), "mainCamera", camera, "poleMat", new Material(), "BumperMat", new Material(), "BadBumperMat", new Material());

        // Coins fly from their sender to a point anchored to the screen's top corner.
        var fx = Add<AtoBFxController>("AtoB");
        // The flier prefab nests Item, then Rotation, then Body, and the two inner transforms are
        // stored as RotationOffset and BodyHolder.
        var item = Host.BuildPrefab(() =>
        {
            var flier = Add<AtoBItem>("Item");
            flier.RotationOffset = Go("Rotation", flier.transform).transform;
            flier.BodyHolder = Go("Body", flier.RotationOffset).transform;
            return flier.gameObject;
        });
        var body = new ItemsBodies();
        // One body entry, named "Coins", whose body is a plain Coin piece.
        body.Bodies.Add(new ItemsBodies.ItemBody { Name = "Coins", Body = Piece("Coin") });
        Set(fx, "_mainCamera", camera, "_bodies", body, "_itemBasePrefab", item.GetComponent<AtoBItem>());
        // The receiver's path point has a tangent offset 2 units down.
        fx.gameObject.AddComponent<AtoBReceiver>().CoinsInput = new BesierPointInput { ScreenAnchored = true, ScreenPosition = new Vector2(2, 4), TangentOffset = Vector3.down * 2 };
    }

    /// <summary>
    /// Builds the collection screen. Its reward panel and missing-coins popup start inactive.
    /// </summary>
    static void BuildCollection()
    {
        CollectionUi = Go("Collection");
        var t = CollectionUi.transform;
        var screen = CollectionUi.AddComponent<CollectionScreen>();
        var reward = Go("Reward", t, false).transform;
        Text("Amount", reward);
        var collect = Btn("Collect", reward);
        Text("Collect Text", collect.transform);
        var missing = Go("Missing Coins", t, false);
        Go("Title", missing.transform);
        Go("No videos", missing.transform);
        var video = Btn("Video Button", t);
        var coin = new Sprite();
        // The clips: the show trigger ("True") opens the panel, "Reward" shows the reward panel and opens the gift.
        var animator = CollectionUi.AddComponent<Animator>();
        // Playing "True" calls PlayOpenPanel.
        animator.Clips["True"] = screen.PlayOpenPanel;
        // Activates the reward panel first, then calls PlayOpenGift.
        animator.Clips["Reward"] = () => { reward.gameObject.SetActive(true); screen.PlayOpenGift(); };
        // Rewards: coins give 50 to 200 from level 0 with weight 6, and each power-up gives 1 to 3
        // with weight 2. Reds Breaker starts at level 2, the other two at level 1. The weights sum
        // to 12, and coins carry 6 of them.
        Set(screen, "_collectionItemPrefab", ItemButtonPrefab(), "_itemContainer", Add<RectTransform>("Items", t), "_unlockPriceText", Text("Price", t),
            "_rvAmountText", new[] { Text("Amount", video.transform) }, "_walletCoinsText", Text("Coins", t), "_rewardContainer", reward.gameObject,
            "_RVObjects", new[] { video.gameObject }, "_coinSprite", coin, "_bonusTimeText", Text("Bonus Time", t), "_data", Balls,
            "_buyBoxBtn", Btn("Box Button", t), "_rvBtn", new[] { video }, "_rewardCollectedBtn", collect, "_closeBtn", new[] { Btn("Close", t) },
            "_rewardThumbnail", Add<Image>("Reward Thumbnail", reward), "_rewardAmountText", Text("Reward Amount", reward),
            "_animator", animator, "_missingCoinsPopup", missing,
            "_rewards", new[] { Reward(CollectionScreen.RewardType.Coins, 50, 200, 0, 6, coin), Reward(CollectionScreen.RewardType.SecondChance, 1, 3, 1, 2, new Sprite()),
                Reward(CollectionScreen.RewardType.HyperJump, 1, 3, 1, 2, new Sprite()), Reward(CollectionScreen.RewardType.RedsBreaker, 1, 3, 2, 2, new Sprite()) },
            "_audioSource", CollectionUi.AddComponent<AudioSource>(), "_openPanelClip", new AudioClip(), "_shakeClip", new AudioClip(), "_giftOpenClip", new AudioClip());
    }

    /// <summary>Eight balls, one per world (the game wraps worlds by 8), each with its model and thumbnails.</summary>
    public static BallsData Balls
    {
        // Built on first read and kept, so the Game and Collection scenes and every rebuild share
        // one instance, and each ball model prefab is made only once.
        get
        {
            if (s_Balls != null) return s_Balls;
            var list = new List<CollectibleBallData>();
            for (int i = 0; i < 8; i++)
                list.Add(new CollectibleBallData { ID = "Ball " + (i + 1), Requirement = i, RarityWeight = 1, WorldIndex = i,
                    CharacterThumbnail = new Sprite(), CollectibleThumbnail = new Sprite(), WorldThumbnailAvailable = new Sprite(),
                    WorldThumbnailUnavailable = new Sprite(), ModelPrefab = BallModel("Ball " + (i + 1)), Ranks = new[] { new Sprite() } });
            s_Balls = ScriptableObject.CreateInstance<BallsData>();
            // Host.Set writes the list into BallsData's private _ballsData field.
            Host.Set(s_Balls, "_ballsData", list);
            return s_Balls;
        }
    }

    /// <summary>Pivot on the pole's axis; the tagged body with the collider sits out in front of the ball.</summary>
    static GameObject Bumper(string tag) => Host.BuildPrefab(() =>
    {
        var root = Go(tag);
        root.AddComponent<BumperRotator>();
        var body = Go("Body", root.transform);
        body.tag = tag;
        // Three units toward the camera from the pivot, so turning the root moves the body around
        // the pole.
        body.transform.localPosition = new Vector3(0, 0, -3);
        body.AddComponent<Collider>();
        body.AddComponent<MeshRenderer>();
        body.AddComponent<ScaleOnCollision>();
        return root;
    });

    /// <summary>
    /// ??= builds each prefab on the first read only.
    /// </summary>
    public static GameObject BumperPrefab => s_Bumper ??= Bumper("Bumper");
    public static GameObject BadBumperPrefab => s_BadBumper ??= Bumper("Bad Bumper");

    /// <summary>A coin the player collects by touching it (StarCollection).</summary>
    public static GameObject StarPrefab => s_Star ??= Host.BuildPrefab(() =>
    {
        var root = Go("Star");
        var body = Go("Coin", root.transform);
        body.transform.localPosition = new Vector3(0, 0, -3);
        body.AddComponent<Collider>();
        // The star's sender flies exactly one coin.
        Set(body.AddComponent<StarCollection>(), "_sender", Coins(body.AddComponent<AtoBSender>(), 1), "_audioSource", body.AddComponent<AudioSource>());
        return root;
    });

    /// <summary>A pole segment of 20 units, four bumper rows.</summary>
    public static GameObject SegmentPrefab => s_Segment ??= Host.BuildPrefab(() =>
    {
        var segment = Add<Segment>("Segment");
        // Twenty units high.
        segment.segmentHeight = 20;
        // The segment's "pole" field is a "Bumpers" child object. It also gets the two bumper
        // prefabs and the star prefab, each built on first use.
        Set(segment, "pole", Go("Bumpers", segment.transform), "bumperPrefab", BumperPrefab, "badBumperPrefab", BadBumperPrefab, "starPrefab", StarPrefab);
        return segment.gameObject;
    });

    /// <summary>Eight bumpers round the pole: the safe start and the ring after a bonus stage.</summary>
    public static GameObject BumperRingPrefab => s_Ring ??= Host.BuildPrefab(() =>
    {
        var ring = Go("Bumpers Ring");
        // Eight bumper copies rotated 0, 45, 90 and so on up to 315 degrees about the vertical
        // axis. Reading BumperPrefab here builds it if no one has yet.
        for (int i = 0; i < 8; i++) Object.Instantiate(BumperPrefab, ring.transform).transform.localRotation = Quaternion.Euler(0, i * 45, 0);
        return ring;
    });

    /// <summary>The level-up trigger: coins fly to the wallet as it is reached.</summary>
    public static GameObject LevelUpPrefab => s_LevelUp ??= Host.BuildPrefab(() =>
    {
        var reacher = Add<LevelUpReacher>("Level Up");
        var area = reacher.gameObject.AddComponent<BoxCollider>();
        area.isTrigger = true;
        // A flat trigger plate, 10 by 10 and 1 unit thick.
        area.size = new Vector3(10, 1, 10);
        // A single sender that flies 10 coins.
        Set(reacher, "_senders", new[] { Coins(Add<AtoBSender>("Coins", reacher.transform), 10) }, "_levelUpParticles", Add<ParticleSystem>("Particles", reacher.transform));
        Add<MeshRenderer>("Cylinder", reacher.transform).gameObject.AddComponent<LevelUpCylinder>();
        return reacher.gameObject;
    });

    /// <summary>The bonus stage: a gold bumper, rows of coin bumpers, and the sockets above.</summary>
    public static GameObject PachinkoPrefab => s_Pachinko ??= Host.BuildPrefab(() =>
    {
        var stage = Add<PachinkoLevel>("Pachinko Level");
        var t = stage.transform;
        var gold = Go("Gold Bumper", t);
        gold.tag = "Gold Bumper";
        // The gold bumper's body sits 5 up and 3 toward the camera, on the same radius as the
        // other bodies.
        gold.transform.localPosition = new Vector3(0, 5, -3);
        gold.AddComponent<Collider>();
        var line = Add<CoinBumpersLine>("Coin Bumpers Line");
        Set(line, "_coinsBumperPrefab", CoinsBumperPrefab, "_rotator", line.GetComponent<Rotator>());
        // coinRows starts as four zeros.
        Set(stage, "_bumpersContainer", Go("Bumpers", t).transform, "_bumperLinePrefab", line, "coinRows", new int[4], "_twirlParticles", Add<ParticleSystem>("Twirl", t));
        var sockets = Add<PachinkoSockets>("Sockets", t);
        // The sockets sit 30 units above the stage. There are eight prize amounts (10, 20, 50, 100
        // twice), and the pins container starts inactive.
        sockets.transform.localPosition = Vector3.up * 30;
        sockets.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Set(sockets, "_socketsContainer", Go("Container", sockets.transform).transform, "_socketPrefab", SocketPrefab,
            "_prizeAmounts", new[] { 10, 20, 50, 100, 10, 20, 50, 100 }, "_pinsContainer", Go("Pins", sockets.transform, false).transform);
        return stage.gameObject;
    });

    /// <summary>A bonus-stage socket: it pays its amount in coins once the ball stays in it.</summary>
    public static GameObject SocketPrefab => s_Socket ??= Host.BuildPrefab(() =>
    {
        var root = Go("Socket");
        var slot = Go("Slot", root.transform);
        slot.transform.localPosition = new Vector3(0, 0, -3);
        slot.AddComponent<BoxCollider>().isTrigger = true;
        // The socket's sender starts with a count of zero.
        Set(slot.AddComponent<Socket>(), "_textAdapter", Text("Amount", slot.transform), "_sender", Coins(slot.AddComponent<AtoBSender>(), 0),
            "_renderer", slot.AddComponent<MeshRenderer>(), "_landParticles", Add<ParticleSystem>("Land Particles", slot.transform));
        return root;
    });

    public static GameObject CoinsBumperPrefab => s_CoinsBumper ??= Host.BuildPrefab(() =>
    {
        var root = Go("Coins Bumper");
        var body = Go("Body", root.transform);
        body.transform.localPosition = new Vector3(0, 0, -3);
        body.AddComponent<Collider>();
        var bumper = body.AddComponent<CoinsBumper>();
        // The sender is fetched with GetComponent, not added here, so it has to be on the body
        // once CoinsBumper is added; otherwise Coins would get null.
        Coins(body.GetComponent<AtoBSender>(), 10);
        // The score pop-up reuses ScorePrefab's InstantScoreDisplay.
        Set(bumper, "_glowRenderer", Add<SpriteRenderer>("Glow", body.transform), "_pointsDisplayPrefab", ScorePrefab.GetComponent<InstantScoreDisplay>(),
            "_audioSource", body.AddComponent<AudioSource>(), "_bumpClips", Clips());
        return root;
    });

    /// <summary>The points that pop up where the ball scored.</summary>
    public static GameObject ScorePrefab => s_Score ??= Host.BuildPrefab(() =>
    {
        var display = Add<InstantScoreDisplay>("Instant Score");
        // Score pop-ups drift upward with a move direction of 2 units up.
        Set(display, "generalMoveDirection", Vector3.up * 2, "scoreText", Text("Text", display.transform));
        return display.gameObject;
    });

    static GameObject BallModel(string id) => Host.BuildPrefab(() =>
    {
        var model = Go(id);
        // The helmet starts inactive; the Hair child is listed as the object to hide.
        Set(model.AddComponent<HelmetWear>(), "_objectsToHide", new[] { Go("Hair", model.transform) }, "_helmet", Go("Helmet", model.transform, false));
        return model;
    });

    /// <summary>
    /// Not cached: each Game build makes a new power ring prefab.
    /// </summary>
    static GameObject PowerRingPrefab() => Host.BuildPrefab(() =>
    {
        var ring = Add<Image>("Ring");
        Set(ring.gameObject.AddComponent<ScaleFadeOnEnable>(), "_imageToFade", ring);
        return ring.gameObject;
    });

    static GameObject BackgroundItemPrefab() => Host.BuildPrefab(() =>
    {
        var item = new GameObject("Background Item", typeof(SpriteRenderer), typeof(Collider));
        // Background items have _fadeByDistance switched on.
        Set(item.AddComponent<BackgroundItem>(), "_fadeByDistance", true);
        return item;
    });

    static CharacterButton ItemButtonPrefab() => Host.BuildPrefab(() =>
    {
        var item = new GameObject("Character Button", typeof(Image), typeof(Button), typeof(CharacterButton));
        Set(item.GetComponent<CharacterButton>(), "_thumbnail", Add<Image>("Thumbnail", item.transform), "_countText", Text("Count", item.transform),
            "_selectedFrame", Go("Frame", item.transform));
        // Returns the CharacterButton component of the built prefab, not its GameObject.
        return item;
    }).GetComponent<CharacterButton>();

    /// <summary>
    /// A bare MeshRenderer object. It is not cached, so each call builds a new prefab.
    /// </summary>
    static GameObject Piece(string name) => Host.BuildPrefab(() => new GameObject(name, typeof(MeshRenderer)));

    /// <summary>
    /// Name is the enum name, for example "SecondChance", and every reward gets an epic multiplier
    /// of 2.
    /// </summary>
    public static CollectionScreen.Reward Reward(CollectionScreen.RewardType type, int min, int max, int minLevel, int weight, Sprite icon)
        => new CollectionScreen.Reward { RewardType = type, Name = type.ToString(), RewardMinAmount = min, RewardMaxAmount = max,
            EpicMultiplier = 2, MinPlayerLevel = minLevel, Weight = weight, Icon = icon };

    /// <summary>Makes the sender fly count coins from its own object to the wallet.</summary>
    static AtoBSender Coins(AtoBSender sender, int count)
    {
        // Sets the number of coins this sender flies.
        sender.Count = count;
        s_Motion ??= ScriptableObject.CreateInstance<MotionPresetScriptable>();
        // Data is set only while it is null, so the first call fixes the timing for every sender:
        // 0.6 s duration, 0.2 randomized, 0.03 s start delay.
        s_Motion.Data ??= new MotionData { Duration = 0.6f, RandomizeDuration = 0.2f, StartDelay = 0.03f };
        // Point A is the sender's own transform, with a tangent 3 units up.
        Set(sender, "_inputPointA", new BesierPointInput { Target = sender.transform, TangentOffset = Vector3.up * 3 }, "_motionPreset", s_Motion);
        return sender;
    }

    /// <summary>
    /// A one-element array holding a fresh empty clip.
    /// </summary>
    static AudioClip[] Clips() => new[] { new AudioClip() };

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the child keeps its local zero position under the
        // parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // Sets only this object's own active flag; a child of an inactive parent still stays
        // hidden.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    static TextAdapter Text(string name, Transform parent, bool active = true) => Add<TextAdapter>(name, parent, active);

    static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        var button = Add<Button>(name, parent);
        // With no listener given, the button does nothing when clicked.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>The host's touch: a finger drags px to the right over the given frames, then lifts.</summary>
    public static void Drag(float px, int frames = 20)
    {
        // Sends frames + 1 touch samples at y 900, starting at x 400. With px 200 and 20 frames, x
        // moves 10 per frame from 400 to 600. Then all touches clear and one more step runs, so
        // the lift is seen.
        for (int i = 0; i <= frames; i++)
        {
            Input.SetTouches(new Touch { position = new Vector2(400 + i * px / frames, 900) });
            Host.Step();
        }
        Input.SetTouches();
        Host.Step();
    }

    /// <summary>Sets fields by name, as the Inspector would: name, value, name, value...</summary>
    static void Set(object target, params object[] fields)
    {
        // Reads the array as pairs. An odd count throws IndexOutOfRangeException on the last
        // value, and a name that is not a string throws InvalidCastException.
        for (int i = 0; i < fields.Length; i += 2) Host.Set(target, (string)fields[i], fields[i + 1]);
    }
}
