using System.Collections.Generic;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

/// <summary>
/// A whole run from home, played as a user plays it: swipes, touches, taps and waits through the
/// game's own scripts, on the level data of src/Resources. Where things are on the track (the
/// distance is the run's distance, as the stats show it):
///   tutorial (first run): gems 20-236, a Duck bar in the middle lane at 300, a Crash block at
///     380, a zombie at 450; then a safe chunk of gems; the tutorial is marked seen at 480.
///   later runs (bag 1 in order): donkey item 30, grenade refill 70, gem magnet 110, crown 200
///     (middle lane), gems in both side lanes 130-230; zombies in the middle at 320 and 400, a
///     barrel on the right at 360; a Bump at 530, Crash blocks on both sides at 600, a Duck bar
///     at 650.
///   runs from a start bag begin with the safe chunk (gems 20-236 in the middle); from bag 2
///     (start bag 1): bull coin left at 280, barrel left 340, Crash block left 400, bird middle 360,
///     a clown on its ball in the middle, met at about 540.
/// </summary>
public class RunTests
{
    /// <summary>
    /// Names of the chunks asked for, in order. Each Home clears the list.
    /// </summary>
    static readonly List<string> sChunks = new List<string>();

    static ErController Player
    {
        // Looked up on every use because a restart makes a new controller.
        get { return Object.FindObjectOfType(typeof(ErController)) as ErController; }
    }

    static GameStats Stats
    {
        get { return User.sInstance.GetGameStats(); }
    }

    static string NewPrefs(bool sawTutorial)
    {
        string prefs = Game.NewPrefsFile();
        // The file is written before the game starts, so the game reads the tutorial flag at
        // launch.
        PlayerPrefs.path = prefs;
        if (sawTutorial)
        {
            // Without this flag the first run is the tutorial.
            PlayerPrefs.SetInt("saw_tutorial1", 1);
        }
        PlayerPrefs.Save();
        return prefs;
    }

    static void Home(string prefs)
    {
        Game.ToTitle(prefs);
        sChunks.Clear();
        // Subscribed before the tap, so the first chunk, Start, is recorded.
        ErChunkManager.onNextChunk += data => sChunks.Add(data.name);
        Game.Tap("GuiTitle");
        Game.RunUntil(() => HostView.Targets("play").Count > 0, 3);
    }

    // From home to a running player, after the opening cutscene. startBag is the developer
    // panel's start bag (-1: none).
    static ErController Play(bool sawTutorial = true, int startBag = -1, string prefs = null)
    {
        Home(prefs ?? NewPrefs(sawTutorial));
        // This has to be set before the tap; the run reads it when it starts.
        User.sStartBagIdx = startBag;
        Game.Tap("play");
        // This covers the opening cutscene, up to 10 s.
        Game.RunUntil(() => Player != null && Player.GetIsRunning(), 10);
        return Player;
    }

    static void RunTo(float distance)
    {
        Game.RunUntil(() => Stats.GetDistance() >= distance, 40);
    }

    // The example's swipe (a swipe and 0.2 s).
    static void Swipe(string direction, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Program.Execute("swipe " + direction);
        }
    }

    // The example's touch (a tap on the screen and 0.2 s).
    static void Touch()
    {
        Program.Execute("touch");
    }

    static float X
    {
        get { return Player.transform.position.x; }
    }

    // Bumps into the left edge (a bump wakes the chaser, a bump while chased crashes).
    static void CrashAtTheEdge()
    {
        // From the middle lane the first swipe reaches the left lane, x -11, and the second bumps
        // the edge.
        Swipe("left", 2);
        // Up to three more bumps a little over a second apart. The assert below fails if the
        // runner is still running after them.
        for (int i = 0; i < 3 && Player.GetIsRunning(); i++)
        {
            Host.Run(1.1f);
            Swipe("left");
        }
        Assert.False(Player.GetIsRunning());
    }

    static void WaitCrash()
    {
        Game.RunUntil(() => !Player.GetIsRunning(), 30);
    }

    [Fact]
    public void TheFirstRunPlaysTheTutorialMarksItSeenAndThenSpeedsUpPerBag()
    {
        ErController player = Play(sawTutorial: false);
        Assert.Equal(new[] { "GuiInGame" }, HostView.Screens().ToArray());
        // Runs start at speed 50 and gain 5 per bag finished: 55 after one bag, 60 after two.
        Assert.Equal(50, player.GetRunSpeed());
        Assert.Equal(new[] { "Start", "Tutorial" }, sChunks.ToArray());

        // The roll at 262 passes under the Duck bar at 300. Going left at 345 misses the Crash
        // block at 380. Back in the middle at 400, the grenade reaches the zombie at 450.
        RunTo(262);
        Swipe("down");
        RunTo(345);
        Swipe("left");
        RunTo(400);
        Swipe("right");
        Touch();
        RunTo(470);
        Assert.Equal(1, Stats.GetRollUnders());
        Assert.Equal(1, Stats.GetInsects());
        // The tutorial is only marked seen once it is passed at 480.
        Assert.Equal(0, PlayerPrefs.GetInt("saw_tutorial1"));
        RunTo(490);
        Assert.Equal(1, PlayerPrefs.GetInt("saw_tutorial1"));
        Assert.Equal(new[] { "Start", "Tutorial", "Gems", "Mounts" }, sChunks.ToArray());
        Assert.Equal(1, ErChunkManager.sInstance.GetTotalBags());
        Game.RunUntil(() => player.GetRunSpeed() == 55, 2);
        Assert.True(player.GetIsRunning());
        Assert.Empty(Game.Errors.FindAll(e => e.Contains("ErController") || e.Contains("ErChunk")));
    }

    [Fact]
    public void SwipesChangeLaneJumpAndRollUnderTheDuckBar()
    {
        ErController player = Play(sawTutorial: false);
        Swipe("right");
        // Lanes lie 11 apart: -11, 0 and 11.
        Assert.Equal(11, X);
        Swipe("left");
        Assert.Equal(0, X);
        RunTo(100);
        Swipe("up");
        Host.Run(0.3f);
        Assert.True(player.transform.position.y > 2);
        Game.RunUntil(() => player.GetComponent<CharacterController>().isGrounded, 2);
        Assert.Equal(1, Stats.GetJumps());

        RunTo(262);
        Swipe("down");
        // A roll lowers the controller from 4 to 1; by 320 it is back to 4.
        Assert.Equal(1f, player.GetComponent<CharacterController>().height);
        RunTo(320);
        Assert.True(player.GetIsRunning());
        Assert.Equal(1, Stats.GetRolls());
        Assert.Equal(1, Stats.GetRollUnders());
        Assert.Equal(4f, player.GetComponent<CharacterController>().height);
    }

    [Fact]
    public void AGrenadeKillsTheZombieItReachesAndAnEmptyPouchShowsTheNotice()
    {
        ErController player = Play();
        // With the first step at one zombie, the first kill raises the run multiplier to 2.
        User.sInstance.numZombiesNextMultiplier = new[] { 1, 5 };
        RunTo(230);
        int grenades = User.sInstance.GetItemCount("Grenade");
        Touch();
        Assert.Equal(grenades - 1, User.sInstance.GetItemCount("Grenade"));
        Game.RunUntil(() => Stats.GetInsects() == 1, 2);
        Assert.Equal(1, Stats.GetShotsFired());
        Assert.Equal(2, Stats.GetMultiplier());
        Assert.Equal("1", Game.Text("Hud/Zombies/ZombieText"));
        int score = Stats.GetScore();
        float distance = Stats.GetDistance();
        Host.Run(1);
        // At multiplier 2 the score gains 2 per unit of distance; the ±2 allows for rounding. For
        // 50 units: 98 to 102.
        Assert.InRange(Stats.GetScore() - score, 2 * (int)(Stats.GetDistance() - distance) - 2, 2 * (int)(Stats.GetDistance() - distance) + 2);

        // The last grenade is still thrown, and the notice shows once the pouch is empty.
        User.sInstance.SetItemCount("Grenade", 1);
        Touch();
        Assert.Equal(0, User.sInstance.GetItemCount("Grenade"));
        Assert.Equal("No grenades!", Game.Text("uiNoBombs(Clone)"));
        Host.Run(1.1f);
        Assert.Null(Game.Text("uiNoBombs(Clone)"));
        Touch();
        Assert.Equal("No grenades!", Game.Text("uiNoBombs(Clone)"));
        // The throw with an empty pouch is not counted: one shot each for the first two touches.
        Assert.Equal(2, Stats.GetShotsFired());

        // bag 2's clown on its ball is blasted from the ground, so it does not bump the runner
        player = Play(startBag: 1);
        // Going right at 300 passes the bull coin, barrel and Crash block on the left, and avoids
        // the bird in the middle. Back in the middle at 420, the grenade meets the clown near 540.
        RunTo(300);
        Swipe("right");
        RunTo(420);
        Swipe("left");
        RunTo(500);
        Touch();
        Game.RunUntil(() => Stats.GetInsects() == 1, 2);
        RunTo(650);
        // 60 = 50 + 2 × 5, after two bags.
        Assert.Equal(60, player.GetRunSpeed());
    }

    [Fact]
    public void GemsByTouchAndMagnetCrownsCombosAndGrenadeRefill()
    {
        Play(startBag: 0);
        int grenades = User.sInstance.GetItemCount("Grenade");
        int donkeys = User.sInstance.GetItemCount("Donkey");
        // Gem combos: 8 gems give multiplier 2 and "good job", 16 give 3 and "super", 25 give 4
        // and "awesome".
        Game.RunUntil(() => Stats.GetGems() == 8, 3);
        Assert.Equal(2, User.sInstance.GetMultiplier());
        Assert.NotNull(GameObject.Find("pf_ui_goodjob(Clone)"));
        Game.RunUntil(() => Stats.GetGems() == 16, 3);
        Assert.Equal(3, User.sInstance.GetMultiplier());
        Assert.NotNull(GameObject.Find("pf_ui_super(Clone)"));
        RunTo(240);
        Assert.Equal(25, Stats.GetGems());
        Assert.Equal(4, User.sInstance.GetMultiplier());
        Assert.NotNull(GameObject.Find("pf_ui_awesome(Clone)"));
        Assert.Equal("25", Game.Text("Hud/Gems/GemText"));

        RunTo(320);
        // Starting from bag 0 puts the safe chunk first, so bag 1's items come about 240 later:
        // grenade refill and donkey by 320, magnet by 360.
        Assert.Equal(grenades + 5, User.sInstance.GetItemCount("Grenade"));
        Assert.Equal("+5 Grenades", Game.Text("uiGrenadeRefill(Clone)"));
        Assert.Equal(donkeys + 1, User.sInstance.GetItemCount("Donkey"));
        RunTo(360);
        Assert.NotNull(GameObject.Find("GemGravity(Clone)"));
        RunTo(480);
        Assert.Equal(1, Stats.GetRubies());
        // the magnet took the 12 gems of both side lanes (and pulls in the next chunk's)
        Assert.InRange(Stats.GetCrystals(), 25 + 12, 25 + 12 + 4);
        // The crown counts as 5 gems on top of the crystals picked up.
        Assert.Equal(Stats.GetCrystals() + 5, Stats.GetGems());
        // The runner never left the middle lane; the magnet alone took the side lanes' gems.
        Assert.Equal(0f, Player.transform.position.x);
    }

    [Fact]
    public void TheDonkeyButtonMountsTheDonkeyForItsUpgradesTimeAndTheSecondBumpThrowsYouOff()
    {
        ErController player = Play();
        User.sInstance.SetItemUpgrade("Donkey", 1);
        int donkeys = User.sInstance.GetItemCount("Donkey");
        RunTo(40);
        Assert.Equal(donkeys + 1, User.sInstance.GetItemCount("Donkey"));
        Assert.Equal((donkeys + 1).ToString(), Game.Text("PowerUp/DonkeyCount"));
        Game.Tap("donkey");
        Assert.Equal(ErController.MountType.kLight, player.GetMountType());
        Assert.Equal(donkeys, User.sInstance.GetItemCount("Donkey"));
        // With upgrade 1 the ride lasts 12 to 13.1 s.
        Assert.InRange(player.GetMountTimeLeft(), 12f, 13.1f);
        Assert.True(GameObject.Find("Donkey").activeInHierarchy);
        Assert.Equal(1, Stats.GetDonkies());

        Host.Run(1.5f);
        // The first swipe changes lane and the second bumps the edge; the first bump keeps the
        // rider mounted.
        Swipe("left", 2);
        Assert.Equal(ErController.MountType.kLight, player.GetMountType());
        Host.Run(1.2f);
        Swipe("left");
        // The second bump throws the rider off, who stays running and is briefly invincible.
        Assert.Equal(ErController.MountType.kNone, player.GetMountType());
        Assert.True(player.IsInvinsible());
        Assert.True(player.GetIsRunning());
        Assert.Null(GameObject.Find("Donkey"));
    }

    [Fact]
    public void TheBullCoinMountsTheBullThatSmashesWhatItHitsThenBlinksOut()
    {
        ErController player = Play(startBag: 1);
        RunTo(150);
        // Being in the left lane by 150 meets the bull coin at 280.
        Swipe("left");
        RunTo(290);
        Assert.Equal(ErController.MountType.kHeavy, player.GetMountType());
        Assert.Equal(1, Stats.GetBulls());
        RunTo(420);
        Assert.True(player.GetIsRunning());
        Assert.Equal(ErController.MountType.kHeavy, player.GetMountType());
        Assert.Equal(1, Stats.GetBarrels());
        Assert.Equal(1, Stats.GetBullDestroys());
        Swipe("right");
        Swipe("left");
        Assert.True(GameObject.Find("Bull").animation.IsPlaying("Bull_Strafe_left"));
        // The bull's time runs out within 11 s.
        Game.RunUntil(() => player.GetMountType() == ErController.MountType.kNone, 11);
        Assert.True(player.GetIsRunning());
    }

    [Fact]
    public void TheBirdFliesOverAnAirChunkOfGemsThenLandsAgain()
    {
        ErController player = Play(startBag: 1);
        Vector3 center = player.GetComponent<CharacterController>().center;
        RunTo(350);
        // Set before mounting, so the magnet is already on while the bird climbs.
        player.SetGemAttractZ(100, 5);
        RunTo(370);
        Assert.Equal(ErController.MountType.kAiriel, player.GetMountType());
        Assert.Equal(1, Stats.GetStorks());
        Assert.Equal("Fly!", Game.Text("uiFly(Clone)"));
        // still climbing under the ceiling, the magnet leaves the gems above it where they are
        Host.Run(0.3f);
        foreach (ErCrystal gem in Object.FindObjectsOfType(typeof(ErCrystal)))
        {
            Assert.True(gem.transform.position.y < 2 || gem.transform.position.y >= player.ceiling);
        }
        // in flight a swipe past the edge does not bump
        Swipe("right", 2);
        Assert.Equal(11, X);
        // Flying does not raise the speed; 55 is the speed after one bag.
        Assert.Equal(55, player.GetRunSpeed());
        Host.Run(1.5f);
        Assert.InRange(player.transform.position.y, 25, 26);
        // the air chunk's gems are in the middle lane, up high: a magnet pulls them in
        int gems = Stats.GetGems();
        player.SetGemAttractZ(100, 5);
        Host.Run(3);
        Assert.True(Stats.GetGems() >= gems + 3);
        Game.RunUntil(() => player.GetMountType() == ErController.MountType.kNone, 10);
        Game.RunUntil(() => player.GetComponent<CharacterController>().isGrounded, 5);
        Assert.True(player.GetIsRunning());
        // Landing restores the controller's centre.
        Assert.Equal(center, player.GetComponent<CharacterController>().center);
    }

    // Pools hold 4 of each pickup: a pickup taken or passed goes back with its chunk.
    [Fact]
    public void PickupsComeBackAfterMoreRunsThanAPoolHolds()
    {
        ErController player = Play();
        int donkeys = User.sInstance.GetItemCount("Donkey");
        // Runs 1 to 5 play bag 1 and runs 6 to 10 start from bag 1: each pickup is met five times,
        // more than its pool of 4.
        for (int run = 1; run <= 10; run++)
        {
            if (run <= 5)
            {
                RunTo(100);
                // The donkey picked up on each run is kept across restarts, so the count grows by
                // one per run.
                Assert.Equal(donkeys + run, User.sInstance.GetItemCount("Donkey"));
                Assert.NotNull(Object.FindObjectOfType(typeof(ErGemGravity)));
                RunTo(120);
            }
            else
            {
                RunTo(250);
                Assert.NotNull(Object.FindObjectOfType(typeof(ErBullCoin)));
                RunTo(370);
                Assert.Equal(1, Stats.GetStorks());
            }
            // This applies to the next run. Run 5 sets it, so the start bag is used from run 6 on.
            User.sStartBagIdx = run < 5 ? -1 : 1;
            TapPause();
            Game.Tap("restart");
            Game.RunUntil(() => Player != null && Player != player && Player.GetIsRunning(), 10);
            player = Player;
        }
    }

    [Fact]
    public void ABumpStaggersAndWakesTheChaserAndASecondBumpWhileChasedCrashes()
    {
        ErController player = Play();
        Swipe("left");
        RunTo(300);
        Transform chaser = GameObject.Find("ErChaser").transform;
        // Far behind the runner until a bump wakes it.
        Assert.True(chaser.position.z < -40);
        Swipe("left");
        Assert.Equal(-11, X);
        Assert.True(player.GetIsRunning());
        // A bump cuts the speed to about half and brings the chaser close; a second later the
        // speed is back to 50.
        Assert.InRange(player.GetRunSpeed(), 25, 30);
        Assert.True(chaser.position.z > -10);
        Host.Run(1);
        Assert.Equal(50, player.GetRunSpeed());
        Swipe("left");
        Assert.False(player.GetIsRunning());
        Assert.False(Stats.IsRunning());
    }

    [Fact]
    public void AHeadOnCrashInTheTutorialGoesToTheResultsAfterThreeSeconds()
    {
        Play(sawTutorial: false);
        WaitCrash();
        // Without a roll the tutorial runner hits the Duck bar at 300.
        Assert.InRange(Stats.GetDistance(), 295, 300);
        Host.Run(3.4f);
        Assert.Equal(new[] { "GuiInGame" }, HostView.Screens().ToArray());
        // The tutorial offers no continue. The screen turns to the results between 3.4 s and 3.7 s
        // after the crash.
        Assert.Null(Game.Text("Continue/Count"));
        Host.Run(0.3f);
        Assert.Equal(new[] { "GuiResults" }, HostView.Screens().ToArray());
    }

    [Fact]
    public void ContinueSpendsMedpacksAndResumesAndWhenShortARefusedPurchaseEndsTheRun()
    {
        ErController player = Play();
        User.sInstance.SetItemCount("Medpack", 1);
        WaitCrash();
        // With no input the runner meets the middle zombie at 400.
        Assert.InRange(Stats.GetDistance(), 395, 402);
        Assert.Equal("10", Game.Text("Continue/Count"));
        Assert.Equal("1", Game.Text("Continue/Cost"));
        Assert.Equal("1", Game.Text("Continue/Medpacks"));
        Host.Run(2.6f);
        // The countdown starts at 10 and drops one a second: 8 after 2.6 s.
        Assert.Equal("8", Game.Text("Continue/Count"));
        Game.Tap("continue");
        Assert.True(player.GetIsRunning());
        Assert.Equal(0, User.sInstance.GetItemCount("Medpack"));
        Assert.Equal(1, Stats.GetMedpacks());
        Assert.Null(Game.Text("Continue/Count"));
        float distance = Stats.GetDistance();
        Host.Run(1);
        // Over 40 in the second after continuing shows the run goes on from where it stopped.
        Assert.True(Stats.GetDistance() > distance + 40);

        CrashAtTheEdge();
        Host.Run(1);
        // With no Medpacks left, continue tries to buy one in the store. That fails, and the run
        // ends.
        Game.Tap("continue");
        Assert.StartsWith("Purchase Failed|Reason: ", string.Join("|", AndroidBridge.CurrentAlert));
        Assert.Contains("medpack_01", AndroidBridge.CurrentAlert[1]);
        Game.Answer("Continue");
        Assert.Equal(new[] { "GuiResults" }, HostView.Screens().ToArray());
        Game.Tap("shop");
        Menu.TapRow("Medpack", "BuyCoins");
        Assert.Equal(1, User.sInstance.GetItemCount("Medpack"));
        // Buying a Medpack after the results neither restarts the run nor changes its Medpack
        // count.
        Assert.False(player.GetIsRunning());
        Assert.Equal(1, Stats.GetMedpacks());
    }

    [Fact]
    public void NoOrTheEndOfTheCountdownEndsTheRun()
    {
        Play();
        User.sInstance.SetItemCount("Medpack", 3);
        WaitCrash();
        Host.Run(1.6f);
        Game.Tap("no");
        Assert.Equal(new[] { "GuiResults" }, HostView.Screens().ToArray());
        Assert.Equal(3, User.sInstance.GetItemCount("Medpack"));

        Game.Tap("play");
        Game.RunUntil(() => Player != null && Player.GetIsRunning(), 10);
        WaitCrash();
        // The count reaches 0 by 11.4 s and the results follow within 0.2 s.
        Host.Run(11.4f);
        Assert.Equal("0", Game.Text("Continue/Count"));
        Host.Run(0.2f);
        Assert.Equal(new[] { "GuiResults" }, HostView.Screens().ToArray());
    }

    static void TapPause()
    {
        // The pause button only takes taps some time into the run; this waits up to 8 s.
        Game.RunUntil(() => HostView.Targets("pause").Count > 0, 8);
        Game.Tap("pause");
        Assert.Equal(new[] { "GuiInGame", "GuiPaused" }, HostView.Screens().ToArray());
    }

    [Fact]
    public void PauseMutesOpensTheShopAndExitResumesAfterTheCountdown()
    {
        ErController player = Play();
        TapPause();
        Assert.False(player.GetIsRunning());
        float distance = Stats.GetDistance();
        Game.Tap("musicMute");
        Assert.True(MusicTrackManager.sInstance.IsMute());
        Game.Tap("sfxMute");
        Assert.True(So.und.IsMute());
        Game.Tap("shop");
        Assert.Equal("GuiShop", HostView.Screens()[2]);
        // The pause screen also has an exit, so the shop's is picked by its root.
        Host.Tap(HostView.Targets("exit").Find(b => b.transform.root.name.StartsWith("ui_store")));
        Host.Run(0.6f);
        Assert.Equal(new[] { "GuiInGame", "GuiPaused" }, HostView.Screens().ToArray());
        Assert.Equal(distance, Stats.GetDistance());

        Game.Tap("exit");
        Assert.Equal(new[] { "GuiInGame" }, HostView.Screens().ToArray());
        Assert.False(player.GetIsRunning());
        // Leaving the pause counts down three, two, one fingers before the run goes on. Which
        // count shows first depends on timing.
        Assert.NotNull(Game.Text("P_2Fingers(Clone)") ?? Game.Text("P_3Fingers(Clone)"));
        Game.RunUntil(() => Game.Text("P_1Finger(Clone)") != null, 1);
        Assert.False(player.GetIsRunning());
        Game.RunUntil(() => player.GetIsRunning(), 1);
        Assert.Null(Game.Text("P_1Finger(Clone)"));
        Host.Run(0.5f);
        Assert.True(Stats.GetDistance() > distance + 20);
    }

    [Fact]
    public void PauseRestartStartsANewRunAndHomeEndsIt()
    {
        string prefs = NewPrefs(true);
        ErController player = Play(prefs: prefs);
        RunTo(100);
        TapPause();
        Game.Tap("restart");
        Game.RunUntil(() => Player != null && Player != player && Player.GetIsRunning(), 10);
        Assert.True(Stats.GetDistance() < 10);
        TapPause();
        Game.Tap("home");
        Assert.Equal("GuiHome", HostView.Screens()[0]);
        Assert.NotEmpty(HostView.Targets("play"));

        // the run left is not credited on the next start
        Host.Run(4);
        // Quitting after going home leaves no checkpoint: no alert and no game counted.
        Application.Quit();
        Home(prefs);
        Assert.Null(AndroidBridge.CurrentAlert);
        Assert.Equal(0, User.sInstance.GetTotalGames());
        Assert.Equal(0, User.sInstance.GetHighScore(-1));
    }

    static void Crash()
    {
        WaitCrash();
        // The continue screen needs this time before "no" takes a tap.
        Host.Run(1.6f);
        Game.Tap("no");
        Game.RunUntil(() => HostView.Screens().Contains("GuiResults"), 1);
    }

    [Fact]
    public void ResultsTallyTheRunIntoTheTotalsAndKeepTheHighScoresAfterARestart()
    {
        string prefs = NewPrefs(true);
        Play(prefs: prefs);
        int balance = User.sInstance.GetGems();
        Crash();
        int score = Stats.GetScore(), gems = Stats.GetGems(), zombies = Stats.GetInsects();
        float distance = Stats.GetDistance();
        Assert.Equal(score.ToString(), Game.Text("uiEndGame(Clone)/Score"));
        Assert.Equal(gems.ToString(), Game.Text("uiEndGame(Clone)/Gems"));
        Assert.Equal(zombies.ToString(), Game.Text("uiEndGame(Clone)/Zombies"));
        Assert.Equal("New high score!", Game.Text("uiEndGame(Clone)/HighScore"));
        Host.Run(2);
        // Total = score + gems + 10 per zombie. For example, 1500 + 40 + 2 × 10 = 1560.
        int best = score + gems + zombies * 10;
        Assert.Equal(best.ToString(), Game.Text("uiEndGame(Clone)/TotalScore"));
        // The run's gems are added to the coin balance at the results.
        Assert.Equal(balance + gems, User.sInstance.GetGems());
        Assert.Equal(1, User.sInstance.GetTotalGames());
        Assert.Equal(gems, User.sInstance.GetTotalGems());
        Assert.Equal(gems, User.sInstance.GetMostGems());
        Assert.Equal(distance, User.sInstance.GetLongestDistance());
        Assert.Equal(best, User.sInstance.GetHighScore(0));
        Assert.Equal(best, User.sInstance.GetHighScore(-1));

        Game.Tap("play");
        Game.RunUntil(() => Player != null && Player.GetIsRunning(), 10);
        Crash();
        Assert.Null(Game.Text("uiEndGame(Clone)/HighScore"));
        Game.Tap("shop");
        Assert.Equal("GuiShop", HostView.Screens()[1]);
        Game.Tap("exit");
        Game.Tap("home");
        Assert.Equal("GuiHome", HostView.Screens()[0]);

        Application.Quit();
        Home(prefs);
        Assert.Equal(best, User.sInstance.GetHighScore(0));
        Assert.Equal(best, User.sInstance.GetHighScore(-1));
        Assert.Equal(2, User.sInstance.GetTotalGames());
        // The second run is expected to match the first, taking the same gems and distance with no
        // input, so each total is doubled.
        Assert.Equal(balance + 2 * gems, User.sInstance.GetGems());
        Assert.Equal(2 * distance, User.sInstance.GetTotalDistance(), 1);
    }

    [Fact]
    public void ScoreCheckpointsAreCreditedOnceAfterTheProgramStopsMidRun()
    {
        string prefs = NewPrefs(true);
        Play(prefs: prefs);
        int balance = User.sInstance.GetGems();
        RunTo(150);
        int first = PlayerPrefsObscured.GetInt("errorScore");
        Host.Run(3);
        int checkpoint = PlayerPrefsObscured.GetInt("errorScore");
        int gems = PlayerPrefsObscured.GetInt("errorCScore");
        // The checkpoint is saved while running and grows 140 to 170 in 3 s. It may lag score plus
        // gems by up to 160.
        Assert.InRange(checkpoint - first, 140, 170);
        Assert.InRange(checkpoint, Stats.GetScore() + Stats.GetGems() - 160, Stats.GetScore() + Stats.GetGems());
        Assert.InRange(gems, 1, Stats.GetGems());

        // the program is stopped here and started again
        Game.Launch(prefs);
        // Launching again without Quit stands for a stop mid-run. The checkpoint left in the
        // obscured preferences is found at start and credited.
        Game.RunUntil(() => AndroidBridge.CurrentAlert != null, 15);
        Assert.Equal("Last Score Saved", AndroidBridge.CurrentAlert[0]);
        Game.Answer("Continue");
        Assert.Equal(checkpoint, User.sInstance.GetHighScore(0));
        Assert.Equal(balance + gems, User.sInstance.GetGems());
        Assert.Equal(1, User.sInstance.GetTotalGames());
        // The checkpoint is removed once credited, so the next start credits nothing.
        Assert.False(PlayerPrefsObscured.HasKey("errorScore"));

        Application.Quit();
        Game.Launch(prefs);
        Game.RunUntil(() => User.sInstance != null && HostView.Targets("GuiTitle").Count > 0, 15);
        Host.Run(1);
        Assert.Null(AndroidBridge.CurrentAlert);
        Assert.Equal(1, User.sInstance.GetTotalGames());

        // A run that reaches the results takes its checkpoint away, and no more are made.
        Game.Tap("GuiTitle");
        Game.RunUntil(() => HostView.Targets("play").Count > 0, 3);
        Game.Tap("play");
        Game.RunUntil(() => Player != null && Player.GetIsRunning(), 10);
        WaitCrash();
        // The continue screen keeps the checkpoint; only the results remove it.
        Assert.True(PlayerPrefsObscured.HasKey("errorScore"));
        Crash();
        Assert.False(PlayerPrefsObscured.HasKey("errorScore"));
        Host.Run(3.5f);
        Assert.False(PlayerPrefsObscured.HasKey("errorScore"));
    }

    [Fact]
    public void AQuestOfTheLevelCompletesDuringARunIsSavedAndLevelsUp()
    {
        string prefs = NewPrefs(true);
        Game.Launch(prefs);
        Game.RunUntil(() => HostView.Targets("GuiTitle").Count > 0, 15);
        // Uses the first level with a distance quest. Levels are stored from 1, so index + 1.
        int level = System.Array.FindIndex(Achievement.sInstance.levels,
            l => System.Array.Exists(l.achievementInfos, q => q.type == Achievement.Type.kDistance));
        AchievementLevel quests = Achievement.sInstance.levels[level];
        AchievementInfo distance = System.Array.Find(quests.achievementInfos, q => q.type == Achievement.Type.kDistance);
        PlayerPrefsObscured.SetInt("level", level + 1);
        // Marks every other quest of that level done, so the distance quest is the last one and
        // completes the level.
        foreach (AchievementInfo q in quests.achievementInfos)
        {
            if (q != distance)
            {
                PlayerPrefs.SetInt(Achievement.kPlayerPrefName + q.idx, 1);
            }
        }
        PlayerPrefs.Save();

        ErController player = Play(prefs: prefs);
        Assert.Equal(level + 1, User.sInstance.GetLevel());
        Swipe("left");
        RunTo(distance.amount - 5);
        Assert.Equal(level + 1, User.sInstance.GetLevel());
        Game.RunUntil(() => User.sInstance.GetLevel() == level + 2, 2);
        Assert.True(player.GetIsRunning());
        Assert.Equal(quests.rewardMultiplier, User.sInstance.GetMultiplier());
        Assert.NotNull(GameObject.Find("ui_quest_display(Clone)"));
        // The new level's quests start undone, including the distance one.
        Assert.False(PlayerPrefs.HasKey(Achievement.kPlayerPrefName + distance.idx));
        Game.RunUntil(() => GameObject.Find("ui_levelup_display(Clone)") != null, 2.5f);
        Assert.Equal(level + 2, PlayerPrefsObscured.GetInt("level"));
    }

    [Fact]
    public void RollUndergroundStreamsTheTunnelPiecesUntilTheExitPiece()
    {
        ErController player = Play();
        ErChunkManager chunks = ErChunkManager.sInstance;
        RunTo(50);
        player.RollUnderground(11);
        chunks.BeginUnderGround();
        Assert.True(player.IsForceRoll());
        Assert.True(chunks.IsUnderGround());
        Assert.Equal(1f, player.GetComponent<CharacterController>().height);
        Swipe("left");
        Assert.Equal(11, X);
        Assert.False(player.GetIsUnderground());
        Host.Run(0.5f);
        Assert.True(player.GetIsUnderground());
        Host.Run(0.5f);
        Assert.False(player.IsForceRoll());

        RunTo(250);
        // The holder spans 480 while underground and 240 above ground.
        Assert.Equal(480f, chunks.GetFarChunkHolder().GetLength());
        Assert.True(chunks.IsUnderGround());
        RunTo(410);
        Swipe("left");
        int gems = Stats.GetGems();
        RunTo(700);
        Touch();
        Game.RunUntil(() => Stats.GetInsects() == 1, 2);
        RunTo(970);
        Assert.False(chunks.IsUnderGround());
        Assert.Contains("Tunnel", sChunks);
        Assert.Contains("TunnelExit", sChunks);
        Assert.Equal(240f, chunks.GetFarChunkHolder().GetLength());
        Assert.True(player.GetIsUnderground());
        player.ExitUnderground();
        Assert.False(player.GetIsUnderground());
        Assert.True(player.GetIsRunning());
        Assert.True(Stats.GetGems() >= gems + 12);

        // Ending right after beginning leaves the track above ground.
        chunks.BeginUnderGround();
        chunks.EndUnderGround();
        Assert.False(chunks.IsUnderGround());
        RunTo(1220);
        Assert.Equal(240f, chunks.GetFarChunkHolder().GetLength());
    }

    [Fact]
    public void AGemMultiplierCountsEachGemSeveralTimesForItsDuration()
    {
        ErController player = Play(startBag: 0);
        RunTo(10);
        player.SetGemMultiplier(3, 1);
        Game.RunUntil(() => Stats.GetCrystals() == 2, 1);
        // 2 gems at ×3 = 6. After its 1 s, each gem counts once again.
        Assert.Equal(6, Stats.GetGems());
        Host.Run(1);
        Assert.Equal(1f, player.GetGemMultiplier());
        int gems = Stats.GetGems(), crystals = Stats.GetCrystals();
        Game.RunUntil(() => Stats.GetCrystals() == crystals + 1, 1);
        Assert.Equal(gems + 1, Stats.GetGems());
    }

    [Fact]
    public void TheMedpackCostRisesWithTheBagsPlayed()
    {
        ErController player = Play();
        User.sInstance.SetItemCount("Medpack", 20);
        ErChunkManager chunks = ErChunkManager.sInstance;
        int medpacks = 20;
        // Each step gives the bags to reach and the Medpacks a continue then costs: 1 below 10
        // bags, 2 from 10, 3 from 20 and 5 from 30. The stock goes 20, 19, 17, 14, 9.
        foreach (int[] step in new[] { new[] { 9, 1 }, new[] { 10, 2 }, new[] { 20, 3 }, new[] { 30, 5 } })
        {
            // the bags played so far (the holders ask for the next chunk as the track scrolls),
            // with the track ahead emptied as a continue empties it
            while (chunks.GetTotalBags() < step[0])
            {
                // Asks for chunks the way the holders do while the track scrolls, until the bag
                // count is reached.
                chunks.NextChunk(chunks.GetFarChunkHolder().gameObject, player, true);
            }
            // Empties the track ahead so nothing on it ends the run before the crash at the edge.
            chunks.ClearChunk(chunks.GetFarChunkHolder().gameObject);
            chunks.ClearChunk(chunks.GetNearChunkHolder().gameObject);
            Host.Run(1.2f);
            CrashAtTheEdge();
            Assert.Equal(step[1].ToString(), Game.Text("Continue/Cost"));
            // Within the 10 s countdown.
            Host.Run(5);
            Game.Tap("continue");
            medpacks -= step[1];
            Assert.Equal(medpacks, User.sInstance.GetItemCount("Medpack"));
            Assert.True(player.GetIsRunning());
        }
    }

    [Fact]
    public void AMountBlinksOutWhenItsTimeIsUp()
    {
        ErController player = Play();
        RunTo(40);
        Swipe("right");
        Game.Tap("donkey");
        Assert.Equal(ErController.MountType.kLight, player.GetMountType());
        Renderer donkey = GameObject.Find("Donkey").renderer;
        // Without an upgrade the donkey lasts about 10 s. It blinks from about 9.3 s and is gone
        // by about 10.4 s.
        Host.Run(9.3f);
        Assert.Equal(ErController.MountType.kLight, player.GetMountType());
        Assert.True(donkey.enabled);
        Game.RunUntil(() => !donkey.enabled, 0.3f);
        Host.Run(0.07f);
        Assert.True(donkey.enabled);
        Assert.Equal(ErController.MountType.kLight, player.GetMountType());
        Game.RunUntil(() => player.GetMountType() == ErController.MountType.kNone, 0.7f);
        Assert.True(donkey.enabled);
        Assert.True(player.IsInvinsible());
        Assert.True(player.GetIsRunning());
    }
}
