using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Helpers of the menu tests: start the game as a user does (logo, title, tap, home), find a shop
/// row, read what a text shows.
/// </summary>
static class Menu
{
    /// <summary>
    /// The preferences file of the current start; Restart starts again on it, so whatever the test
    /// saved carries over.
    /// </summary>
    public static string Prefs;

    // Starts the program (with a new preferences file unless one is given), waits for the title and
    // taps it.
    public static void Home(string prefs = null)
    {
        // A fresh file gives every test the defaults the asserts rely on, such as 2000 coins and
        // 200 grenades.
        Prefs = prefs ?? Game.NewPrefsFile();
        Game.ToTitle(Prefs);
        Game.Tap("GuiTitle");
        // Home counts as reached once the stats button takes taps; the wait gives up after 3 s.
        Game.RunUntil(() => HostView.Targets("stats").Count > 0, 3);
    }

    // Quits (the preferences are saved) and starts again with the same preferences.
    public static void Restart()
    {
        Application.Quit();
        // This has to follow Quit, so the new start reads the preferences Quit saved.
        Home(Prefs);
    }

    /// <summary>
    /// The open screens in order, joined by commas, e.g. "GuiHome,GuiOptions". This is the empty
    /// string while none is open, as during the logo.
    /// </summary>
    public static string Screens()
    {
        return string.Join(",", HostView.Screens());
    }

    /// <summary>
    /// The alert's title, message and buttons joined by "|", e.g. "Not enough Bones|Would you like
    /// to buy more?|Yes|No". This is null while no alert is open.
    /// </summary>
    public static string Alert()
    {
        return AndroidBridge.CurrentAlert == null ? null : string.Join("|", AndroidBridge.CurrentAlert);
    }

    // What a text shows: its text while it is on screen, else null.
    public static string Shown(TextMesh t)
    {
        // The text counts as hidden when any parent is inactive, not only when its own object is.
        return t.gameObject.activeInHierarchy ? t.text : null;
    }

    /// <summary>
    /// The description has to match exactly. A missing row throws here rather than returning null,
    /// so a renamed item fails with its name.
    /// </summary>
    public static UiStoreSlot Row(string description)
    {
        foreach (UiStoreSlot s in UnityEngine.Object.FindObjectsOfType(typeof(UiStoreSlot)))
        {
            if (s.description.text == description)
            {
                return s;
            }
        }
        throw new Exception("no shop row " + description);
    }

    // Taps a shown button of a shop row (BuyCoins, BuyCash, ExpandButton, CollapseButton) and waits
    // until the row takes presses again.
    public static void TapRow(string description, string button)
    {
        Transform row = Row(description).transform;
        // The button may sit right under the row or under its Expand or Collapse part, depending
        // on whether the row is open.
        Transform t = row.Find(button) ?? row.Find("Expand/" + button) ?? row.Find("Collapse/" + button);
        Assert.True(t.gameObject.activeInHierarchy, button + " is hidden");
        Host.Tap(t.gameObject);
        // Without this wait a second tap on the same row, as in the upgrade test, would be lost.
        Host.Run(1.4f);
    }

    public static string Texture(Renderer r)
    {
        Texture t = r.material.mainTexture;
        return t == null ? null : t.name;
    }

    /// <summary>
    /// Returns every URL opened while the action runs, in order; an empty list means none was
    /// opened.
    /// </summary>
    public static List<string> Urls(Action action)
    {
        List<string> urls = new List<string>();
        Action<string> add = u => urls.Add(u);
        Host.onOpenURL += add;
        try
        {
            action();
        }
        finally
        {
            // The handler is removed even when the action throws, so later tests do not record
            // into this list.
            Host.onOpenURL -= add;
        }
        return urls;
    }

    public static void NoScriptErrors()
    {
        // Only errors raised in the menu scripts fail a test; errors from other scripts are let
        // through. The leading " at " and the dot after User restrict each match to the start of a
        // stack frame's name.
        Assert.DoesNotContain(Game.Errors, e => e.Contains(" at Gui") || e.Contains(" at Ui") || e.Contains(" at Achievement")
            || e.Contains(" at User.") || e.Contains(" at DebugUI") || e.Contains(" at ui_"));
    }
}

public class MenuTests
{
    [Fact]
    public void LogoIntroThenTitleThenHomeWithOptionsButton()
    {
        // Launched directly rather than through Menu.Home, so the logo is still showing.
        Game.Launch(Game.NewPrefsFile());
        Host.Run(3);
        Assert.NotNull(GameObject.Find("LogoAnimation"));
        Assert.Equal("", Menu.Screens());
        Game.RunUntil(() => HostView.Targets("GuiTitle").Count > 0, 10);
        Assert.Null(GameObject.Find("LogoAnimation"));
        Assert.Equal("GuiTitle", Menu.Screens());
        Assert.True(MusicTrackManager.sInstance.IsPlaying("Menu"));

        Game.Tap("GuiTitle");
        Assert.Equal("GuiHome,GuiOptions", Menu.Screens());
        Assert.Single(HostView.Targets("toggle"));
        // The coins are what User calls gems: GetGems and SetGems read and set this balance.
        Assert.Equal("2000", Game.Text("GuiHome(Clone)/Coins"));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void HomeArrowsChangeTheCharacterAndTheChoiceIsKept()
    {
        Menu.Home();
        Game.Tap("Right");
        // Right goes from character 0 to 1. With three characters the choice wraps: Left from 0
        // goes to 2, a left swipe moves like Right and a right swipe like Left.
        Assert.Equal(1, User.sInstance.GetCharacterId());
        // Only character 0 is owned at first, so every other one offers unlock instead of play.
        Assert.Single(HostView.Targets("unlock"));
        Assert.Empty(HostView.Targets("play"));
        Host.Run(1);
        Game.Tap("Left");
        Host.Run(1);
        Game.Tap("Left");
        Assert.Equal(2, User.sInstance.GetCharacterId());
        Host.Run(1);
        Program.Execute("swipe left CharacterSelector");
        Assert.Equal(0, User.sInstance.GetCharacterId());
        Assert.Single(HostView.Targets("play"));
        Host.Run(1);
        Program.Execute("swipe right CharacterSelector");
        Assert.Equal(2, User.sInstance.GetCharacterId());
        Assert.Single(HostView.Targets("unlock"));

        // The chosen character is kept across a restart even though it is still locked.
        Menu.Restart();
        Assert.Equal(2, User.sInstance.GetCharacterId());
        Assert.Equal("Locked", Game.Text("Character2/Locked"));
    }

    [Fact]
    public void UnlockWithCoinsTakesTheCoinsAndOffersPlay()
    {
        Menu.Home();
        Game.Tap("Right");
        Game.Tap("unlock");
        Assert.Equal("Purchase|How would you like to pay?|BUY for $0. 99|Cancel|BUY for 1000 coins", Menu.Alert());
        Game.Answer("BUY for 1000 coins");
        Assert.Equal(1, User.sInstance.GetItemCount("Character1"));
        // 2000 - 1000 = 1000.
        Assert.Equal(1000, User.sInstance.GetGems());
        Assert.Equal("1000", Game.Text("GuiHome(Clone)/Coins"));
        Assert.Single(HostView.Targets("play"));
        Assert.Null(Game.Text("Character1/Locked"));
    }

    [Fact]
    public void UnlockThroughTheStoreIsRefusedAndTheCharacterStaysLocked()
    {
        Menu.Home();
        Game.Tap("Left");
        Game.Tap("unlock");
        // Character2 costs 5000 coins, more than the 2000 at hand, so only the store price is
        // offered.
        Assert.Equal("Not enough coins|You need 5000 coins to buy this.|BUY for $1. 99|Cancel", Menu.Alert());
        Game.Answer("BUY for $1. 99");
        // Store purchases fail in these tests. The reason text varies, so only its start is
        // compared.
        Assert.StartsWith("Purchase Failed|Reason: ", Menu.Alert());
        Game.Answer("Continue");
        Assert.Equal(0, User.sInstance.GetItemCount("Character2"));
        Assert.Equal(2000, User.sInstance.GetGems());
        Assert.Single(HostView.Targets("unlock"));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void PlayLoadsTheRun()
    {
        Menu.Home();
        Game.Tap("play");
        Assert.Equal("Loading...", AndroidBridge.LoadingText);
        Game.RunUntil(() => Application.loadedLevelName == "InGame", 3);
        Assert.False(GuiHome.sIsInput);
    }

    [Fact]
    public void ShopShowsTheBalanceAndBuysASingleUseItemWithCoins()
    {
        Menu.Home();
        User.sInstance.SetCash(7);
        Game.Tap("shop");
        Assert.Equal("GuiHome,GuiOptions,GuiShop", Menu.Screens());
        Assert.Equal("2000", Game.Text("ui_store(Clone)/Coins"));
        Assert.Equal("7", Game.Text("ui_store(Clone)/Cash"));
        UiStoreSlot grenades = Menu.Row("25 Grenades");
        // A new file holds 200 grenades, and the 25-grenade row costs 250 coins: 200 + 25 = 225
        // and 2000 - 250 = 1750.
        Assert.Equal("200", Menu.Shown(grenades.inventoryCount));
        Assert.Equal("250", Menu.Shown(grenades.priceCoins));

        Menu.TapRow("25 Grenades", "BuyCoins");
        Assert.Equal(225, User.sInstance.GetItemCount("Grenade"));
        Assert.Equal(1750, User.sInstance.GetGems());
        Assert.Equal("225", Menu.Shown(grenades.inventoryCount));
        Assert.Equal("1750", Game.Text("ui_store(Clone)/Coins"));
        // The home screen's balance under the shop follows the purchase as well.
        Assert.Equal("1750", Game.Text("GuiHome(Clone)/Coins"));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void ShopUpgradeLevelsWithCoinsAndCashUpToFull()
    {
        Menu.Home();
        // Bird Flight's levels cost 200, 500, 1000 and 2000 coins, or Bones. Level 2 costs 2 Bones
        // (12 to 10) and level 5 costs 10 (10 to 0).
        User.sInstance.SetGems(7000);
        User.sInstance.SetCash(12);
        Game.Tap("shop");
        UiStoreSlot bird = Menu.Row("Bird Flight");
        Menu.TapRow("Bird Flight", "BuyCoins");
        Assert.Equal(1, User.sInstance.GetItemUpgrade("Bird"));
        Assert.Equal(6800, User.sInstance.GetGems());
        Assert.Equal("500", Menu.Shown(bird.priceCoins));
        Assert.Equal("2", Menu.Shown(bird.priceCash));
        // There is one pip per level, five in all, and only the levels bought are lit.
        Assert.Equal(new[] { "tex_pip_on", "tex_pip_off", "tex_pip_off", "tex_pip_off", "tex_pip_off" },
            Array.ConvertAll(bird.upgradeLevels, p => Menu.Texture(p.renderer)));

        Menu.TapRow("Bird Flight", "BuyCash");
        Assert.Equal(2, User.sInstance.GetItemUpgrade("Bird"));
        Assert.Equal(10, User.sInstance.GetCash());
        Assert.Equal("10", Game.Text("ui_store(Clone)/Cash"));
        Assert.Equal("1000", Menu.Shown(bird.priceCoins));

        Menu.TapRow("Bird Flight", "BuyCoins");
        Menu.TapRow("Bird Flight", "BuyCoins");
        Menu.TapRow("Bird Flight", "BuyCash");
        Assert.Equal(5, User.sInstance.GetItemUpgrade("Bird"));
        // The coins paid for levels 1, 3 and 4; Bones paid for levels 2 and 5.
        Assert.Equal(7000 - 200 - 1000 - 2000, User.sInstance.GetGems());
        Assert.Equal(0, User.sInstance.GetCash());
        // At the full level both prices and both buy buttons are hidden, so the row cannot be
        // bought again.
        Assert.Null(Menu.Shown(bird.priceCash));
        Assert.Null(Menu.Shown(bird.priceCoins));
        Assert.False(bird.buyCoinsButton.activeSelf || bird.buyCashButton.activeSelf);
        Assert.All(bird.upgradeLevels, p => Assert.Equal("tex_pip_on", Menu.Texture(p.renderer)));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void ShopNotEnoughAlertsAndTheirAnswers()
    {
        Menu.Home();
        // Too few coins and too few Bones for a Medpack, so both buy buttons bring up an alert.
        User.sInstance.SetGems(100);
        Game.Tap("shop");
        Menu.TapRow("Medpack", "BuyCoins");
        Assert.Equal("Not enough Coins|Play to get more Coins or buy with Bones?|Buy Bones|Cancel", Menu.Alert());
        Game.Answer("Cancel");
        Assert.True(Menu.Row("Medpack").gameObject.activeInHierarchy);
        Menu.TapRow("Medpack", "BuyCash");
        Assert.Equal("Not enough Bones|Would you like to buy more?|Yes|No", Menu.Alert());
        Game.Answer("No");
        Assert.True(Menu.Row("Medpack").gameObject.activeInHierarchy);
        Assert.Equal(0, User.sInstance.GetItemCount("Medpack"));
        Assert.Equal(100, User.sInstance.GetGems());

        Menu.TapRow("Medpack", "BuyCoins");
        Game.Answer("Buy Bones");
        UIStoreDisplay store = UnityEngine.Object.FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
        // Both "Buy Bones" and "Yes" switch to the Bones tab: the items list hides and the
        // products button stops taking taps.
        Assert.True(store.coinScroll.activeSelf && !store.scroll.activeSelf && !store.productsButton.collider.enabled);
        Game.Tap("items");
        Assert.True(store.scroll.activeSelf);
        Menu.TapRow("Medpack", "BuyCash");
        Game.Answer("Yes");
        Assert.True(store.coinScroll.activeSelf && !store.scroll.activeSelf);
    }

    [Fact]
    public void ShopRowsExpandAndCollapseAndTheTabsSwitchAndExitCloses()
    {
        Menu.Home();
        Game.Tap("shop");
        Assert.Empty(HostView.Targets("collapse"));
        Assert.Null(Game.Text("Expand/Line0"));
        Transform bull = Menu.Row("Bull Rush").transform;
        float y = bull.position.y;
        // Medpack lies above Bull Rush. Opening it pushes the rows below 1.5 down, and closing it
        // puts them back.
        Menu.TapRow("Medpack", "ExpandButton");
        Assert.Equal("Continue a run", Game.Text("Expand/Line0"));
        Assert.Single(HostView.Targets("collapse"));
        // While one row is open, the other 10 of the 11 rows can still be opened.
        Assert.Equal(10, HostView.Targets("expand").Count);
        Assert.Equal(y - 1.5f, bull.position.y, 3);
        Menu.TapRow("Medpack", "CollapseButton");
        Assert.Null(Game.Text("Expand/Line0"));
        Assert.Empty(HostView.Targets("collapse"));
        Assert.Equal(y, bull.position.y, 3);
        // Rows are 2 apart, and Bird Flight sits just above Bull Rush.
        Assert.Equal(2, Menu.Row("Bird Flight").transform.position.y - y, 3);

        Game.Tap("help");
        Assert.NotNull(Game.Text("ui_store(Clone)/HelpPage"));
        // The help page hides the rows, so none of them can be opened.
        Assert.Empty(HostView.Targets("expand"));
        Game.Tap("coins");
        Assert.Equal("Bones and packs", Game.Text("CoinScroll/Divider"));
        Assert.Equal(6, UnityEngine.Object.FindObjectsOfType(typeof(UiCoinStoreSlot)).Length);
        Game.Tap("items");
        Assert.Null(Game.Text("ui_store(Clone)/HelpPage"));
        Assert.Equal(11, HostView.Targets("expand").Count);
        Assert.Equal(y, bull.position.y, 3);

        Game.Tap("exit");
        Assert.Equal("GuiHome,GuiOptions", Menu.Screens());
        Assert.Null(GameObject.Find("ui_store(Clone)"));
        Assert.Null(Game.Text("ui_store(Clone)/Coins"));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void TheCoinsTabListsTheStoresProductsAndARefusedPurchaseLeavesTheShopSelling()
    {
        Menu.Home();
        Game.Tap("Right");
        Game.Tap("unlock");
        Game.Answer("BUY for 1000 coins");
        Game.Tap("shop");
        Game.Tap("coins");
        List<string> rows = new List<string>();
        foreach (UiCoinStoreSlot slot in UnityEngine.Object.FindObjectsOfType(typeof(UiCoinStoreSlot)))
        {
            rows.Add(slot.description.text + " " + (Menu.Shown(slot.price) ?? Menu.Shown(slot.unlocked)));
        }
        // This compares in the order FindObjectsOfType returns the slots. Doc is the character
        // unlocked above, so it shows its unlocked text instead of a price.
        Assert.Equal(new[] { "100 Grenades $0. 99", "3 Medpacks $0. 99", "20 Bones $1. 99", "60 Bones $4. 99", "Doc Unlocked", "Tank $1. 99" }, rows);

        Game.Tap("buy");
        Assert.StartsWith("Purchase Failed|Reason: ", Menu.Alert());
        Game.Answer("Continue");
        Assert.Equal(200, User.sInstance.GetItemCount("Grenade"));
        Game.Tap("items");
        Menu.TapRow("25 Grenades", "BuyCoins");
        Assert.Equal(225, User.sInstance.GetItemCount("Grenade"));
        // 2000 - 1000 for Doc - 250 for the grenades = 750. The failed store purchase neither
        // credits grenades nor stops the coin rows from selling.
        Assert.Equal(750, User.sInstance.GetGems());
    }

    [Fact]
    public void OptionsWindowMutesAndTheMusicMuteKeptAfterARestart()
    {
        Menu.Home();
        Ui_options options = UnityEngine.Object.FindObjectOfType(typeof(Ui_options)) as Ui_options;
        // The mute buttons take taps only while the options window is open.
        Assert.Empty(HostView.Targets("musicMute"));
        Game.Tap("toggle");
        Assert.True(options.window.activeSelf);
        Game.Tap("musicMute");
        Game.Tap("sfxMute");
        Assert.Equal("tex_music_off", Menu.Texture(options.muteMusic));
        Assert.Equal("tex_sound_off", Menu.Texture(options.sfxMusic));
        Assert.True(MusicTrackManager.sInstance.IsMute());
        Assert.True(So.und.IsMute());
        Game.Tap("toggle");
        Assert.False(options.window.activeSelf);

        Menu.Restart();
        options = UnityEngine.Object.FindObjectOfType(typeof(Ui_options)) as Ui_options;
        Assert.True(MusicTrackManager.sInstance.IsMute());
        // The music mute is restored at start and shows as zero volume on the menu track.
        Assert.Equal(0.0f, GameObject.Find("MusicTrackManager/Menu").audio.volume);
        Assert.Equal("tex_music_off", Menu.Texture(options.muteMusic));
        Game.Tap("toggle");
        Game.Tap("musicMute");
        Assert.False(MusicTrackManager.sInstance.IsMute());
        Assert.Equal("tex_music_on", Menu.Texture(options.muteMusic));
    }

    [Fact]
    public void OptionsLinksLeaderboardsAndHome()
    {
        Menu.Home();
        Game.Tap("toggle");
        List<string> urls = Menu.Urls(() =>
        {
            Game.Tap("email");
            Game.Tap("facebook");
            Game.Tap("googleplay");
        });
        // Three links, but only two URLs: the Google Play button opens none.
        Assert.Equal(2, urls.Count);
        Assert.StartsWith("mailto:", urls[0]);
        Assert.Contains("facebook.com", urls[1]);
        Assert.Equal(1, PlayerPrefs.GetInt("mistrt1"));
        // Without a sign-in the Google Play button neither signs in nor alerts.
        Assert.False(PlayGameServices.isSignedIn());
        Assert.Null(Menu.Alert());

        Game.Tap("shop");
        Game.Tap("home");
        Assert.Equal("GuiHome,GuiOptions", Menu.Screens());
        Assert.Null(GameObject.Find("ui_store(Clone)"));
        Assert.Single(HostView.Targets("stats"));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void StatsShowMostGemsAndTheLastRunAndItsButtonsWork()
    {
        Menu.Home();
        User.sInstance.SetMostGems(321);
        User.sInstance.ResetGameStats();
        User.sInstance.GetGameStats().IncrementScore(4567);
        User.sInstance.GetGameStats().IncrementInsects();
        Game.Tap("stats");
        Assert.Equal("GuiHome,GuiOptions,GuiStats", Menu.Screens());
        Assert.Equal("321", Game.Text("uiStats(Clone)/MostGems"));
        Assert.Equal("4567", Game.Text("uiStats(Clone)/Score"));
        Assert.Equal("1", Game.Text("uiStats(Clone)/Zombies"));
        Assert.Empty(HostView.Targets("restart"));
        // Opened from home, the stats screen has no restart button and no shop button of its own.
        Assert.Empty(HostView.Targets("shop").FindAll(b => b.transform.parent.name == "uiStats(Clone)"));

        List<string> urls = Menu.Urls(() =>
        {
            Game.Tap("website");
            Game.Tap("email");
        });
        Assert.Equal(2, urls.Count);
        Assert.Equal(1, PlayerPrefs.GetInt("mistrt2"));
        Game.Tap("sfxMute");
        Assert.True(So.und.IsMute());
        Game.Tap("googleplay");
        Game.Tap("home");
        Assert.Equal("GuiHome,GuiOptions", Menu.Screens());
        Game.Tap("stats");
        Game.Tap("exit");
        Assert.Equal("GuiHome,GuiOptions", Menu.Screens());
        Assert.Null(GameObject.Find("uiStats(Clone)"));
        Menu.NoScriptErrors();
    }

    [Fact]
    public void BackKeyShowsTheExitAlertNoResumesYesQuitsAndAnOpenAlertTakesIt()
    {
        Menu.Home();
        Game.Tap("Right");
        Game.Tap("unlock");
        // An open alert takes the back key: the alert stays and time is not paused.
        Host.Back();
        Assert.Equal("Purchase|How would you like to pay?|BUY for $0. 99|Cancel|BUY for 1000 coins", Menu.Alert());
        Assert.Equal(1.0f, Time.timeScale);
        Game.Answer("Cancel");
        Assert.Null(Menu.Alert());
        Assert.Equal(0, User.sInstance.GetItemCount("Character1"));
        Assert.Equal(2000, User.sInstance.GetGems());
        Game.Tap("shop");
        foreach (string answer in new[] { "No", "Yes" })
        {
            // When no alert is open, back asks whether to exit and stops time until it is
            // answered.
            Host.Back();
            Assert.Equal("Exit Game|Do you really want to close the game?|Yes|No", Menu.Alert());
            Assert.Equal(0.0f, Time.timeScale);
            Game.Answer(answer);
            if (answer == "No")
            {
                Assert.Equal(1.0f, Time.timeScale);
                Assert.False(Host.quitRequested);
                Game.Tap("help");
                Assert.NotNull(Game.Text("ui_store(Clone)/HelpPage"));
            }
        }
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void ShopVisitCompletesAQuestAndThreeRaiseTheLevel()
    {
        Menu.Home();
        Game.Tap("shop");
        Assert.Equal(1, PlayerPrefs.GetInt("mistrt0"));
        Assert.Equal("Visit the shop", Game.Text("ui_quest_display(Clone)/Description"));
        Assert.Equal("1", Game.Text("ui_quest_display(Clone)/Number"));
        Game.Tap("exit");
        // Gives the quest display time to go away.
        Host.Run(1.5f);
        Assert.Null(GameObject.Find("ui_quest_display(Clone)"));
        // A quest counts once: a second visit shows nothing.
        Game.Tap("shop");
        Assert.Null(GameObject.Find("ui_quest_display(Clone)"));
        Game.Tap("exit");

        Game.Tap("toggle");
        Game.Tap("facebook");
        // A second tap on the same link does not count again, so the level is still 1 after two
        // quests.
        Game.Tap("facebook");
        Assert.Equal(1, User.sInstance.GetLevel());
        Host.Run(2);
        Game.Tap("toggle");
        Game.Tap("stats");
        Game.Tap("website");
        Assert.Equal("Visit our website", Game.Text("ui_quest_display(Clone)/Description"));
        // The third quest of level 1 raises the level, doubles the multiplier and clears the
        // stored quest flags.
        Assert.Equal(2, User.sInstance.GetLevel());
        Assert.Equal(2, User.sInstance.GetMultiplier());
        Assert.False(PlayerPrefs.HasKey("mistrt0"));
        Host.Run(2);
        Assert.Equal("2", Game.Text("ui_levelup_display(Clone)/Popup/Multiplier"));
        // The new level has quests of its own: the first level's links count no more.
        Host.Run(0.5f);
        Game.Tap("website");
        Assert.Equal(2, User.sInstance.GetLevel());
        Assert.Null(GameObject.Find("ui_quest_display(Clone)"));

        Menu.Restart();
        Assert.Equal(2, User.sInstance.GetLevel());
        Assert.Equal(2, User.sInstance.GetMultiplier());
        Menu.NoScriptErrors();
    }

    [Fact]
    public void DeveloperPanelButtonsWork()
    {
        Menu.Home();
        DebugUI panel = UnityEngine.Object.FindObjectOfType(typeof(DebugUI)) as DebugUI;
        Host.Frame();
        Assert.Empty(Host.guiLabels);
        // The panel draws nothing while hidden.
        panel.isHidden = false;
        Host.Frame();
        Assert.Contains("Grenades: 200", Host.guiLabels);
        foreach (string button in new[] { "+10Cash", "+1000Coins", "Achieve 1" })
        {
            Host.ClickGui(button);
            // Each click is given 0.6 s before the next.
            Host.Run(0.6f);
        }
        Assert.Equal(10, User.sInstance.GetCash());
        Assert.Equal(3000, User.sInstance.GetGems());
        Assert.Equal(1, PlayerPrefs.GetInt("mistrt0"));
        // "Achieve 1" completes the first quest (mistrt0), after which the panel offers the next
        // one.
        Assert.DoesNotContain("[Achieve 1]", Host.guiLabels);
        Assert.Contains("[Achieve 2]", Host.guiLabels);

        // Resetting brings back the defaults: 0 Bones, 2000 coins and no quest done.
        Host.ClickGui("Reset All");
        Host.Run(0.6f);
        Assert.Equal(0, User.sInstance.GetCash());
        Assert.Equal(2000, User.sInstance.GetGems());
        Assert.Contains("[Achieve 1]", Host.guiLabels);
        Host.ClickGui("CLOSE");
        Host.Run(0.1f);
        Assert.True(panel.isHidden);
        Assert.Empty(Host.guiLabels);
        Menu.NoScriptErrors();
    }

    [Theory]
    [InlineData(1000, true)]
    [InlineData(999, false)]
    public void TheCoinsChoiceIsOfferedOnlyWhenAffordable(int coins, bool offered)
    {
        Menu.Home();
        User.sInstance.SetGems(coins);
        Game.Tap("Right");
        Game.Tap("unlock");
        // The coin choice is offered once the balance covers the 1000-coin price; 999 falls one
        // short.
        Assert.Equal(offered, Menu.Alert().Contains("BUY for 1000 coins"));
        Game.Answer("Cancel");
        Assert.Equal(0, User.sInstance.GetItemCount("Character1"));
        Assert.Equal(coins, User.sInstance.GetGems());
        Assert.Null(Menu.Alert());
    }

    [Fact]
    public void ShopRowsFollowTheBalanceAndAFullUpgradeTakesNoMoreTaps()
    {
        Menu.Home();
        User.sInstance.SetGems(400);
        Game.Tap("shop");
        Assert.Equal("buy_coins", Menu.Row("Donkey").buyCoinsButton.GetComponent<UiStoreSlotBuyPress>().uiButtonName);
        Menu.TapRow("25 Grenades", "BuyCoins");
        Assert.Equal(150, User.sInstance.GetGems());
        // The Donkey row's button name follows the balance. It is buy_coins at 400 and out_coins
        // at 400 - 250 = 150.
        Assert.Equal("out_coins", Menu.Row("Donkey").buyCoinsButton.GetComponent<UiStoreSlotBuyPress>().uiButtonName);
        Assert.Equal("1000", Menu.Shown(Menu.Row("Doc").priceCoins));
        User.sInstance.SetItemCount("Character1", 1);
        // The rows are not told when User is changed directly; this refreshes them.
        UiStoreSlot.UpdateAllSlots();
        Assert.Equal("Unlocked", Menu.Shown(Menu.Row("Doc").priceCoins));
        Assert.False(Menu.Row("Doc").buyCoinsButton.activeSelf);

        // One level below full, so a single tap fills it and must not raise an alert.
        User.sInstance.SetItemUpgrade("Bull", 4);
        User.sInstance.SetGems(4000);
        UiStoreSlot.UpdateAllSlots();
        Menu.TapRow("Bull Rush", "BuyCoins");
        Assert.Equal(5, User.sInstance.GetItemUpgrade("Bull"));
        Assert.False(Menu.Row("Bull Rush").buyCoinsButton.activeSelf || Menu.Row("Bull Rush").buyCashButton.activeSelf);
        Assert.Null(Menu.Alert());
        Menu.NoScriptErrors();
    }
}
