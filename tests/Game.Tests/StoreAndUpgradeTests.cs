/*
 * Boots a fresh program with a save edited beforehand, then drives the store and upgrade screens
 * by clicks. After each step it checks the screen lines, the saved state and the player prefs.
 * ToScreen holds the shared boot path. Upgrades, ClickTab and ClickCard look up the live
 * UpgradeScreen on each call, so they see the buttons the screen has at that moment. An unpaid
 * purchase ends in an alert and changes nothing. The last test instantiates the Upgrades config
 * prefab directly to check its availability, spending, free-unlock and new-flag rules without any
 * screen.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The store and upgrade screens' jobs, run from the start, and the Upgrades rules they rest on.</summary>
public class StoreAndUpgradeTests
{
    /// <summary>A fresh program with an edited save, booted to the menu, on the named screen.</summary>
    static void ToScreen(string menu, Action<GameSave> edit = null)
    {
        Play.Start();
        GameSaveContainer saves = GameSaveContainer.Load();
        edit?.Invoke(saves.ActiveSave());
        saves.Save();
        // The store is opened from its own button on the landing screen; every other screen is
        // reached by pressing a MenuButtonHandler with that menu's name.
        string open = menu == "StoreScreen" ? "click StoreButton" : "press MenuButtonHandler Menu=" + menu;
        // One second, then PreRootObject is told to go, and six seconds let the menu come up
        // before the screen is opened.
        Play.Do("wait 1", "send PreRootObject Go", "wait 6", open, "wait 3");
    }

    static UpgradeScreen Upgrades => GameObject.Find("UpgradeScreen").GetComponent<UpgradeScreen>();

    static void ClickTab(UpgradeScreen_ItemButtonType type, GroundUnitType unit = GroundUnitType.None)
    {
        // First throws if no tab matches, so a missing tab fails the test here; unit tabs are told
        // apart by GroundUnitType, and the other tabs use None.
        var tab = Upgrades.ItemButtons.First(b => b.ItemButtonType == type && b.GroundUnitType == unit);
        Play.Do("click " + tab.name + "/Button", "wait 2");
    }

    static void ClickCard(string id)
    {
        // Cards are found by their upgrade id and clicked through their child Button.
        Play.Do("click " + Upgrades.UpgradeButtons.First(b => b.UpgradeID == id).name + "/Button", "wait 3");
    }

    [Fact]
    public void StoreListsSixPacksAndAnUnpaidBuyChangesNothing()
    {
        ToScreen("StoreScreen");
        var screen = Play.Screen();
        // There are six packs, each showing "-.--" in place of a price.
        Assert.Equal(6, screen.Count(l => l == "label CostLabel: -.--"));
        Assert.Contains("label InfoLabel: 250000", screen);
        Assert.Contains("sprite ItemSprite: store_bag_s_megamarble", screen);
        Assert.Contains("sprite ItemSprite: store_bag_l_marble", screen);

        // An unpaid buy puts a failure alert on the last screen line and leaves marbles, mega
        // marbles and the purchase pref as they were; afterwards the store is no longer busy.
        Play.Do("click ItemButton3/Button", "wait 2");
        Assert.StartsWith("alert In-app purchase failed: Failed to purchase an in-app purchase!", Play.Screen().Last());
        Assert.Equal((0, 0), (Play.Saved().Marbles, Play.Saved().MegaMarbles));
        Assert.Equal("", PlayerPrefs.GetString("DidPurchaseIAP"));
        Assert.False(GameObject.Find("StoreScreen").GetComponent<StoreScreen>().IsBusy);
    }

    [Fact]
    public void ATestPaidPackAddsItsMegaMarblesOnce()
    {
        ToScreen("StoreScreen");
        // Only the next purchase is paid; the second click below fails again, so the pack's 500 is
        // added once.
        GoogleIAB.PayNextPurchase();
        Play.Do("click ItemButton1/Button", "wait 3");
        Assert.Equal(500, Play.Saved().MegaMarbles);
        Assert.Equal("true", PlayerPrefs.GetString("DidPurchaseIAP"));
        Assert.Contains("label MegaMarbleLabel: 500", Play.Screen());

        // The store is left and reopened before the second attempt.
        Play.Do("click BackButton", "wait 3", "click StoreButton", "wait 3");
        Play.Do("click ItemButton1/Button", "wait 3");
        Assert.StartsWith("alert In-app purchase failed", Play.Screen().Last());
        Assert.Equal((0, 500), (Play.Saved().Marbles, Play.Saved().MegaMarbles));
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void TutorialSwordBoughtWithEnoughMarblesIsOwnedAndPaidThenTheCalendarOpens()
    {
        ToScreen("UpgradeScreen", save => save.Marbles = 20);
        // While the sword is not owned, the screen is in its tutorial: back and store are hidden
        // and the popup is at full scale.
        Assert.True(Upgrades.BackButton.hidden && Upgrades.StoreButton.hidden);
        Assert.Equal(Vector3.one, Upgrades.TutorialPopup.localScale);
        ClickCard("Upgrade_Player_Sword0");
        Assert.True(Play.Saved().HasUpgrade("Upgrade_Player_Sword0"));
        // The sword takes 15 of the 20 marbles, leaving 5, and the calendar opens after the
        // purchase.
        Assert.Equal(5, Play.Saved().Marbles);
        Assert.Equal("LevelSelectScreen", MenuManager.CurrentMenu);
    }

    [Fact]
    public void TooFewMarblesLeavesTheSaveAsItWasAndOpensTheStorePopupWhoseBuyIsUnpaid()
    {
        ToScreen("UpgradeScreen", save => save.Marbles = 10);
        // The save file is read before the click so its whole text can be compared afterwards.
        string file = Path.Combine(Play.DataDir, "GameSaves.xml");
        string before = File.ReadAllText(file);
        ClickCard("Upgrade_Player_Sword0");
        Assert.True(Upgrades.StorePopupIsActive);
        Assert.Contains("label TitleLabel: NOT ENOUGH MARBLES!", Play.Screen());
        // 10 marbles are fewer than the sword's 15, so the store popup opens instead of the
        // purchase.
        Assert.Contains("label ValueLabel: +10000", Play.Screen());

        Play.Do("click StorePopup/BuyButton", "wait 2");
        Assert.StartsWith("alert In-app purchase failed", Play.Screen().Last());
        Assert.False(Upgrades.StorePopupIsActive);
        // The failed buy closes the popup, and the file's text on disk is unchanged.
        Assert.Equal(before, File.ReadAllText(file));
    }

    [Fact]
    public void AConsumablePerkAddsItsCountAndIsNotOfferedWhileStocked()
    {
        ToScreen("UpgradeScreen", save => { save.LastLevelUnlocked = 12; save.Marbles = 100; });
        ClickTab(UpgradeScreen_ItemButtonType.Purchase);
        ClickCard("Upgrade_Special_Castle_Heal");
        GameSave saved = Play.Saved();
        // Castle_Heal is bought as a count of 3 for 40 marbles (100 down to 60) and is not kept as
        // an owned upgrade; while any are held, its card is left out.
        Assert.Equal((3, 60), (saved.GetSpecialAttackCount(SpecialAttackType.Castle_Heal), saved.Marbles));
        Assert.False(saved.HasUpgrade("Upgrade_Special_Castle_Heal"));
        Assert.DoesNotContain(Upgrades.UpgradeButtons, b => b.UpgradeID == "Upgrade_Special_Castle_Heal");
    }

    [Fact]
    public void LevelUpPanelsShowTheNextLevelsStatsAndBuyFromThePanel()
    {
        ToScreen("UpgradeScreen", save => { save.LastLevelUnlocked = 12; save.Marbles = 100; });
        // The castle panel shows the current health of 1000 and the next level's 1500.
        Assert.Contains("label HealthLabelStart: 1000", Play.Screen());
        Assert.Contains("label HealthLabelFinish: 1500", Play.Screen());
        // Buying from the panel's image button takes lvl2 for 50 marbles; the panel then shows the
        // level after that, at 2000.
        Play.Do("click CastleInfoPanel/ImageButton", "wait 3");
        Assert.True(Play.Saved().HasUpgrade("Upgrade_Castle_lvl2"));
        Assert.Equal(50, Play.Saved().Marbles);
        Assert.Contains("label HealthLabelFinish: 2000", Play.Screen());

        ClickTab(UpgradeScreen_ItemButtonType.Unit, GroundUnitType.Player);
        var screen = Play.Screen();
        // The player's unit tab shows its next level, lvl2: health from 200 to 250, and damage to
        // 25.
        Assert.Contains("label HealthLabelStart: 200", screen);
        Assert.Contains("label HealthLabelFinish: 250", screen);
        Assert.Contains("label DamageLabelFinish: 25", screen);
        Assert.Equal("Upgrade_Player_lvl2", Upgrades.UnitInfoPanel.ButtonHandler.UpgradeID);
    }

    [Fact]
    public void TabsPerCastleRecruitPerksAndOwnedUnitsFreeUpgradesUnlockAndATabClearsItsNewFlag()
    {
        ToScreen("UpgradeScreen", save =>
        {
            save.LastLevelUnlocked = 9;
            save.AddUpgrade("Unlock_Knight");
            save.AddNewUpgradeFlag(GroundUnitType.Knight, SpecialAttackType.None, false);
        });
        var tabs = Upgrades.ItemButtons.Select(b => b.ItemButtonType + ":" + b.GroundUnitType);
        // Tabs come in this order: tower, recruitment, purchase, then the player, then one tab per
        // owned unit; the peon's tab appears because opening the screen grants Unlock_Peon and the
        // first friend slot for free.
        Assert.Equal(new[] { "Tower:None", "Recruitment:None", "Purchase:None", "Unit:Player", "Unit:Peon", "Unit:Knight" }, tabs);
        Assert.True(Play.Saved().HasUpgrade("Unlock_Peon") && Play.Saved().HasUpgrade("Upgrade_Friend_Extra_Slot0"));
        // Index 5 is the knight tab; its overlay at full alpha marks the new flag set in the save
        // above.
        Assert.Equal(1f, Upgrades.ItemButtons[5].NewSpriteOverlay.alpha);

        ClickTab(UpgradeScreen_ItemButtonType.Unit, GroundUnitType.Knight);
        // Opening that tab clears the flag in the save, and its panel offers knight level 2.
        Assert.False(Play.Saved().GetNewUpgradeFlag(GroundUnitType.Knight, SpecialAttackType.None, false));
        Assert.Equal("Upgrade_FriendKnight_lvl2", Upgrades.UnitInfoPanel.ButtonHandler.UpgradeID);
    }

    [Fact]
    public void AMaxedHealerShowsItsHealEffectAndTheNextUnitPanelShowsItsBuyTextDetailAndIcon()
    {
        ToScreen("UpgradeScreen", save =>
        {
            save.LastLevelUnlocked = 60;
            foreach (string id in new[] { "Unlock_Healer", "Upgrade_FriendHealer_lvl2", "Upgrade_FriendHealer_lvl3" })
                save.AddUpgrade(id);
        });
        ClickTab(UpgradeScreen_ItemButtonType.Unit, GroundUnitType.Healer);
        // The maxed healer's panel shows 30 in its damage finish label.
        Assert.Contains("label DamageLabelFinish: 30", Play.Screen());

        ClickTab(UpgradeScreen_ItemButtonType.Unit, GroundUnitType.Player);
        var panel = Upgrades.UnitInfoPanel;
        // The player panel then shows its buy label, left label and marble sprite, all at full
        // alpha.
        Assert.Equal((1f, 1f, 1f), (panel.BuyLabel.alpha, panel.LeftLabel.alpha, panel.MarbleSprite.alpha));
    }

    [Fact]
    public void UpgradesRulesLevelPrerequisiteSpendingFreeUnlocksAndNewFlags()
    {
        Play.Start();
        // The prefab is instantiated straight from Resources, and the rules below run against a
        // save that this test never writes to disk.
        var upgrades = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Config/Upgrades/Upgrades"))).GetComponent<Upgrades>();
        GameSaveContainer saves = GameSaveContainer.Load();
        GameSave save = saves.ActiveSave();
        save.LastLevelUnlocked = 12;

        // With level 12 unlocked, castle level 2 is offered but level 3 is not, and neither is the
        // fourth friend slot.
        var castle = upgrades.GetAvailableUpgradesFor(GroundUnitType.None, SpecialAttackType.None, saves, true).Select(u => u.IDTag).ToList();
        Assert.Contains("Upgrade_Castle_lvl2", castle);
        Assert.DoesNotContain("Upgrade_Castle_lvl3", castle);
        Assert.DoesNotContain("Upgrade_Friend_Extra_Slot3", castle);
        save.AddUpgrade("Upgrade_Castle_lvl2");
        save.AddUpgrade("Unlock_HeavyCalvary");
        // Once lvl2 is owned, the castle's next level upgrade is lvl3.
        Assert.Equal("Upgrade_Castle_lvl3", upgrades.GetAvailableLevelUpgradeForCastle(saves).IDTag);
        // Spending is summed over owned upgrades: 50 marbles and 5 mega marbles after castle lvl2
        // and the heavy cavalry unlock are added.
        Assert.Equal((50, 5), (upgrades.GetMarblesSpent(saves), upgrades.GetMegaMarblesSpent(saves)));

        // The free unlocks add the peon and the first melee special but not the knight.
        upgrades.UnlockFreeUpgrades(saves);
        Assert.True(save.HasUpgrade("Unlock_Peon") && save.HasUpgrade("Upgrade_Special_Melee_Special_0"));
        Assert.False(save.HasUpgrade("Unlock_Knight"));

        // The unlock is lowered to 3 before flagging, so the flags checked below follow from that
        // level.
        save.LastLevelUnlocked = 3;
        upgrades.FlagNewUpgrades(saves);
        Assert.True(save.GetNewUpgradeFlag(GroundUnitType.Knight, SpecialAttackType.None, true));
        Assert.True(save.GetNewUpgradeFlag(GroundUnitType.Player, SpecialAttackType.None, false));
        Assert.False(save.GetNewUpgradeCardFlag("Unlock_Gunner"));
        // Four upgrades count as newly available.
        Assert.Equal(4, upgrades.GetTotalNewlyAvailableUpgrades(saves));
    }
}
