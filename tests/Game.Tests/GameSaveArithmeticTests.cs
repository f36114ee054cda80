/*
 * Checks GameSave's level ID arithmetic, which levels are final or boss levels, and that Values
 * carries Data and the campaign list into another save.
 */
using Xunit;

public class GameSaveArithmeticTests
{
    [Fact]
    public void LevelIdsCampaignsAndBossDays()
    {
        // The expected IDs follow 28 levels per campaign: 2 × 28 + 5 = 61, and 111 = 3 × 28 + 27.
        Assert.Equal(61, GameSave.GetLevelIDFromCampaignAndLevel("2", "5"));
        Assert.Equal("3", GameSave.GetCampaignFromLevelID(111));
        Assert.Equal("27", GameSave.GetLevelFromLevelID(111));

        var save = new GameSave { CurrentCampaign = "1", CurrentLevel = "27" };
        Assert.Equal(55, save.GetLevelIDFromCurrentCampaignAndLevel());
        Assert.Equal(27, save.GetLevelNumberFromCurrentCampaignAndLevel());
        // Level 27 is the last of levels 0 to 27.
        Assert.True(save.IsCurrentLevelCampaignFinalLevel());
        Assert.True(save.CurrentLevelIsBossLevel());

        save.CurrentLevel = "7";
        Assert.False(save.IsCurrentLevelCampaignFinalLevel());
        Assert.False(save.CurrentLevelIsBossLevel());
        save.CurrentLevel = "6";
        Assert.True(save.CurrentLevelIsBossLevel());
    }

    [Fact]
    public void ValuesRoundTripKeepsAmpersandAndEquals()
    {
        var save = new GameSave();
        save.Data["a&b"] = "x=y z";
        save.AddCampaign("2");
        var copy = new GameSave { Values = save.Values };
        Assert.Equal("x=y z", copy.Data["a&b"]);
        Assert.True(copy.HasCampaign("2"));
        Assert.False(copy.HasCampaign("3"));

        // The part with no '=' is dropped, and the later "k" wins.
        copy.Values = "k=1&broken&k=2";
        Assert.Single(copy.Data);
        Assert.Equal("2", copy.Data["k"]);
    }
}
