/*
 * Drives the game through text host commands and checks what it prints and the state it leaves. Do
 * runs a batch of commands, keeps the whole console output in log and returns the latest summary a
 * command gave back. Menu, Play and Fail build on Do in that order of depth: open a start page,
 * enter a level from it, then force a crash. Each test first resets the static fields and saved
 * prefs it relies on, because earlier tests leave them changed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the game's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Replaced by every Do call, so it holds only the output of the most recent batch.
    /// </summary>
    static string log;
    /// <summary>
    /// Read afresh on each use, so after a new Play it refers to the newly spawned player truck.
    /// </summary>
    static TruckController Truck => TruckController.player;

    // Runs host commands; returns the last line that "wait" printed, and keeps all that was printed in log.
    static string Do(params string[] commands)
    {
        // A fresh writer per call keeps output from earlier batches out of log.
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        string seen = null;
        foreach (string c in commands)
            seen = Program.Command(c) ?? seen;
        log = output.ToString();
        return seen;
    }

    static string Menu(int page)
    {
        // Set before Program.Start so the game opens on that page; Play uses 4 and then clicks
        // PlayLevel, so that index holds the level buttons.
        UIHandlerBase.StartPageIndex = page;
        Program.Start();
        // Zeroing both axes and lifting the touch stops input held by a previous test from driving
        // the new one.
        return Do("axis Vertical 0", "axis Horizontal 0", "touch up", "wait 0.1");
    }

    static string Play(int level = 1, int unlocked = 1)
    {
        // unlocked is saved as the completed count, so Play(1, 2) leaves level 2 open.
        PlayerPrefs.SetInt(GameEnums.levelsCompleted, unlocked);
        GameManager.startFromSavePoint = false;
        GameManager._mode = GameMode.normal;
        SoundManager.ismutesound = false;
        Menu(4);
        return Do("click LevelSelectionHandler.PlayLevel " + level, "wait 0.1");
    }

    // What five seconds in the air end in; the continue page shows a second later.
    static string Fail()
    {
        // Calling FailChecker directly skips the airborne wait; the returned line shows the
        // continue page, or the failed page when continues are spent or in challenge mode.
        Truck.GetComponentInChildren<FailChecker>().Fail();
        return Do("wait 1.1");
    }

    /// <summary>
    /// The tests treat x = -40 as a spot in the air, 100 as the fuel can, 150 as the save point and
    /// about 300 as the finish.
    /// </summary>
    static void Put(float x) => Truck.transform.position = new Vector3(x, 1);

    [Fact]
    public void StartOpensLevelSelectionAfterOneSecondAndMenuGoesBack()
    {
        Menu(0);
        // For the first 0.9 s no page is shown; the level selection appears by 1.1 s.
        Assert.Contains("pages:  |", Do("click Menu.StartGame", "wait 0.9"));
        Assert.Contains("pages: LevelSelection", Do("wait 0.2"));
        Assert.Contains("pages: MainMenu", Do("click UiHandler.ShowMenu", "wait 0.6"));
        Transform title = GameObject.Find("Title").transform;
        Assert.Equal(0, title.localPosition.y);
        Assert.Equal(1, title.GetComponent<UnityEngine.UI.Image>().color.a);
    }

    [Fact]
    public void LevelOnePlaysAloneAndALockedLevelIsRefused()
    {
        Assert.StartsWith("All Levels | pages: InGame | level: Level1 | Score", Play(1));
        Menu(4);
        // With only one level completed, level 2 is refused and the level selection stays open.
        Assert.StartsWith("Menu | pages: LevelSelection", Do("click LevelSelectionHandler.PlayLevel 2", "wait 0.1"));
        Assert.Contains("Level 2 is locked", log);
    }

    [Fact]
    public void ArrowsAndTouchGasPushOnTheGroundAndLeanTurnsInTheAir()
    {
        Play();
        Do("axis Vertical 1", "wait 0.5");
        float speed = Truck.rb.velocity.x;
        Assert.True(speed > 1);
        Assert.True(Truck.fireEff1.gameObject.activeSelf);
        // The engine pitch follows speed: at a speed of 4.95 it would be 4.95 / 0.99 × 0.2 = 1.0.
        Assert.Equal(speed / 0.99f * 0.2f, Truck.accelAudio.pitch, 2);
        Assert.True(UIHandlerBase.Instance.fuelLevelImg.fillAmount < 0.99f);
        // Touch down plus SetAcc is the touch route to gas, and it must add speed on top of the
        // keyboard run.
        Do("axis Vertical 0", "touch down", "click MobileControls.SetAcc 1", "wait 0.5");
        Assert.True(Truck.rb.velocity.x > speed);
        speed = Truck.rb.velocity.x;
        Put(-40);
        Do("click MobileControls.SetLean 1", "wait 0.5");
        Assert.True(Truck.rb.velocity.x < speed);
        // Leaning in the air both slows the truck and tilts it into the 180–359 degree range.
        Assert.InRange(Truck.transform.eulerAngles.z, 180, 359);
    }

    [Fact]
    public void FuelBurnsByThrottleOnTheGroundOnly()
    {
        Play();
        float fuel = Truck.fuel;
        Do("wait 1");
        // Idle burn: 50 × 0.005 = 0.25 per second with no throttle, and the exhaust fire stays
        // off.
        Assert.Equal(fuel - 50 * 0.005f, Truck.fuel, 3);
        Assert.False(Truck.fireEff1.gameObject.activeSelf);
        Do("axis Vertical -0.5", "wait 1");
        // At throttle -0.5 the next second burns 50 × 0.035 = 1.75, so the total from the start is
        // 0.25 + 1.75 = 2.0.
        Assert.Equal(fuel - 0.25f - 50 * 0.035f, Truck.fuel, 3);
        Put(-40);
        fuel = Truck.fuel;
        Do("wait 1");
        Assert.Equal(fuel, Truck.fuel);
    }

    [Fact]
    public void SpaceAndAFlipTheTruckAndSetItBackOnItsWheels()
    {
        Play();
        Do("key Space", "wait 0.2");
        Assert.True(Truck.transform.FindChild("dummy").gameObject.activeSelf);
        Assert.NotEqual(0, Truck.transform.eulerAngles.y);
        // A pressed after the flip restores zero rotation, hides the dummy and re-enables the rear
        // part and its joint.
        Do("wait 0.4", "key A", "wait 0.6");
        Assert.Equal(Vector3.zero, Truck.transform.eulerAngles);
        Assert.False(Truck.transform.FindChild("dummy").gameObject.activeSelf);
        Assert.True(Truck.transform.FindChild("rear").gameObject.activeSelf && Truck.joint1.enabled);
        Assert.Equal(2, GameManager.stuntFlips);
    }

    [Fact]
    public void OpponentDrivesItselfAlongTheGround()
    {
        Play();
        Do("wait 2");
        // Single requires exactly one auto-driven truck in the scene.
        TruckController opponent = UnityEngine.Object.FindObjectsOfType<TruckController>().Single(t => t.controlss == CONTROLS.auto);
        Assert.True(opponent.transform.position.x > 20);
        Assert.Equal(1, opponent.transform.position.y);
        Assert.Equal(opponent.MaxSpeed, opponent.rb.velocity.x, 3);
    }

    [Fact]
    public void PauseHidesTheControlsAndResumeGoesOn()
    {
        Play();
        // While paused, the mobile gas button is hidden, so clicking it is refused and logged.
        Assert.Contains("pages: Pause", Do("click UiHandler.PauseGame", "wait 0.1", "click MobileControls.SetAcc 1"));
        Assert.True(GameManager.isPause);
        Assert.Contains("no button shown for MobileControls.SetAcc", log);
        Assert.Contains("pages: InGame", Do("click UiHandler.ResumeGame", "click MobileControls.SetAcc 1", "touch down", "wait 0.5"));
        Assert.False(GameManager.isPause);
        Assert.True(Truck.rb.velocity.x > 1);
    }

    [Fact]
    public void SoundButtonsSwapAndStopAndStartTruckAndMusic()
    {
        Play();
        // After the first SoundOff its button is replaced, so the second click is refused and no
        // sounds play.
        Assert.EndsWith("sounds: ", Do("click UiHandler.SoundOff", "wait 0.1", "click UiHandler.SoundOff"));
        Assert.Contains("no button shown for UiHandler.SoundOff", log);
        Fail();
        // Mute survives an exit and retry; SoundOn then brings back music and engine.
        Assert.EndsWith("sounds: ", Do("click UiHandler.ExitGame", "wait 0.1", "click UiHandler.OnlyRetry", "wait 0.1"));
        Assert.Contains("sounds: music 0 engine accelerating", Do("click UiHandler.SoundOn", "wait 0.1"));
        Assert.False(SoundManager.ismutesound);
    }

    [Fact]
    public void DrivingOffTheDropCrashesAndTheContinueAndFailFlowFollows()
    {
        Play();
        Do("axis Vertical -1", "wait 4", "axis Vertical 0");
        // Polls in 0.1 s steps, at most 10 s, until the crash is logged.
        for (int i = 0; i < 100 && !log.Contains("Fail"); i++)
            Do("wait 0.1");
        Assert.Contains("explosion(Clone)", Do("wait 0.3"));
        float camera = CamFollow2D.instance.transform.position.x;
        Assert.Contains("pages:  |", Do("wait 0.5"));
        string seen = Do("wait 0.2");
        Assert.Contains("pages: Continue | level: Level1 | Message: You crashed", seen);
        // The camera stays put while the continue page shows.
        Assert.Equal(camera, CamFollow2D.instance.transform.position.x);
        // Without a save point, continuing respawns the player at the start (0, 1).
        Assert.Contains("Player (0.0, 1.0)", Do("click UiHandler.VideoContinue", "wait 0.1"));
        Fail();
        // Letting the continue countdown run out leads to the failed page.
        Assert.Contains("pages: LevelFailed", Do("wait 6"));
        Assert.StartsWith("Menu | pages: Upgrade", Do("click UiHandler.Retry", "wait 0.1"));
        Play();
        Fail();
        int fails = UIHandlerBase.totalFails;
        Assert.Contains("pages: LevelFailed", Do("click UiHandler.ExitGame", "wait 6"));
        // Exiting from the continue page counts one more fail.
        Assert.Equal(fails + 1, UIHandlerBase.totalFails);
        Assert.Contains("pages: InGame", Do("click UiHandler.OnlyRetry", "wait 0.1"));
        Fail();
        Assert.StartsWith("Menu | pages: MainMenu", Do("click UiHandler.ExitGame", "wait 0.1", "click UiHandler.GoMenu", "wait 0.1"));
    }

    [Fact]
    public void FailGoesStraightToTheFailedPageAfterThreeContinuesOrInChallengeMode()
    {
        Play();
        // With three continues already used, a fail skips the continue page.
        UIHandlerBase.totalContinues = 3;
        int fails = UIHandlerBase.totalFails;
        Assert.Contains("pages: LevelFailed | level: Level1 | Title: Level 1 | NextButton: Next", Fail());
        Do("wait 6");
        Assert.Equal(fails + 1, UIHandlerBase.totalFails);
        Play();
        GameManager._mode = GameMode.challenge;
        // In challenge mode the failed page offers Retry instead of Next.
        Assert.Contains("pages: LevelFailed | level: Level1 | Title: Level 1 | NextButton: Retry", Fail());
    }

    [Fact]
    public void RunningOutOfFuelFailsTheRace()
    {
        Play();
        Truck.fuel = 0.5f;
        // Half a unit of fuel at full throttle runs out within 0.3 s, before the one-second delay
        // to the continue page ends.
        Assert.Contains("pages: Continue | level: Level1 | Message: Out of fuel", Do("axis Vertical 1", "wait 1.3"));
    }

    [Fact]
    public void ContinuePageCountsDownWithItsFill()
    {
        Play();
        Assert.Contains("Countdown: 3", Fail());
        Assert.Contains("Countdown: 2", Do("wait 1"));
        // 2.1 s after the fail call the fill is (4 - 2.1) / 5 = 0.38.
        Assert.Equal((4 - 2.1f) / 5, GameObject.Find("Timer").GetComponent<UnityEngine.UI.Image>().fillAmount, 2);
    }

    [Fact]
    public void FinishStopsTheTruckAndScoresFlipsAndCoinsThenNextUnlocksTheLevel()
    {
        // A zero best score makes this run's score the new best.
        PlayerPrefs.SetInt(GameEnums.bestScore, 0);
        int coins = PlayerPrefs.GetInt(GameEnums.totalCoins);
        Play();
        Do("key Space", "wait 0.6");
        Put(298);
        Truck.rb.velocity = new Vector2(10, 0);
        Do("wait 0.3");
        int score = GameManager.Score;
        // With one flip, crossing the finish from 298 scores 2 × 299 = 598.
        Assert.Equal(2 * 299, score);
        Assert.Contains("pages: LevelComplete", Do("wait 2.5"));
        Assert.Contains($"Score: {score} | Flips: X1 | Coins: 500 | Title: Level 1", log);
        Assert.Contains("effects: FinishEffects", log);
        Assert.Equal(0, Truck.rb.velocity.magnitude);
        Assert.Equal(coins + 500, PlayerPrefs.GetInt(GameEnums.totalCoins));
        Assert.Equal(score, PlayerPrefs.GetInt(GameEnums.bestScore));
        Assert.StartsWith("Menu | pages: LevelSelection", Do("click UiHandler.NextLevel", "wait 0.1"));
        // Level 2 opening after NextLevel shows that finishing level 1 unlocked it.
        Assert.Contains("level: Level2", Do("click LevelSelectionHandler.PlayLevel 2", "wait 0.1"));
    }

    [Fact]
    public void ReplayingALowerLevelUnlocksNothingAndALowerScoreKeepsTheBest()
    {
        PlayerPrefs.SetInt(GameEnums.bestScore, 100000);
        Play(1, 2);
        Put(300);
        Do("wait 0.2", "click UiHandler.NextLevel", "wait 0.1");
        // Finishing level 1 with two levels completed leaves the count at 2, and 100000 stays the
        // best score.
        Assert.Equal(2, PlayerPrefs.GetInt(GameEnums.levelsCompleted));
        Assert.Equal(100000, PlayerPrefs.GetInt(GameEnums.bestScore));
    }

    [Fact]
    public void ScoreCountsTheDistanceDriven()
    {
        Play();
        string seen = Do("axis Vertical 1", "wait 3");
        // The displayed score is the truck's x position cut to an integer.
        Assert.Contains($"Score: {(int)Truck.transform.position.x} |", seen);
    }

    [Fact]
    public void FuelCanAddsFortyUpToAHundredOnce()
    {
        Play();
        Truck.fuel = 50;
        Put(100);
        Do("wait 0.1");
        // The can adds 40, so 50 becomes 90, less a little idle burn.
        Assert.InRange(Truck.fuel, 89.9f, 90);
        Put(98);
        Do("wait 0.1");
        Put(100);
        Do("wait 0.1");
        // Returning to the can gives nothing more; only burn lowers the fuel.
        Assert.InRange(Truck.fuel, 89.8f, 89.96f);
        Play();
        Truck.fuel = 80;
        Put(100);
        Do("wait 0.1");
        // On a new run the can works again, but 80 + 40 is capped at 100.
        Assert.InRange(Truck.fuel, 99.9f, 100);
    }

    [Fact]
    public void SavePointShowsItsNoticeAndContinueRestartsThereButRetryAtTheStart()
    {
        Play();
        Put(150);
        Assert.Contains("Notice: Save point", Do("wait 0.4"));
        // The notice clears within two seconds.
        Assert.DoesNotContain("Notice", Do("wait 2"));
        Fail();
        Assert.Contains("Player (150.0, 1.0)", Do("click UiHandler.VideoContinue", "wait 0.1"));
        Fail();
        // Continue restarts at the save point, but a retry goes back to (0, 1).
        Assert.Contains("Player (0.0, 1.0)", Do("click UiHandler.ExitGame", "wait 0.1", "click UiHandler.OnlyRetry", "wait 0.1"));
    }
}
