/*
 * Checks GameSaveContainer on its own. A first load yields an active save named "default", and a
 * corrupt file on disk still loads to that default. Values and a second save written through Save
 * come back in a fresh Load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void FirstStartFindsAnActiveDefaultSaveEvenOverAnUnreadableFile()
    {
        Play.Start();
        GameSaveContainer first = GameSaveContainer.Load();
        Assert.Equal("default", first.ActiveSave().Name);
        first.Save();
        // The single XML file in the data directory is cut off mid-document, and Load must still
        // yield the default save rather than fail.
        File.WriteAllText(Directory.GetFiles(Play.DataDir, "*.xml").Single(), "<GameSaves><Saves>");
        Assert.Equal("default", GameSaveContainer.Load().ActiveSave().Name);
    }

    [Fact]
    public void ChangesSavedComeBackInANewLoad()
    {
        Play.Start();
        GameSaveContainer container = GameSaveContainer.Load();
        GameSave save = container.ActiveSave();
        save.Marbles = 40;
        save.CurrentCampaign = "1";
        save.AddUpgrade("Upgrade_Castle_lvl3");
        save.AddMedal(30, 2);
        container.AddNewGameSave("second", 5, true);
        container.Save();

        GameSaveContainer back = GameSaveContainer.Load();
        // The save added with true is the one Load reports as active, while Saves[0] is still the
        // first save.
        Assert.Equal("second", back.ActiveSave().Name);
        GameSave first = back.Saves[0];
        // Owning Upgrade_Castle_lvl3 makes GetCastleLevel report 3.
        Assert.Equal((40, "1", 3), (first.Marbles, first.CurrentCampaign, first.GetCastleLevel()));
        Assert.True(first.HasMedal(30, 2));
    }
}
