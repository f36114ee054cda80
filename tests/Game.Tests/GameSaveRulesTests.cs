/*
 * Checks GameSave's rules for team and perk slots, the sorted upgrade list, levels read from
 * upgrade IDs, and medal and high-score totals. One test owns every upgrade in the game's data to
 * check the top levels and slot counts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSaveRulesTests
{
    [Fact]
    public void TeamAndPerkSlotsAreCappedByTheSlotUpgradesRefuseDuplicatesAndRemove()
    {
        var save = new GameSave();
        // With no slot upgrades the team has no room. Two Extra_Slot upgrades allow Knight and
        // Peon but not a third unit.
        Assert.False(save.AddUnitToTeam(GroundUnitType.Knight));
        save.AddUpgrade("Upgrade_Friend_Extra_Slot0");
        save.AddUpgrade("Upgrade_Friend_Extra_Slot1");
        Assert.True(save.AddUnitToTeam(GroundUnitType.Knight));
        // A type already in the team is refused.
        Assert.False(save.AddUnitToTeam(GroundUnitType.Knight));
        Assert.True(save.AddUnitToTeam(GroundUnitType.Peon));
        Assert.False(save.AddUnitToTeam(GroundUnitType.Gunner));
        Assert.Equal(new[] { GroundUnitType.Knight, GroundUnitType.Peon }, save.GetTeam());
        Assert.True(save.RemoveUnitFromTeam(GroundUnitType.Knight));
        Assert.False(save.RemoveUnitFromTeam(GroundUnitType.Knight));
        Assert.Equal(new[] { GroundUnitType.Peon }, save.GetTeam());
        save.RemoveUnitFromTeam(GroundUnitType.Peon);
        // Removing the last member makes GetTeam return null, not an empty array. Perks behave the
        // same below.
        Assert.Null(save.GetTeam());

        Assert.False(save.AddSpecialAttackToSpecialAttacks(SpecialAttackType.Nuke));
        save.AddUpgrade("Upgrade_Perk_Extra_Slot0");
        save.AddUpgrade("Upgrade_Perk_Extra_Slot1");
        Assert.True(save.AddSpecialAttackToSpecialAttacks(SpecialAttackType.Nuke));
        Assert.False(save.AddSpecialAttackToSpecialAttacks(SpecialAttackType.Nuke));
        Assert.True(save.AddSpecialAttackToSpecialAttacks(SpecialAttackType.Swarm));
        Assert.False(save.AddSpecialAttackToSpecialAttacks(SpecialAttackType.Inspire));
        Assert.True(save.RemoveSpecialAttackFromSpecialAttacks(SpecialAttackType.Nuke));
        Assert.False(save.RemoveSpecialAttackFromSpecialAttacks(SpecialAttackType.Nuke));
        Assert.Equal(new[] { SpecialAttackType.Swarm }, save.GetSpecialAttacks());
        save.RemoveSpecialAttackFromSpecialAttacks(SpecialAttackType.Swarm);
        Assert.Null(save.GetSpecialAttacks());
    }

    [Fact]
    public void UpgradesAreKeptSortedFoundAndNotDoubled()
    {
        var save = new GameSave();
        Assert.False(save.HasUpgrade("Unlock_Knight"));
        string[] added = { "Upgrade_Player_lvl2", "Upgrade_Castle_lvl4", "Unlock_Knight", "Upgrade_FriendKnight_lvl3", "Upgrade_Castle_lvl2" };
        foreach (string id in added)
        {
            Assert.True(save.AddUpgrade(id));
        }
        Assert.False(save.AddUpgrade("Upgrade_Castle_lvl4"));
        // Upgrades are held in ordinal order: "Unlock_" sorts before "Upgrade_" because 'n'
        // precedes 'p', and Castle_lvl2 sorts before Castle_lvl4.
        Assert.Equal(new[] { "Unlock_Knight", "Upgrade_Castle_lvl2", "Upgrade_Castle_lvl4", "Upgrade_FriendKnight_lvl3", "Upgrade_Player_lvl2" }, save.Upgrades);
        Assert.All(added, id => Assert.True(save.HasUpgrade(id)));
        Assert.False(save.HasUpgrade("Upgrade_Castle_lvl3"));
    }

    /// <summary>Every upgrade of the game's data owned: the top levels and slot counts, read from the IDs.</summary>
    [Fact]
    public void LevelsAndSlotsFromTheUpgradeIdsOfTheData()
    {
        Play.Start();
        var save = new GameSave();
        Assert.Equal((1, 1), (save.GetCastleLevel(), save.GetGroundUnitLevel(GroundUnitType.Knight)));
        save.AddUpgrade("Upgrade_FriendHeavyKnight_lvl2");
        // Owning HeavyKnight level 2 leaves the Knight at level 1, so a unit's level comes only
        // from its own IDs.
        Assert.Equal((1, 2), (save.GetGroundUnitLevel(GroundUnitType.Knight), save.GetGroundUnitLevel(GroundUnitType.HeavyKnight)));

        var upgrades = ((GameObject)Resources.Load("Config/Upgrades/Upgrades")).GetComponent<Upgrades>();
        foreach (Upgrades.Upgrade upgrade in upgrades.UpgradeList)
        {
            save.AddUpgrade(upgrade.IDTag);
        }
        // With every upgrade in the data owned, the castle and the hero top out at 5 and each
        // friendly unit at 3. The slot upgrades allow five team members and three perks.
        Assert.Equal((5, 5), (save.GetCastleLevel(), save.GetGroundUnitLevel(GroundUnitType.Player)));
        Assert.All(NameHelper.GetFriendlyGroundUnitTypeList(), type => Assert.Equal(3, save.GetGroundUnitLevel(type)));
        Assert.Equal((5, 3), (save.GetMaxTeamSize(), save.GetMaxSpecialAttacksSize()));
    }

    [Fact]
    public void MedalsCountPerCampaignAndHighScoresTotalOverEveryLevel()
    {
        var save = new GameSave();
        save.AddMedal(27, 0);
        save.AddMedal(28, 0);
        save.AddMedal(28, 1);
        save.AddMedal(55, 2);
        save.AddMedal(56, 0);
        // Campaign 1 covers IDs 28 to 55. Three medals fall there but only one day is won: ID 28
        // holds medal 0, and ID 55 holds only medal 2.
        Assert.Equal((3, 1), (save.GetTotalMedalsWonForCampaign("1"), save.GetTotalDaysWonForCampaign("1")));
        Assert.Equal((1, 1), (save.GetTotalMedalsWonForCampaign("0"), save.GetTotalDaysWonForCampaign("2")));

        Assert.Equal(0, save.GetHighScore(3));
        save.SetHighScore(0, 100);
        save.SetHighScore(111, int.MaxValue);
        Assert.Equal(int.MaxValue, save.GetHighScore(111));
        // The total is above int.MaxValue, so it has to be summed as a long to come out as 100 +
        // int.MaxValue.
        Assert.Equal(100L + int.MaxValue, save.GetHighScoreTotal());
    }
}
