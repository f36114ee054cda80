/*
 * Drives the Menu scene end to end through host commands. Each test starts a fresh program through
 * Play, boots past PreRootObject to the landing screen, clicks or presses buttons and waits for
 * transitions. It then checks the current scene, the current menu, the screen dump, the engine
 * log, or the save as reloaded from disk. ToMenuWith writes an edited save before boot so the menu
 * reads it at start-up. Engine state is global, so each test depends on Play.Start resetting it
 * first.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Menu scene's jobs, run from the start through the host's commands.</summary>
public class MenuTests
{
    /// <summary>A fresh program whose save is edited before it boots to the landing screen.</summary>
    static void ToMenuWith(Action<GameSave> edit)
    {
        // Start resets statics, picks a new data folder and loads the first scene, but does not
        // boot yet. This gives the save edit a window before the menu reads the save.
        Play.Start();
        GameSaveContainer saves = GameSaveContainer.Load();
        edit(saves.ActiveSave());
        // The edit must reach disk before "send PreRootObject Go", because the boot loads the save
        // from disk and would not see an unsaved change.
        saves.Save();
        // These are the same boot commands as Play.ToMenu, without its check that the Menu scene
        // was reached.
        Play.Do("wait 1", "send PreRootObject Go", "wait 6");
    }

    /// <summary>
    /// Finds an object by its host path, such as "CampaignButton1/LockSprite", and returns its
    /// component of type T.
    /// </summary>
    static T Get<T>(string path) where T : Component
    {
        return Commands.Find(path).GetComponent<T>();
    }

    [Fact]
    public void LandingPlayGoesToTeamSelect()
    {
        Play.ToMenu();
        Play.Do("click PlayButton", "wait 4");
        Assert.Equal("SelectTeamScene", EngineRuntime.CurrentScene);
    }

    [Fact]
    public void MenuButtonsSwitchScreensSaveCampaignAndLevelAndBackReturns()
    {
        Play.ToMenu();
        Play.Do("click OverviewButton", "wait 3");
        Play.Do("press MenuButtonHandler Menu=LevelSelectScreen Campaign=1 Level=3", "wait 3");
        Assert.Contains("sprite LevelSelectBackgroundSprite: LevelCalendar_Calendar_Summer", Play.Screen());
        // Saved reloads the container from disk, so this checks what was persisted, not only what
        // is held in memory.
        Assert.Equal(("1", "3"), (Play.Saved().CurrentCampaign, Play.Saved().CurrentLevel));
        Play.Do("click BackButton", "wait 3");
        Assert.Equal("OverviewScreen", MenuManager.CurrentMenu);
        Assert.Contains("label MarbleSpentLabel: Marbles spent: 0", Play.Screen());
    }

    [Fact]
    public void WipeNeedsBothConfirmationsThenReloadsTheMenuWithAFreshSave()
    {
        Play.ToMenu();
        Play.Do("press LandingPageButtonHandler Tag=unlockall");
        // The first reset is refused at the first alert and the second is refused at the second
        // alert. The unlocked save surviving both shows that each confirmation is needed.
        Play.Do("click ResetButton", "alert No", "wait 1");
        Play.Do("click ResetButton", "alert \"Yes, delete it!\"", "alert No", "wait 1");
        Assert.Equal(87, Play.Saved().LastLevelUnlocked);
        // The old manager is kept so the test can later prove that the final wipe reloaded the
        // scene rather than editing the save in place.
        GameObject oldManager = GameObject.Find("MenuManager");
        // The longer wait gives the scene reload time to finish.
        Play.Do("click ResetButton", "alert \"Yes, delete it!\"", "alert \"Yes, I'm sure!\"", "wait 6");
        // Compared with == so the engine's own object equality decides whether the old manager is
        // gone.
        Assert.True(oldManager == null);
        // The new manager's in-memory save and the save on disk are both checked, so a wipe that
        // reaches only one of them fails.
        Assert.Equal(0, GameObject.Find("MenuManager").GetComponent<MenuManager>().GameSaveContainer.ActiveSave().LastLevelUnlocked);
        Assert.Equal(0, Play.Saved().LastLevelUnlocked);
        Assert.Contains("sprite MusicButton: Music_on", Play.Screen());
    }

    [Fact]
    public void UnlockAllGrantsLevelsCurrencyMedalsAndFreeUpgrades()
    {
        Play.ToMenu();
        Play.Do("press LandingPageButtonHandler Tag=unlockall");
        GameSave save = Play.Saved();
        Assert.Equal((87, 9000, 90), (save.LastLevelUnlocked, save.Marbles, save.MegaMarbles));
        Assert.True(save.HasMedal(86, 0) && !save.HasMedal(87, 0));
        Assert.True(save.HasUpgrade("Upgrade_Perk_Extra_Slot0") && !save.HasUpgrade("Upgrade_Player_Sword0"));
    }

    [Fact]
    public void GiftizButtonShowsItsStateAndClicks()
    {
        Play.Start();
        // Set after Start, because Start resets statics, and before boot, so the menu sees the
        // Redeemable state when it builds the button.
        GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Redeemable;
        Play.Do("wait 1", "send PreRootObject Go", "wait 6", "click GiftizButton");
        Assert.Contains("sprite GiftizButton: giftiz_logo_badge", Play.Screen());
        Assert.Contains("GiftizBinding: buttonClicked", EngineRuntime.Log);
    }

    [Fact]
    public void VolumeTogglesPersistAndApplyAtTheNextStart()
    {
        Play.ToMenu();
        // SFX is toggled twice and ends back on. Only Music should come back off after the
        // restart.
        Play.Do("click MusicButton", "click SFXButton", "click SFXButton");
        Assert.Contains("sprite MusicButton: Music_off", Play.Screen());
        // keepData reuses the same data folder, so the second start reads the settings the clicks
        // saved.
        Play.ToMenu(keepData: true);
        Assert.Contains("AudioController: SetCategoryVolume Music 0", EngineRuntime.Log);
        // The SFX category must not be muted at start-up, since it was toggled back on.
        Assert.DoesNotContain("AudioController: SetCategoryVolume SFX 0", EngineRuntime.Log);
        Assert.Contains("sprite MusicButton: Music_off", Play.Screen());
        Assert.Contains("sprite SFXButton: SFX_on", Play.Screen());
    }

    [Fact]
    public void OverviewShowsBalancesAndWhatWasSpent()
    {
        // Three upgrades are bought on top of the balances. The spent totals asserted below, 65
        // marbles and 5 mega marbles, come from the game's own prices for those upgrades.
        ToMenuWith(save =>
        {
            save.Marbles = 7;
            save.MegaMarbles = 2;
            save.AddUpgrade("Upgrade_Player_Sword0");
            save.AddUpgrade("Upgrade_Castle_lvl2");
            save.AddUpgrade("Unlock_HeavyCalvary");
        });
        Play.Do("click OverviewButton", "wait 3");
        var screen = Play.Screen();
        Assert.Contains("label MarbleLabel: 7", screen);
        Assert.Contains("label MegaMarbleLabel: 2", screen);
        Assert.Contains("label MarbleSpentLabel: Marbles spent: 65", screen);
        Assert.Contains("label MegaMarbleSpentLabel: Mega Marbles spent: 5", screen);
    }

    [Fact]
    public void CampaignSelectUnlocksFromProgressAnimatesTheNewOneAndSavesIt()
    {
        // The save has progress up to level 30 and three medals on levels 0 and 5. The first
        // campaign's labels are therefore expected as 2 days and 3 medals, and the second
        // campaign's as empty.
        ToMenuWith(save =>
        {
            save.LastLevelUnlocked = 30;
            save.AddCampaign("0");
            save.AddMedal(0, 0);
            save.AddMedal(0, 2);
            save.AddMedal(5, 0);
        });
        Play.Do("click CampaignsButton", "wait 2");
        // Opening the screen alone is expected to unlock campaign "1" and save it, because
        // progress has reached it.
        Assert.True(Play.Saved().HasCampaign("1"));
        // Right after the screen opens, the lock is still fully opaque and the info panel is at
        // zero scale. After four more seconds the unlock animation has finished.
        Assert.Equal(1f, Get<UISprite>("CampaignButton1/LockSprite").alpha);
        Assert.Equal(Vector3.zero, Commands.Find("CampaignButton1/InfoPanel").transform.localScale);
        Play.Do("wait 4");
        Assert.Equal(0f, Get<UISprite>("CampaignButton1/LockSprite").alpha);
        Assert.True(Get<MenuButtonHandler>("CampaignButton1/Button").Active);
        Assert.False(Get<MenuButtonHandler>("CampaignButton2/Button").Active);
        // "sLabel:" matches both DaysLabel and MedalsLabel. The list keeps screen order, one pair
        // per campaign.
        var labels = Play.Screen().Where(l => l.Contains("sLabel:")).ToList();
        Assert.Equal(new[] { "label DaysLabel: 2/28", "label MedalsLabel: 3/84", "label DaysLabel: 0/28", "label MedalsLabel: 0/84" }, labels);
    }

    [Fact]
    public void LevelCalendarShowsLocksMedalsAndBossDaysAndOpensThePopup()
    {
        // Level 7 is the last unlocked, so level 8 should show as locked. Level 0 holds two medals
        // and a high score for the popup.
        ToMenuWith(save =>
        {
            save.LastLevelUnlocked = 7;
            save.AddMedal(0, 0);
            save.AddMedal(0, 1);
            save.AddMedal(6, 0);
            save.SetHighScore(0, 1234);
        });
        Play.Do("press MenuButtonHandler Menu=LevelSelectScreen", "wait 3");
        Assert.Equal("LevelCalendar_LevelIcon_3", Get<UISprite>("LevelButton0/Image Button/Background").spriteName);
        Assert.Equal("LevelCalendar_Character_Boss2", Get<UISprite>("LevelButton6/PlayerSprite").spriteName);
        Assert.Equal("LevelCalendar_Character_Boss0", Get<UISprite>("LevelButton13/PlayerSprite").spriteName);
        // Level 8 lies past the last unlocked level, so its background is hidden. Clicking it
        // below must open no popup.
        Assert.Equal(0f, Get<UISprite>("LevelButton8/Image Button/Background").alpha);

        Play.Do("click LevelButton8/Image Button", "wait 2");
        Assert.DoesNotContain(Play.Screen(), l => l.StartsWith("label TitleLabel"));
        Play.Do("click LevelButton0/Image Button", "wait 2");
        var screen = Play.Screen();
        Assert.Contains("label TitleLabel: SPRING DAY 1", screen);
        Assert.Contains("label HighScoreLabel: 1234", screen);
        Assert.Contains("sprite MedalSprite: LevelCalendar_Popup_LevelIcon_3", screen);
        Assert.Contains("sprite AchievementBar1: AchievementBar1_on", screen);
        // While the popup is open, other level buttons are inactive. Closing the popup makes them
        // active again.
        Assert.False(Get<MenuButtonHandler>("LevelButton1/Image Button").Active);

        Play.Do("click CloseButton", "wait 2");
        Assert.DoesNotContain(Play.Screen(), l => l.StartsWith("label TitleLabel"));
        Assert.True(Get<MenuButtonHandler>("LevelButton1/Image Button").Active);
    }

    [Fact]
    public void PopupPlayGoesToTheFirstLevelThenToTeamSelect()
    {
        Play.ToMenu();
        // The first level goes straight to LevelScene, while a later level goes through team
        // selection.
        Play.Do("press MenuButtonHandler Menu=LevelSelectScreen", "wait 3", "click LevelButton0/Image Button", "wait 2");
        Play.Do("click PlayButton", "wait 5");
        Assert.Equal("LevelScene", EngineRuntime.CurrentScene);

        // ToMenuWith restarts the whole program, so this half does not depend on the first half.
        ToMenuWith(save => save.LastLevelUnlocked = 1);
        Play.Do("press MenuButtonHandler Menu=LevelSelectScreen", "wait 3", "click LevelButton1/Image Button", "wait 2");
        Play.Do("click PlayButton", "wait 5");
        Assert.Equal("SelectTeamScene", EngineRuntime.CurrentScene);
    }

    [Fact]
    public void CreditsScrollAfterTheScreenComesIn()
    {
        Play.ToMenu();
        Play.Do("click CreditsButton", "wait 2");
        Transform panel = Commands.Find("CreditsScreen/Panel").transform;
        // After two seconds the screen has come in but the credits have not moved yet. Two seconds
        // later they have scrolled up by 30 to 80 units.
        Assert.Equal(0f, panel.localPosition.y);
        Play.Do("wait 2");
        Assert.InRange(panel.localPosition.y, 30f, 80f);
    }

    [Fact]
    public void MenuLoadsAreThrottledForHalfASecondAndIgnoredWhileAScreenIsBusy()
    {
        Play.ToMenu();
        // The Credits click comes within half a second of the Overview click, so it is ignored.
        Play.Do("click OverviewButton", "click CreditsButton", "wait 3");
        Assert.Equal("OverviewScreen", MenuManager.CurrentMenu);

        // A busy screen blocks the load entirely. Neither the menu changes nor Campaign=2 is
        // saved.
        GameObject.Find("StoreScreen").GetComponent<MenuScreen>().IsBusy = true;
        Play.Do("press MenuButtonHandler Menu=CreditsScreen Campaign=2", "wait 3");
        Assert.Equal("OverviewScreen", MenuManager.CurrentMenu);
        Assert.Equal("0", Play.Saved().CurrentCampaign);
    }
}
