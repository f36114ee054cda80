/*
 * Boots the program to the landing screen and checks that it comes up without errors, and that a
 * choice made in the menu is read back by a second boot over the same data.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void BootsFromTheFirstSceneToTheLandingScreen()
    {
        Play.ToMenu();
        Assert.Contains("sprite MusicButton: Music_on", Play.Screen());
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void ASecondStartFindsTheSaveTheFirstWrote()
    {
        Play.ToMenu();
        Play.Do("press MenuButtonHandler Menu=LevelSelectScreen Campaign=2 Level=5", "wait 3");
        // keepData keeps what the first boot wrote, so the active save holds campaign "2" and
        // level "5" from the press above.
        Play.ToMenu(keepData: true);
        var save = UnityEngine.GameObject.Find("MenuManager").GetComponent<MenuManager>().GameSaveContainer.ActiveSave();
        Assert.Equal("2", save.CurrentCampaign);
        Assert.Equal("5", save.CurrentLevel);
    }
}
