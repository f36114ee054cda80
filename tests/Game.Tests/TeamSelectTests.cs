/*
 * Boots a fresh program with a save prepared by ToTeamSelect and enters the team select scene
 * through the landing screen's Play. It then clicks through the unit and perk pages, checking
 * sprites, screen labels and the saved team and perks. The last two tests instead load the loadout
 * and story scenes through SceneLoader from the menu. Get is the shared lookup of a component on a
 * host object found by path.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The team select, loadout and story scenes' jobs, run from the start through the host's commands.</summary>
public class TeamSelectTests
{
    /// <summary>A fresh program whose save is edited, booted to the landing screen and its Play.</summary>
    static void ToTeamSelect(Action<GameSave> edit, params string[] upgrades)
    {
        Play.Start();
        GameSaveContainer saves = GameSaveContainer.Load();
        GameSave save = saves.ActiveSave();
        // Every test starts with level 5 unlocked, the peon, one friend slot, and the upgrades
        // passed in.
        save.LastLevelUnlocked = 5;
        foreach (string upgrade in upgrades.Concat(new[] { "Unlock_Peon", "Upgrade_Friend_Extra_Slot0" }))
        {
            save.AddUpgrade(upgrade);
        }
        // The edit runs after those upgrades are added, so it can put an owned unit on the team.
        edit(save);
        saves.Save();
        Play.Do("wait 1", "send PreRootObject Go", "wait 6", "click PlayButton", "wait 5");
        // The test fails here if Play did not reach the team select scene, before any page is
        // checked.
        Assert.Equal("SelectTeamScene", EngineRuntime.CurrentScene);
    }

    static T Get<T>(string path) where T : Component
    {
        return Commands.Find(path).GetComponent<T>();
    }

    [Fact]
    public void ListsTheSavesUnitsAndPerksAndTheLevelsFoesAndWeatherThenAnAddedUnitIsSaved()
    {
        ToTeamSelect(save => save.CurrentLevel = "11", "Unlock_Knight", "Upgrade_Perk_Extra_Slot0");
        var screen = Play.Screen();
        // Owned units come first, in this order, then the owned perk; with two units owned there
        // is no third unit button.
        Assert.Equal(new[] { "peon_button", "knight_button", "special_slash_button" },
            new[] { "UnitButton0", "UnitButton1", "SpecialAttackButton0" }.Select(b => Get<UISprite>(b + "/Background").spriteName));
        Assert.Null(Commands.Find("UnitButton2"));
        // For level "11", the incoming foes are listed in this order, followed by night and rain
        // forecasts and a count of three enemies.
        Assert.Equal(new[] { "Incoming_Knight", "Incoming_Peon", "Incoming_Pikeman" }, screen.Where(l => l.Contains("Incoming")).Select(l => l.Split(": ")[1]));
        Assert.Contains("sprite ForecastSprite0: night_weather_icon", screen);
        Assert.Contains("sprite ForecastSprite1: rain_weather_icon", screen);
        Assert.Contains("label EnemyCountLabel: 3", screen);

        // Clicking the knight puts it on the team, both in the save and in the first team slot,
        // and the unit display names it.
        Play.Do("click UnitButton1", "wait 1");
        Assert.Equal(new[] { GroundUnitType.Knight }, Play.Saved().GetTeam());
        Assert.Equal("knight_button", Get<UISprite>("SelectedTeamSprite0/Image Button/Background").spriteName);
        Assert.Contains("label UnitDisplay_NameLabel: Knight", Play.Screen());
    }

    [Fact]
    public void AFullTeamRefusesOneMore()
    {
        ToTeamSelect(save => { }, "Unlock_Knight");
        // With only the first friend slot owned, there is a single team slot.
        Assert.Null(Commands.Find("SelectedTeamSprite1"));
        // The knight's click comes while the slot already holds the peon, and it is refused.
        Play.Do("click UnitButton0", "click UnitButton1", "wait 1");
        Assert.Equal(new[] { GroundUnitType.Peon }, Play.Saved().GetTeam());
        Assert.Equal("peon_button", Get<UISprite>("SelectedTeamSprite0/Image Button/Background").spriteName);
    }

    [Fact]
    public void RemovingAUnitFreesItsSlot()
    {
        ToTeamSelect(save => save.AddUnitToTeam(GroundUnitType.Peon));
        Play.Do("click SelectedTeamSprite0/Image Button", "wait 1");
        // An emptied team reads back as null, not as an empty array, and the slot shows its empty
        // sprite.
        Assert.Null(Play.Saved().GetTeam());
        Assert.Equal("unit_empty_button", Get<UISprite>("SelectedTeamSprite0/Image Button/Background").spriteName);
        // Once the team is empty, no unit is displayed, and the peon's button can fill the slot
        // again.
        Assert.DoesNotContain(Play.Screen(), l => l.StartsWith("label UnitDisplay_"));
        Play.Do("click UnitButton0", "wait 1");
        Assert.Equal(new[] { GroundUnitType.Peon }, Play.Saved().GetTeam());
    }

    [Fact]
    public void ThePerkPageAddsAndRemovesPerksAndTheTeamPageDoesNot()
    {
        ToTeamSelect(save => save.AddUnitToTeam(GroundUnitType.Peon), "Upgrade_Perk_Extra_Slot0", "Upgrade_Special_Melee_Special_0");
        // Perks are added only from the perk page, which is reached through the swapper button.
        Play.Do("click SelectSpecialAttacksSwapperButton", "wait 2", "click SpecialAttackButton0", "wait 1");
        Assert.Contains("label TopLabel: PERKS", Play.Screen());
        Assert.Equal(new[] { SpecialAttackType.Melee_Special_0 }, Play.Saved().GetSpecialAttacks());
        Assert.Equal("special_slash_button", Get<UISprite>("SelectedSpecialAttackSprite0/Image Button/Background").spriteName);

        // On the team page, a click on the perk slot leaves the perk in place; back on the perk
        // page, the same click removes it and the slot shows the empty perk sprite.
        Play.Do("click SelectUnitsSwapperButton", "wait 2", "click SelectedSpecialAttackSprite0/Image Button");
        Assert.Contains("label TopLabel: TEAM", Play.Screen());
        Assert.NotNull(Play.Saved().GetSpecialAttacks());
        Play.Do("click SelectSpecialAttacksSwapperButton", "wait 2", "click SelectedSpecialAttackSprite0/Image Button", "wait 1");
        Assert.Null(Play.Saved().GetSpecialAttacks());
        Assert.Equal("perk_empty_button", Get<UISprite>("SelectedSpecialAttackSprite0/Image Button/Background").spriteName);
    }

    [Fact]
    public void NextNeedsATeamGoesThroughThePerkPageAndLoadsTheLevel()
    {
        ToTeamSelect(save => { }, "Upgrade_Perk_Extra_Slot0", "Upgrade_Special_Melee_Special_0");
        // Next with no unit shows the error popup and stays on the team page.
        Play.Do("click NextButton", "wait 1");
        Assert.False(Get<MenuItemAnimator>("ErrorPopup").hidden);
        Assert.Contains("label TopLabel: TEAM", Play.Screen());

        // With a unit on the team, Next goes to the perk page first, and a second Next loads the
        // level.
        Play.Do("click UnitButton0", "click NextButton", "wait 1");
        Assert.Contains("label TopLabel: PERKS", Play.Screen());
        Play.Do("click NextButton", "wait 5");
        Assert.Equal("LevelScene", EngineRuntime.CurrentScene);
    }

    [Fact]
    public void BackOpensTheCalendarWhoseDayPlayReturnsAndUpgradesOpensTheUpgradeScreen()
    {
        ToTeamSelect(save => { });
        // Back leads to the calendar in the Menu scene.
        Play.Do("click BackButton", "wait 5");
        Assert.Equal(("Menu", "LevelSelectScreen"), (EngineRuntime.CurrentScene, MenuManager.CurrentMenu));
        // LevelButton2 is spring day 3, and Play from there returns to team select for it.
        Play.Do("click LevelButton2/Image Button", "wait 2", "click PlayButton", "wait 5");
        Assert.Equal("SelectTeamScene", EngineRuntime.CurrentScene);
        Assert.Contains("label LevelTitleLabel: Spring day 3", Play.Screen());

        // The upgrades button opens the upgrade screen in the Menu scene, where the fresh save
        // shows 0 marbles.
        Play.Do("click UpgradesButton", "wait 5");
        Assert.Equal(("Menu", "UpgradeScreen"), (EngineRuntime.CurrentScene, MenuManager.CurrentMenu));
        Assert.Contains("label MarbleLabel: 0", Play.Screen());
    }

    [Fact]
    public void TheLoadoutSavesItsSelectionOnContinueFromThePerkPageAndLoadsTheLevel()
    {
        Play.ToMenu();
        Play.Do("send SceneLoader LoadScene LoadoutScene", "wait 6");
        Play.Do("click UnitSelectButtonContainer/Button1/Image Button", "click UnitSelectButtonContainer/Button0/Image Button",
            "click UnitSelectButtonContainer/Button6/Image Button", "click UnitButtonContainer/Button0/Image Button");
        Assert.Equal("friend_peon_button", Get<UISprite>("UnitButtonContainer/Button0/UnitSprite").spriteName);
        // Going to the perk page, back, and on again does not write SelectedUnits to the save.
        Play.Do("click ContinueButton", "wait 2", "click BackButton", "wait 2", "click ContinueButton", "wait 2");
        Assert.False(Play.Saved().Data.ContainsKey("SelectedUnits"));

        Play.Do("click SpecialAttackSelectButtonContainer/Button3/Image Button", "click SpecialAttackSelectButtonContainer/Button0/Image Button",
            "click SpecialAttackSelectButtonContainer/Button4/Image Button", "click ContinueButton", "wait 1");
        // Continuing from the perk page writes both selections into the save's data as
        // comma-separated names.
        Assert.Equal(("Peon,Gunner", "Melee_Special_0,Castle_Heal"), (Play.Saved().Data["SelectedUnits"], Play.Saved().Data["SelectedSpecialAttacks"]));
        Play.Do("wait 5");
        Assert.Equal("LevelScene", EngineRuntime.CurrentScene);
    }

    [Fact]
    public void TheStoryShowsItsPanelsInTurnThenLoadsTheLevel()
    {
        Play.ToMenu();
        Play.Do("send SceneLoader LoadScene StoryScene", "wait 3");
        Assert.Equal("StoryScene", EngineRuntime.CurrentScene);
        // Reads each panel's local x, rounded to a whole number.
        Func<float[]> xs = () => Enumerable.Range(0, 3).Select(i => (float)Math.Round(Commands.Find("StoryPanel" + i).transform.localPosition.x)).ToArray();
        Play.Do("wait 2");
        // Each panel slides from 0 to -3 when its turn comes, then on to -6 when the next panel
        // comes in.
        Assert.Equal(new[] { -3f, 0f, 0f }, xs());
        Play.Do("wait 3.5");
        Assert.Equal(new[] { -6f, -3f, 0f }, xs());
        Play.Do("wait 4");
        Assert.Equal(new[] { -6f, -6f, -3f }, xs());
        // After the last panel, the level scene loads.
        Play.Do("wait 6");
        Assert.Equal("LevelScene", EngineRuntime.CurrentScene);
    }
}
