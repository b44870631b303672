/*
 * Checks the end of a round and the screens around it through the same frame-stepping host:
 * continue offers, game over, boxes, ball selection, power-ups, the prize popup and pause.
 * StartRound launches and drags the pole past the start threshold, FallToTheOffer spawns nothing
 * and steps until the ball's fall opens the continue screen, and OpenCollection presses the
 * lobby's collection button. Tests press buttons by their hierarchy path, step real or scaled
 * time, and assert on UI text, Time.timeScale, saved progress, loaded scenes and recorded
 * analytics events. Private fields of screens are replaced with Host.Set to fix reward tables and
 * chances.
 */
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Engine;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using JellyTools.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The round's end and what comes around it: continue, game over, boxes, balls, power-ups, prize popup, pause.</summary>
public class RoundTests : GameTest
{
    /// <summary>
    /// Finds the button by its path under root and presses it.
    /// </summary>
    static void Press(Transform root, string path) => root.Find(path).GetComponent<Button>().Press();

    /// <summary>Launches and drags the pole past 12 degrees: the ball starts.</summary>
    static void StartRound(bool launch = true)
    {
        // With launch false a test can change progress or power-ups after booting and before the
        // round starts.
        if (launch) Launch();
        Scenes.Drag(60, 6);
    }

    /// <summary>No bumper is hit, so the ball falls below the camera; steps until the continue offer runs.</summary>
    static Transform FallToTheOffer()
    {
        var offer = Ui("Continue Screen");
        // Waits up to 900 steps for the fall to end the run; one more step lets the offer's first
        // frame run.
        StepUntil(() => offer.gameObject.activeSelf, 900);
        Host.Step();
        return offer;
    }

    /// <summary>After Launch: the lobby's collection button.</summary>
    static Transform OpenCollection()
    {
        Press(Scenes.MenuUi.transform, "Lobby/Lobby Buttons/Collection Button");
        // Three frames let the collection scene load before its UI is used.
        Host.Step(3);
        return Scenes.CollectionUi.transform;
    }

    [Fact]
    public void FallingBelowTheCameraOffersAContinueWhoseVideoRevivesAfterA321Countdown()
    {
        StartRound();
        var offer = FallToTheOffer();
        var bar = offer.Find("Fill Front").GetComponent<Image>();
        Host.StepSeconds(1);
        // One second into the offer the bar is between 0.7 and 0.8, in line with a bar draining
        // over about four seconds.
        Assert.InRange(bar.fillAmount, 0.7f, 0.8f);

        Press(offer, "Video Button");
        var count = Ui("Resume Countdown/Count");
        Assert.False(offer.gameObject.activeSelf);
        Assert.False(Player.instance.isDead);
        // The video revives at once but holds time at 0 behind a countdown from 3.
        Assert.Equal("3", count.GetComponent<TextAdapter>().text);
        Assert.Equal(0, Time.timeScale);
        Host.StepSeconds(1.05f);
        Assert.Equal("2", count.GetComponent<TextAdapter>().text);
        Host.StepSeconds(1);
        Assert.Equal("1", count.GetComponent<TextAdapter>().text);
        Host.StepSeconds(1.5f);
        Assert.False(count.gameObject.activeSelf);
        // After the countdown time comes back gradually, not straight to 1.
        Assert.InRange(Time.timeScale, 0.1f, 1f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SkippingTheOfferShowsGameOverScoresSendsRoundEndLowersSkillAndPlayAgainReloads()
    {
        Progress.HighScore = 500;
        StartRound();
        // One bump gives a score of 10 to show on game over.
        GameManager.instance.OnBump(0);
        Press(FallToTheOffer(), "Skip Button");
        var over = Ui("Game Over");
        Assert.True(over.gameObject.activeSelf);
        Assert.Equal(10.ToString("N0"), Text(over, "Score"));
        // The preset high score of 500 is not beaten, so it is shown unchanged.
        Assert.Equal(500.ToString("N0"), Text(over, "High Score"));
        Assert.False(over.Find("Box/Box info").gameObject.activeSelf);
        Assert.Equal("继续", Text(over, "Play Again/Retry text"));
        // The Round_End event carries the final score in its properties.
        Assert.Equal(10, (int)Named("Round_End").Single()["properties"]["Score"]);
        // A game over lowers the saved skill to 75.
        Assert.Equal(75, Saved.PlayerSkill);

        var round = GameManager.instance;
        Press(over, "Play Again");
        Host.Step(2);
        // Unity's == reports a destroyed object as null, so this checks that Play Again replaced
        // the old GameManager.
        Assert.True(round == null);
        Assert.NotNull(GameManager.instance);
        Assert.False(Ui("Game Over").gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ReadyTimedBonusOpensAFreeBoxAndClosingRestoresTimeAndUnloads()
    {
        Launch();
        var ui = OpenCollection();
        // Opening the collection pauses the game.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("开", Text(ui, "Price"));
        Assert.Equal("继续", Text(ui, "Reward/Collect/Collect Text"));

        Press(ui, "Box Button");
        Assert.False(ui.Find("Reward/Amount").gameObject.activeSelf);
        // The reward text is the type, a separator and the amount, so "Coins\n\rX45" splits into
        // "Coins" and "45".
        var reward = Text(ui, "Reward/Reward Amount").Split("\n\rX");
        int amount = int.Parse(reward[1]);
        // The free box claims the timed bonus, which pays its own coins too.
        Assert.Equal(reward[0] == "Coins" ? 1000 + amount : 1000, Saved.Currency);
        if (reward[0] != "Coins") Assert.Equal(amount, Saved.PowerUps[reward[0]]);
        // With the free box spent the box costs 1000, and the bonus timer restarts at one hour,
        // one second lower if a second has passed.
        Assert.Equal(1000.ToString("N0"), Text(ui, "Price"));
        Assert.Contains(Text(ui, "Bonus Time"), new[] { "01:00:00", "00:59:59" });
        Assert.Equal(3, ui.GetComponent<AudioSource>().OneShotCount); // the clips' open panel and gift, and the box shake

        // A second box in the same visit, paid, shows its own reward once the first is collected.
        Press(ui, "Reward/Collect");
        Assert.False(ui.Find("Reward").gameObject.activeSelf);
        var coins = Saved.Currency;
        Press(ui, "Box Button");
        Assert.True(ui.Find("Reward").gameObject.activeSelf);
        reward = Text(ui, "Reward/Reward Amount").Split("\n\rX");
        // The paid box deducts 1000 and adds its coins, if it rolled coins.
        Assert.Equal(coins - 1000 + (reward[0] == "Coins" ? int.Parse(reward[1]) : 0), Saved.Currency);
        Press(ui, "Reward/Collect");

        Press(ui, "Close");
        Host.StepSeconds(0.8f);
        // Closing the collection restores time to 1 and unloads its scene within 0.8 s.
        Assert.Equal(1, Time.timeScale);
        Assert.False(SceneManager.GetSceneByBuildIndex(SceneConsts.Collection).isLoaded);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ClickingABallSelectsSavesFramesItAndLoadsItsModelInTheGame()
    {
        Launch();
        var items = OpenCollection().Find("Items");
        // One tile per ball, labelled 1 to 8.
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8" }, items.Cast<Transform>().Select(i => Text(i, "Count")));

        items.GetChild(2).GetComponent<Button>().Press();
        Host.Step();
        Assert.Equal("Ball 3", Saved.SelectedBall);
        // Only the selected tile shows its frame.
        Assert.Equal(new[] { false, false, true, false, false, false, false, false }, items.Cast<Transform>().Select(i => i.Find("Frame").gameObject.activeSelf));
        Assert.Equal("Ball 3(Clone)", Player.instance.transform.Find("Character").GetChild(0).name);
        // The game UI thumbnail is the selected ball's own sprite.
        Assert.Same(Scenes.Balls.Balls.ElementAt(2).CharacterThumbnail, Ui("Character Thumbnail").GetComponent<Image>().sprite);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OwnedHyperJumpAndRedsBreakerApplyAtRoundStartAndAreSpentWithRings()
    {
        // Second Chance is zeroed so its slot stays hidden and no revive interferes.
        Progress.PowerUps["SecondChance"] = 0;
        Progress.PowerUps["HyperJump"] = 1;
        Progress.PowerUps["RedsBreaker"] = 1;
        Launch();
        var powers = Ui("Power Ups");
        Assert.Equal("1", Text(powers, "Hyper Jump/Amount"));
        Assert.False(powers.Find("Second Chance").gameObject.activeSelf);
        float start = Player.instance.transform.position.y;

        StartRound(false);
        Host.StepSeconds(0.8f);
        // Starting the round spends both owned power-ups.
        Assert.Equal("0", Text(powers, "Hyper Jump/Amount"));
        Assert.Equal("0", Text(powers, "Reds Breaker/Amount"));
        Assert.Equal(0, Progress.PowerUps["RedsBreaker"]);
        // Three ring copies are added under the Hyper Jump slot as it is spent.
        Assert.Equal(3, powers.Find("Hyper Jump").Cast<Transform>().Count(t => t.name == "Ring(Clone)"));
        // The hyper jump lifts the ball more than 15 units within 0.8 s, and the red breaker shows
        // the helmet.
        Assert.True(Player.instance.transform.position.y > start + 15);
        Assert.True(Player.instance.GetComponentInChildren<HelmetWear>().transform.Find("Helmet").gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WatchedDoublePrizeVideoPaysThePrizeAgainAndResumesTime()
    {
        Launch();
        DoubleBonusPopup.instance.Show(50);
        var panel = Ui("Double Bonus/Panel");
        Assert.Equal("+50", Text(panel, "Prize"));
        // The popup pauses time while it is open.
        Assert.Equal(0, Time.timeScale);
        int before = Progress.Currency;

        Press(panel, "Video Button");
        // The video pays the 50 again, closes the panel and resumes time.
        Assert.Equal(before + 50, Saved.Currency);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResumingFromPauseCounts321ThenEasesTimeBackWithSqueezeResetAndTheUiScaleKept()
    {
        // Before the round the enlarged UI and its tutorial stay.
        Launch();
        var ui = Scenes.GameUi.transform;
        Host.Pause(true);
        Host.Pause(false);
        // Pausing and resuming before the round shows no countdown to wait out and keeps the
        // enlarged UI and tutorial.
        Host.StepSeconds(4.5f);
        Assert.Equal(2.2f, ui.localScale.x, 3);
        Assert.True(Ui("Tutorial").gameObject.activeSelf);

        StartRound(false);
        Host.StepSeconds(0.7f);
        var body = Player.instance.transform.Find("Character");
        // In flight the ball's body is squeezed away from scale one.
        Assert.NotEqual(Vector3.one, body.localScale);
        Host.Pause(true);
        // Pausing resets the squeeze at once.
        Assert.Equal(Vector3.one, body.localScale);

        Host.Pause(false);
        var count = Ui("Resume Countdown/Count");
        Assert.Equal("3", count.GetComponent<TextAdapter>().text);
        Assert.Equal(0, Time.timeScale);
        // The countdown reaches 1 after about two seconds, then hides after the third.
        Host.StepSeconds(2.05f);
        Assert.Equal("1", count.GetComponent<TextAdapter>().text);
        Host.StepSeconds(1);
        Assert.False(count.gameObject.activeSelf);
        Host.StepSeconds(0.5f);
        // Half a second after the countdown ends time is part of the way back to 1, and the UI
        // keeps its normal scale.
        Assert.InRange(Time.timeScale, 0.3f, 0.7f);
        Assert.Equal(1f, ui.localScale.x, 3);
        Assert.Empty(Host.Exceptions);
    }

    // ---- rules the jobs rest on

    [Fact]
    public void BoxRewardIsRolledByWeightAmongTheLevelsEntriesAndCoinsRoundDownToFive()
    {
        Launch();
        var ui = OpenCollection();
        var screen = ui.GetComponent<CollectionScreen>();
        // With the epic chance at 0 only the given entries can be rolled.
        Host.Set(screen, "_epicRewardChance", 0f);
        Host.Set(screen, "_rewards", new[] { Scenes.Reward(CollectionScreen.RewardType.Coins, 47, 48, 0, 1, new Sprite()), Scenes.Reward(CollectionScreen.RewardType.RedsBreaker, 3, 4, 2, 1000, new Sprite()) });
        Press(ui, "Box Button");
        // The coin entry rolls 47 or 48 and the amount is rounded down to a multiple of five,
        // giving 45; the free bonus's 1000 makes 1045.
        Assert.Equal("Coins\n\rX45", Text(ui, "Reward/Reward Amount"));
        Assert.Equal(1045, Saved.Currency);

        Press(ui, "Reward/Collect");
        Progress.Level = 2;
        // At level 2 the RedsBreaker entry is also eligible, and seeding the random makes the
        // weighted roll pick it.
        UnityEngine.Random.InitState(1);
        Press(ui, "Box Button");
        Assert.Equal("RedsBreaker\n\rX3", Text(ui, "Reward/Reward Amount"));
        // The paid box costs 1000 of 1045, leaving 45.
        Assert.Equal(45, Saved.Currency);
        Assert.Equal(3, Saved.PowerUps["RedsBreaker"]);
    }

    [Fact]
    public void WithoutCoinsTheBoxShowsTheMissingCoinsPopupWhoseVideoPays100AndClosesIt()
    {
        Launch();
        // Claims the timed bonus first so the box is not free.
        BonusManager.TryClaimBonus();
        Progress.Currency = 300;
        var ui = OpenCollection();
        var popup = ui.Find("Missing Coins").gameObject;
        Press(ui, "Box Button");
        // 300 coins are short of the box price, so the missing-coins popup opens and nothing is
        // charged.
        Assert.True(popup.activeSelf);
        Assert.False(popup.transform.Find("Title").gameObject.activeSelf || popup.transform.Find("No videos").gameObject.activeSelf);
        Assert.Equal(300, Progress.Currency);

        Press(ui, "Video Button");
        // The popup's video pays 100 and closes it, leaving the collection loaded.
        Assert.Equal(400, Saved.Currency);
        Assert.Equal(400.ToString("N0"), Text(ui, "Coins"));
        Assert.False(popup.activeSelf);
        Host.StepSeconds(1);
        Assert.True(SceneManager.GetSceneByBuildIndex(SceneConsts.Collection).isLoaded);
    }

    [Fact]
    public void BallsMissingFromTheSavedCollectionStillGetTheirTiles()
    {
        // A saved collection holding only ball 1 must still produce all eight tiles.
        Progress.CollectiblesProgression.Add(new CollectiblesProgression { CharacterID = "Ball 1" });
        Launch();
        var items = OpenCollection().Find("Items");
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8" }, items.Cast<Transform>().Select(i => Text(i, "Count")));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BonusCountdownKeepsOneTimerThroughRefreshesAndEndsReady()
    {
        Launch();
        // Stamps the last bonus 3598 seconds ago, so the one-hour timer has two seconds left.
        PlayerPrefs.SetString("LastBonusTime", JsonUtil.Serialize(System.DateTime.Now.AddSeconds(2 - 3600)));
        var ui = OpenCollection();
        // Selecting a ball refreshes the screen while the timer runs, and the countdown must carry
        // on to its ready label.
        ui.Find("Items").GetChild(1).GetComponent<Button>().Press();
        Host.StepSeconds(3);
        Assert.Equal("开!", Text(ui, "Bonus Time"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheContinueIsOfferedOncePerRound()
    {
        StartRound();
        var offer = FallToTheOffer();
        Press(offer, "Video Button");
        var over = Ui("Game Over");
        bool offeredAgain = false;
        // The |= latches any frame where the offer showed, up to 1200 steps or until game over.
        StepUntil(() => (offeredAgain |= offer.gameObject.activeSelf) || over.gameObject.activeSelf, 1200);
        Assert.False(offeredAgain);
        // The Round_End event records that the continue was used.
        Assert.True((bool)Named("Round_End").Single()["properties"]["DidContinue"]);
    }

    [Fact]
    public void UnansweredOfferRunsOutIntoGameOverAndSkillStopsAtZero()
    {
        Progress.PlayerSkill = 10;
        StartRound();
        var offer = FallToTheOffer();
        // Left unanswered, the offer closes into game over within four seconds.
        Host.StepSeconds(4);
        Assert.False(offer.gameObject.activeSelf);
        Assert.True(Ui("Game Over").gameObject.activeSelf);
        // A drop from 10 would go below zero, so skill stops at 0.
        Assert.Equal(0, Saved.PlayerSkill);
    }

    [Fact]
    public void SecondChanceRevivesOncePerRoundThenTheContinueIsOffered()
    {
        Progress.PowerUps["SecondChance"] = 2;
        Progress.PowerUps["HyperJump"] = Progress.PowerUps["RedsBreaker"] = 0;
        StartRound();
        var wings = Player.instance.transform.Find("Wings").gameObject;
        // With Second Chance owned the first fall shows wings and revives without the continue
        // offer, spending one.
        StepUntil(() => wings.activeSelf, 900);
        Assert.False(Ui("Continue Screen").gameObject.activeSelf);
        Assert.Equal("1", Text(Ui("Power Ups"), "Second Chance/Amount"));

        FallToTheOffer();
        // On the second fall the offer appears and the remaining charge is kept: one revive per
        // round.
        Assert.Equal(1, Progress.PowerUps["SecondChance"]);
    }

    [Fact]
    public void GameOverBoxOpensTheCollectionAndLobbyLoadsSubSceneZero()
    {
        StartRound();
        Press(FallToTheOffer(), "Skip Button");
        var over = Ui("Game Over");
        // The game-over box button loads the collection scene.
        Press(over, "Box");
        Host.Step();
        Assert.True(SceneManager.GetSceneByBuildIndex(SceneConsts.Collection).isLoaded);

        Press(over, "Lobby");
        Host.Step();
        Assert.True(SceneManager.GetSceneByBuildIndex(SceneConsts.Lobby).isLoaded);
        // Lobby loads the lobby scene, unloads the game and shows the lobby buttons.
        Assert.False(SceneManager.GetSceneByBuildIndex(SceneConsts.Game).isLoaded);
        Assert.True(Scenes.MenuUi.transform.Find("Lobby/Lobby Buttons").gameObject.activeSelf);
    }

    [Fact]
    public void ClosedOrFailedDoublePrizeVideoPaysNothingButResumesTime()
    {
        Launch();
        var panel = Ui("Double Bonus/Panel");
        int coins = Progress.Currency;
        DoubleBonusPopup.instance.Show(50);
        Press(panel, "Close");
        // Closing pays nothing but still resumes time.
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);

        // The ad manager reports the video as not delivered, so the video path must pay nothing.
        IronSourceManager.instance.Deliver = false;
        DoubleBonusPopup.instance.Show(50);
        Press(panel, "Video Button");
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(coins, Progress.Currency);
    }

    [Fact]
    public void ResumeCountsDownOnlyAfterARealPauseAndNotOverGameOver()
    {
        StartRound();
        var count = Ui("Resume Countdown/Count").gameObject;
        // Resuming without a prior pause starts no countdown.
        Host.Pause(false);
        Assert.False(count.activeSelf);

        Press(FallToTheOffer(), "Skip Button");
        Host.Pause(true);
        Host.Pause(false);
        // After game over a pause and resume start no countdown and leave time at 1.
        Assert.False(count.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }
}
