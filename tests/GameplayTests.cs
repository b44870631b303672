/*
 * Exercises the round's gameplay through a test host that steps frames and fakes collisions and
 * triggers, booting the game at a saved level with LaunchAt and then asserting on live scene
 * objects, UI text and saved progress. The static helpers look up the ball, the pole and the
 * highest level-up trigger by searching current objects on every call, so they always reflect the
 * frame just stepped. Spawn and Hit let a test place prefabs and land the ball on them without
 * relying on physics. The later tests pin down the rules under the jobs: the bump score, the skill
 * shift on segment designs and which levels are bonus stages. Dispose runs after each test and
 * fails it if any script exception was recorded by the host.
 */
using System;
using System.Linq;
using Assets.Game.Scripts.Gameplay;
using Assets.Scripts.UI;
using QuadeVo.AtoB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The round on the pole: building it, steering, bouncing and scoring, levels, coins, bonus stages,
/// worlds and parallax (jobs 3-8, 25, 26), then the rules they rest on.
/// </summary>
public class GameplayTests : GameTest, IDisposable
{
    /// <summary>
    /// Read through Player.instance on every access, so after a reload it follows the new player.
    /// </summary>
    static GameObject Ball => Player.instance.gameObject;
    static Transform Pole => SegmentsCreator.instance.transform;
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Wraps any angle into [-180, 180): C#'s % keeps the sign, so the first % leaves (-360, 360),
    /// adding 540 makes it positive, and the second % plus -180 recentres it; 350 gives 890 % 360 =
    /// 170, then -10.
    /// </summary>
    static float Signed(float degrees) => ((degrees % 360) + 540) % 360 - 180;
    /// <summary>
    /// The first child under the ball's "Character" node is the instantiated ball model, so its
    /// name tells which ball is worn, as in "Ball 1(Clone)".
    /// </summary>
    static string Character => Ball.transform.Find("Character").GetChild(0).name;
    /// <summary>The highest level-up trigger: the next level's.</summary>
    static LevelUpReacher Reacher => All<LevelUpReacher>().OrderBy(r => r.transform.position.y).LastOrDefault();

    /// <summary>Boots with the saved level and waits until its segments and level-up trigger have started.</summary>
    static void LaunchAt(int level)
    {
        // Set before Launch so the boot reads this level.
        Progress.Level = level;
        Launch();
        StepUntil(() => Reacher != null);
        // One more frame after the trigger appears, so objects created alongside it have run their
        // start-up.
        Host.Step();
    }

    /// <summary>Places a copy of a prefab at height y and gives back the object with its collider.</summary>
    static GameObject Spawn(GameObject prefab, float y)
    {
        var root = Object.Instantiate(prefab);
        root.transform.position = Vector3.up * y;
        // The collision and trigger helpers are called with this object, so it is the one holding
        // the collider, which may be a child of the instance.
        return root.GetComponentInChildren<Collider>().gameObject;
    }

    /// <summary>The ball hits the object, the contact below its centre (a landing) or above it.</summary>
    static void Hit(GameObject other, bool fromAbove = true)
        => Host.Collide(Ball, other, other.transform.position + (fromAbove ? Vector3.down * 1.5f : Vector3.up), Vector3.down * 10);

    [Fact]
    public void LevelIsBuiltOfSegmentsUpToItsLevelUpTriggerAndPolesFollowTheBall()
    {
        LaunchAt(1);
        var segments = All<Segment>().OrderBy(s => s.transform.position.y).ToArray();
        // At level 1 five 20-unit segments fill heights 0 to 80, and the level-up trigger sits
        // just above them at 100.
        Assert.Equal(new[] { 0f, 20, 40, 60, 80 }, segments.Select(s => s.transform.position.y));
        Assert.Contains(segments, s => s.name == "Proceedural Segment");
        var designed = segments.First(s => s.name == "Steps");
        // The designed "Steps" segment keeps its authored bumper heights rather than generated
        // ones.
        Assert.Equal(new[] { 0f, 5, 10, 15 }, designed.transform.Find("Bumpers").Cast<Transform>().Select(t => t.localPosition.y).OrderBy(y => y));
        Assert.Equal(100, Reacher.transform.position.y);

        // Teleporting the ball far above the level checks that pole pieces are recycled to follow
        // it; only the count and the span are asserted.
        Ball.transform.position = Vector3.up * 300;
        Host.Step(20);
        var poles = Pole.Cast<Transform>().Where(t => t.name.StartsWith("Pole Piece")).Select(t => t.position.y).ToArray();
        Assert.Equal(15, poles.Length);
        Assert.Equal(20, poles.Min());
        Assert.Equal(300, poles.Max());
    }

    [Fact]
    public void DragTurnsThePoleAndPastTwelveDegreesTheRoundStarts()
    {
        LaunchAt(1);
        // Before the round the game UI is shown enlarged at 2.2.
        Assert.Equal(2.2f, Scenes.GameUi.transform.localScale.x, 3);
        Scenes.Drag(25);
        // A 25-unit drag turns the pole 10 degrees, below the 12-degree threshold, so the lobby
        // stays and the ball stays disabled.
        Assert.Equal(-10, Signed(Pole.eulerAngles.y), 2);
        Assert.True(Scenes.MenuUi.transform.Find("Lobby/Lobby Buttons").gameObject.activeSelf);
        Assert.False(Player.instance.enabled);

        Scenes.Drag(200);
        // The turn is cumulative: 25 then 200 units reach -90, matching 0.4 degrees per unit (225
        // × 0.4 = 90).
        Assert.Equal(-90, Signed(Pole.eulerAngles.y), 2);
        Assert.False(Scenes.MenuUi.transform.Find("Lobby/Lobby Buttons").gameObject.activeSelf);
        Assert.True(Player.instance.enabled);
        Host.StepSeconds(0.7f);
        // Within 0.7 s of the start the UI shrinks back to normal scale and the tutorial is
        // hidden.
        Assert.Equal(1, Scenes.GameUi.transform.localScale.x, 3);
        Assert.False(Ui("Tutorial").gameObject.activeSelf);
        Assert.True(Camera.main.transform.position.y > -3, "the camera follows the ball up from -8");

        // An initializer that starts once the pole has turned enables the ball as well.
        Ball.AddComponent<PlayerInitializer>();
        // A component added this frame has not run Start yet, so the ball is still disabled until
        // the next step.
        Assert.False(Player.instance.enabled);
        Host.Step();
        Assert.True(Player.instance.enabled);
    }

    [Fact]
    public void LandingOnANewBumperJumpsScoresAndShowsTheCombo()
    {
        LaunchAt(1);
        Scenes.Drag(200);
        // The step after spawning lets the bumper initialise before it is hit.
        var bumper = Spawn(Scenes.BumperPrefab, 40);
        Host.Step();
        var from = Ball.transform.position.y;
        Hit(bumper);
        // At level 1 the first landing scores (9 + 1) × 2 = 20, and the combo label shows the
        // streak of 2.
        Assert.Equal("20", Text("Score"));
        Assert.Equal("Bonus X2", Text("Combo"));
        Assert.Contains(All<InstantScoreDisplay>(), d => d.GetComponentInChildren<TextAdapter>().text == "20");
        float top = from;
        // Tracks the highest point over 40 frames; the landing must lift the ball more than 8
        // units.
        for (int i = 0; i < 40; i++, Host.Step()) top = Mathf.Max(top, Ball.transform.position.y);
        Assert.True(top > from + 8, $"the ball jumps from {from} (top {top})");
    }

    [Fact]
    public void ReachingTheLevelUpTriggerPromotesSavesReportsAndBuildsTheNextLevel()
    {
        LaunchAt(1);
        // Calling the trigger directly stands in for the ball flying up into it.
        Host.Trigger(Reacher.gameObject, Ball);
        Assert.Equal(2, LevelManager.CurrentLevel);
        Assert.Equal(2, Saved.Level);
        // A level-up raises the saved skill to 125.
        Assert.Equal(125, Saved.PlayerSkill);
        Assert.Single(Named("Level_Up"));
        Assert.Equal("2", Text("Level Indicator/Level"));
        Assert.Equal("3", Text("Level Indicator/Next Level"));
        Assert.Equal("Level 2", Text("Level Indicator/Level Up"));
        // The progress bar restarts empty for the new level.
        Assert.Equal(0, Ui("Level Indicator/Progress Bar").GetComponent<Image>().fillAmount);
        Host.Step(12);
        Assert.True(Time.timeScale < 0.5f, "slow motion");
        Assert.False(Ui("New World").gameObject.activeSelf);
        // The next trigger appears only once the next level's segments are built; level 2 ends at
        // 200.
        StepUntil(() => Reacher.transform.position.y > 100);
        Assert.Equal(200, Reacher.transform.position.y);
        Assert.Equal(7, All<Segment>().Length);
    }

    [Fact]
    public void CollectedCoinFliesToTheWalletAndLandsAsASavedCoin()
    {
        LaunchAt(1);
        var coin = Spawn(Scenes.StarPrefab, 30);
        Host.Step();
        // The coin is the first argument, so the coin's own collision handling collects it.
        Host.Collide(coin, Ball, coin.transform.position, Vector3.up);
        // Distance from the single flying item to the point (2, 4, 5) in camera space, where the
        // wallet sits on screen.
        float Gap() => Vector3.Distance(All<AtoBItem>().Single().transform.position, Camera.main.transform.TransformPoint(new Vector3(2, 4, 5)));
        Host.Step(3);
        var early = Gap();
        Host.Step(20);
        Assert.True(Gap() < early - 1, "the coin flies toward the wallet");
        // Currency is not credited while the coin is still flying.
        Assert.Equal(0, Progress.Currency);
        StepUntil(() => Progress.Currency == 1);
        Assert.Equal(1, Saved.Currency);
        Assert.Equal("1", Text("Coins"));
        // On arrival the wallet label is scaled above 1 as a bump.
        Assert.True(Ui("Coins").localScale.x > 1, "the wallet bumps");
    }

    [Fact]
    public void BonusStageSocketPaysItsAmountAfterFiftyStepsThenTheNextLevelFollows()
    {
        // Starting at level 2 makes the next level, 3, a bonus stage.
        LaunchAt(2);
        Scenes.Drag(200);
        Ball.transform.position = Vector3.up * 31; // high up, the bonus title is announced
        Host.Trigger(Reacher.gameObject, Ball);
        var stage = All<PachinkoLevel>().Single();
        // The bonus stage replaces the next level at the height of the trigger that was reached.
        Assert.Equal(100, stage.transform.position.y);
        // The title's clip raises BonusStart: the pachinko-start sound after the whoosh.
        Assert.Equal(2, Object.FindObjectOfType<SoundPlayer>().transform.Find("Announcements").GetComponent<AudioSource>().OneShotCount);
        // Waits until the stage has spawned all 8 sockets, at least 12 coin bumpers and has no
        // coin still in flight.
        StepUntil(() => All<Socket>().Length == 8 && All<CoinsBumper>().Length >= 12 && !All<AtoBItem>().Any());
        Assert.Equal(4, All<CoinBumpersLine>().Length);
        var rows = All<CoinBumpersLine>().OrderBy(l => l.transform.localPosition.y).Select(l => l.transform).ToArray();
        // Sampling the rows' angles before and after one step gives each row's turn per frame.
        var turned = rows.Select(r => r.localEulerAngles.y).ToArray();
        Host.Step();
        turned = rows.Select((r, i) => Signed(r.localEulerAngles.y - turned[i])).ToArray();
        // Adjacent rows turn in opposite directions, and the four speeds all differ.
        Assert.Equal(new[] { 1, -1, 1, -1 }, turned.Select(Math.Sign));
        Assert.Equal(4, turned.Select(Math.Abs).Distinct().Count());

        // Landing on the gold bumper switches the ball into bonus mode.
        Hit(stage.transform.Find("Gold Bumper").gameObject);
        Assert.True(Player.instance.IsInPachinko);
        var sockets = stage.GetComponentInChildren<PachinkoSockets>();
        Host.Trigger(sockets.gameObject, Ball, "Exit");
        Host.StepSeconds(1.6f);
        // Leaving the socket area brings every row to scale 1 within 1.6 s.
        Assert.All(All<CoinBumpersLine>(), l => Assert.Equal(1, l.transform.localScale.x, 3));

        var socket = All<Socket>().First(s => s.GetComponentInChildren<TextAdapter>().text == "20");
        // The ball enters the socket moving downward, which is what the landing slowdown responds
        // to.
        Player.instance.Rigidbody.velocity = Vector3.down * 5;
        Host.Trigger(socket.gameObject, Ball);
        Host.Step(15);
        Assert.True(Time.timeScale < 0.1f, "landing slows time");
        var coins = Progress.Currency;
        // 49 stay events pay nothing; the 50th pays the socket's labelled amount of 20 as flying
        // coins.
        for (int i = 0; i < 49; i++) Host.Trigger(socket.gameObject, Ball, "Stay");
        Host.Step();
        Assert.Empty(All<AtoBItem>());
        Host.Trigger(socket.gameObject, Ball, "Stay");
        StepUntil(() => Progress.Currency == coins + 20);
        // After paying, the socket's parent is turned to face front, and the pole keeps that angle
        // as the turn the next drag starts from.
        Assert.Equal(0, Signed(socket.transform.parent.eulerAngles.y), 1);
        var socketTurn = Pole.eulerAngles.y;

        StepUntil(() => Ui("Double Bonus/Panel").gameObject.activeSelf);
        // The double-prize popup offers the amount just won.
        Assert.Equal("+20", Text("Double Bonus/Panel/Prize"));
        Ui("Double Bonus/Panel/Close").GetComponent<Button>().Press();
        // The next drag turns on from the socket's angle.
        Scenes.Drag(25);
        // A 25-unit drag turns 10 degrees from the socket's angle, not from the angle before the
        // bonus stage.
        Assert.Equal(Signed(socketTurn - 10), Signed(Pole.eulerAngles.y), 1);
        StepUntil(() => Reacher != null);
        Assert.True(stage == null);
        // The next level starts with a bumper ring 10 above the stage's base, and its trigger sits
        // at 210.
        Assert.Contains(Pole.Cast<Transform>(), t => t.name.StartsWith("Bumpers Ring") && t.position.y == 110);
        Assert.Equal(210, Reacher.transform.position.y);
    }

    [Fact]
    public void WorldBackgroundFillsFadesByDepthRecyclesAndTakesTheLevelTheme()
    {
        LaunchAt(1);
        Host.StepSeconds(0.5f);
        var items = All<BackgroundItem>();
        // After half a second the world background holds six items.
        Assert.Equal(6, items.Length);
        // Alpha falls with depth as 1 - z / 50, so an item at z 25 is drawn at 0.5.
        Assert.All(items, i => Assert.Equal(1 - i.transform.position.z / 50, i.GetComponent<SpriteRenderer>().color.a, 3));
        var odd = new Color(0.3f, 0, 0.5f);
        // The level's theme colour is applied both to the camera background and to the UI
        // background image.
        Assert.Equal(odd, Camera.main.backgroundColor);
        Assert.Equal(odd, Ui("Background").GetComponent<Image>().color);
        Assert.Equal("Ball 1(Clone)", Character);

        // An item leaving the background's trigger volume is destroyed and replaced, keeping six,
        // with the new one at height 60.
        Host.Trigger(Object.FindObjectOfType<WorldBackground>().gameObject, items[0].gameObject, "Exit");
        Host.Step();
        Assert.True(items[0] == null);
        Assert.Equal(6, All<BackgroundItem>().Length);
        Assert.Contains(All<BackgroundItem>(), i => i.transform.position.y == 60);
    }

    [Fact]
    public void ParallaxLayersShiftAgainstTheCameraFrontAndBackOpposite()
    {
        // Built without launching the game: the component only needs a camera and child layers.
        var cam = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        var root = new GameObject("Parallax");
        Transform Layer(float z)
        {
            var layer = new GameObject("Layer").transform;
            layer.SetParent(root.transform, false);
            layer.localPosition = new Vector3(1, 2, z);
            return layer;
        }
        var front = Layer(5);
        var back = Layer(-5);
        root.AddComponent<ParallaxLayers>().Cam = cam;
        Host.Step();
        // With the camera at x 0 the first step leaves the front layer where it was placed.
        Assert.Equal(new Vector3(1, 2, 5), front.localPosition);
        cam.transform.position = new Vector3(4, 0, -10);
        Host.Step();
        // Moving the camera 4 in x pushes the z 5 layer past its start the opposite way and the z
        // -5 layer the same way, so the two depths shift in opposite directions.
        Assert.True(front.localPosition.x < 0 && back.localPosition.x > 2, $"front {front.localPosition}, back {back.localPosition}");
        Assert.Equal(2, front.localPosition.y, 3);
        // Only x changes; y and z stay as placed.
        Assert.Equal(-5, back.localPosition.z);
    }

    /// <summary>No script threw while the test played.</summary>
    public void Dispose() => Assert.Empty(Host.Exceptions);

    // ---- the rules the jobs rest on

    [Fact]
    public void BumpScoresNinePlusLevelTimesStreakOnlyAtNewHeights()
    {
        // Level 4, so each bump scores on a base of 9 + 4 = 13.
        LaunchAt(4);
        Scenes.Drag(200);
        var a = Spawn(Scenes.BumperPrefab, 40);
        var b = Spawn(Scenes.BumperPrefab, 45);
        var c = Spawn(Scenes.BumperPrefab, 50);
        Host.Step();
        Hit(a);
        Hit(b);
        // Scores match (9 + level) × streak: landings on a then b give 13 × 2 + 13 × 3 = 65, and
        // the combo shows 3.
        Assert.Equal("65", Text("Score"));
        Assert.Equal("Bonus X3", Text("Combo"));
        // The contact is above the bumper's centre, so it is not a landing.
        Hit(c, fromAbove: false);
        // The non-landing hit adds 13 × 1 = 13.
        Assert.Equal("78", Text("Score"));
        Hit(a);
        // a lies below heights already reached, so touching it again scores nothing.
        Assert.Equal("78", Text("Score"));
    }

    [Fact]
    public void RedBumperKnocksBackUntilTenLandingsSuperJumpAndBreakIt()
    {
        LaunchAt(1);
        Scenes.Drag(200);
        var red = Spawn(Scenes.BadBumperPrefab, 30);
        // Ten bumpers 5 units apart from 40 to 85, one landing each, to build the streak that
        // triggers the super jump.
        var bumpers = Enumerable.Range(0, 10).Select(i => Spawn(Scenes.BumperPrefab, 40 + 5 * i)).ToArray();
        Host.Step();
        var turn = Pole.eulerAngles.y;
        // A side contact with the red bumper knocks the ball back by turning the pole more than 10
        // degrees, and the red bumper stays in place.
        Host.Collide(Ball, red, red.transform.position + Vector3.right, Vector3.down * 10);
        Host.Step(3);
        Assert.True(Mathf.Abs(Signed(Pole.eulerAngles.y - turn)) > 10, "the knock turns the pole");
        Assert.NotNull(red.transform.parent);

        var jump = Ball.transform.Find("Superjump Particles").GetComponent<ParticleSystem>();
        foreach (var bumper in bumpers.Take(9)) Hit(bumper);
        // Nine landings are not enough; the tenth starts the super-jump particles.
        Assert.False(jump.isPlaying);
        Hit(bumpers[9]);
        Assert.True(jump.isPlaying);
        Hit(red);
        // Hit during the super jump, the red bumper is detached from its parent and moved to layer
        // 2.
        Assert.Null(red.transform.parent);
        Assert.Equal(2, red.layer);
    }

    [Fact]
    public void SkillShiftsTheLevelThatPicksSegmentDesigns()
    {
        LaunchAt(1);
        // Removes the scene's designs so only the one added per case can match; the extra step
        // lets Unity finish the destroy, which takes effect at frame end.
        Object.Destroy(GameObject.Find("Level Design"));
        Host.Step();
        // Each case is skill, level and the level expected after the shift: 151 → +4, 101 → +2,
        // 100 → none, 99 → -2, 49 → -4, and at level 2 a skill of 0 still lands on 1.
        foreach (var (skill, level, shifted) in new[] { (151, 10, 14), (101, 10, 12), (100, 10, 10), (99, 10, 8), (49, 10, 6), (0, 2, 1) })
        {
            var design = new GameObject("Level " + shifted).AddComponent<SegmentLD>();
            (design.minLevel, design.maxLevel) = (shifted, shifted + 1);
            SegmentsCreator.instance.PlayerSkill = skill;
            LevelManager.CurrentLevel = level;
            var segment = Object.Instantiate(Scenes.SegmentPrefab).GetComponent<Segment>();
            segment.CreateSegment(true);
            // The new segment takes the name of the only design whose level range covers the
            // shifted level.
            Assert.Equal(design.name, segment.name);
            Object.Destroy(design.gameObject);
            Host.Step();
        }
    }

    [Fact]
    public void CoinsOfATypeWithNoBodyFlyNoneAndTheirSenderStillFinishes()
    {
        LaunchAt(1);
        // Replaces the controller's private bodies with an empty set, so no coin type has a body
        // to fly.
        Host.Set(Object.FindObjectOfType<AtoBFxController>(), "_bodies", new ItemsBodies());
        var coin = Spawn(Scenes.StarPrefab, 30);
        bool finished = false;
        coin.GetComponent<AtoBSender>().FinishedAllItems += () => finished = true;
        Host.Step();
        Host.Collide(coin, Ball, coin.transform.position, Vector3.up);
        // The sender must still raise FinishedAllItems within 60 steps, though nothing flew and no
        // coin was credited.
        StepUntil(() => finished, 60);
        Assert.Empty(All<AtoBItem>());
        Assert.Equal(0, Progress.Currency);
    }

    [Fact]
    public void BonusStagesAreTheLevelsEndingInThreeSixOrNine()
    {
        var creator = new GameObject("Pole").AddComponent<SegmentsCreator>();
        // Levels 0 to 20 whose last digit is 3, 6 or 9 are bonus stages; 10 and 20 are not.
        Assert.Equal(new[] { 3, 6, 9, 13, 16, 19 }, Enumerable.Range(0, 21).Where(creator.IsPachinkoLevel));
    }

    [Fact]
    public void EleventhLevelOpensTheNextWorldAndHeightsCountFromTheStartLevelPlusSafeStarts()
    {
        LaunchAt(10);
        // Levels 1 to 10 belong to the first world and its first ball.
        Assert.Equal("Ball 1(Clone)", Character);
        Assert.Equal(100, Reacher.transform.position.y);
        Ball.transform.position = Vector3.up * 150;
        Host.Trigger(Reacher.gameObject, Ball);
        Host.Step();
        // Reaching level 11 saves world 1, pauses time behind the New World panel, swaps in ball 2
        // and the new world's colour.
        Assert.Equal(1, Saved.World);
        Assert.True(Ui("New World").gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Ball 2(Clone)", Character);
        Assert.Equal(new Color(0.3f, 0.1f, 0.5f), Ui("Background").GetComponent<Image>().color);

        Ui("New World/Continue").GetComponent<Button>().Press();
        StepUntil(() => Reacher.transform.position.y > 100);
        // After Continue the next trigger sits at 210, 10 above the 200 of a plain level-up,
        // together with the safe-start bumper ring at 100.
        Assert.Equal(210, Reacher.transform.position.y);
        Assert.Contains(Pole.Cast<Transform>(), t => t.name.StartsWith("Bumpers Ring") && t.position.y == 100);
    }
}
