/*
 * Drives campaign 0 levels through the engine host until a castle falls. It then checks what the
 * result screen shows, what ends up in the save and player prefs, and where the Next button leads.
 * Level writes the edited save before it waits for the level to come up, and it returns only once
 * the foe castle exists. Fall then waits on the buttons' tween, which each test treats as the end
 * of the result sequence. Log lines are counted by exact match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The result screen's jobs: a level of campaign 0 ended as the game ends it (a castle brought down
/// through Castle.TakeDamage), then the screen's sequence, the save and the buttons.
/// </summary>
public class ResultTests
{
    /// <summary>
    /// Day level+1 of campaign 0 with the save edited first (the hero owns his sword, so no shop
    /// tutorial); through the scene loader, as from the menu, when a button must load a scene. Game
    /// time runs eight times faster than frames so the suite stays quick.
    /// </summary>
    static LevelManager Level(int level, Action<GameSave> edit, bool loader = false)
    {
        Play.Start(loader ? "RootScene" : "LevelScene");
        GameSaveContainer saves = GameSaveContainer.Load();
        // CurrentLevel is held as a string in the save, hence the concatenation.
        saves.ActiveSave().CurrentLevel = "" + level;
        saves.ActiveSave().AddUpgrade("Upgrade_Player_Sword0");
        // The caller's edit runs after the sword is added, so it can still change anything set
        // here, and it is saved before the level reads the save.
        edit(saves.ActiveSave());
        saves.Save();
        Time.timeScale = 8f;
        if (loader)
        {
            // With the loader, the level scene is asked for through SceneLoader one second after
            // the start, the same route the menu takes.
            Play.Do("wait 1", "send SceneLoader LoadScene LevelScene");
        }
        LevelManager manager = null;
        // Polls every 0.1 s until the LevelManager object exists and has its foe castle; both are
        // needed because Fall and the tests use level.FoeCastle straight away.
        while (manager == null || manager.FoeCastle == null)
        {
            Play.Do("wait 0.1");
            manager = GameObject.Find("LevelManager")?.GetComponent<LevelManager>();
        }
        return manager;
    }

    /// <summary>Brings the castle down and runs the level's wrap-up and the result sequence until its buttons come in.</summary>
    static void Fall(Castle castle, Action eachFrame = null)
    {
        // Damage equal to the castle's whole current health, with no attacker passed, ends the
        // level; which castle is passed decides between a win and a loss.
        castle.TakeDamage(null, castle.Health);
        GameObject buttons = Commands.Find("ResultScreen/Buttons");
        // Up to 600 steps of 0.03 s, about 18 s of waiting; the loop ends early once the Buttons
        // object carries a TweenPosition, and eachFrame runs once per step while the score counts
        // up.
        for (int frame = 0; frame < 600 && buttons.GetComponent<TweenPosition>() == null; frame++)
        {
            Play.Do("wait 0.03");
            eachFrame?.Invoke();
        }
    }

    static int Logged(string line)
    {
        // Only whole-line matches count, so a line with any extra text is not counted.
        return EngineRuntime.Log.Count(l => l == line);
    }

    [Fact]
    public void FirstWinUnlocksTheNextDayCountsUpAndSavesMedalsCurrencyAndHighScore()
    {
        LevelManager level = Level(2, save => { save.LastLevelUnlocked = 2; save.Marbles = 5; });
        var scores = new List<int>();
        Fall(level.FoeCastle, () =>
        {
            string shown = Play.Screen().FirstOrDefault(l => l.StartsWith("label ScoreLabel: "));
            // "label ScoreLabel: " is 18 characters long, so Substring(18) is the number; a value
            // is kept only when it differs from the last one kept, giving the distinct steps of
            // the count-up.
            if (shown != null && (scores.Count == 0 || scores[^1] != int.Parse(shown.Substring(18))))
            {
                scores.Add(int.Parse(shown.Substring(18)));
            }
        });
        // More than ten distinct values shows the score counting up rather than jumping; the
        // joined list becomes the failure message.
        Assert.True(scores.Count > 10, string.Join(",", scores));
        // Sorting must leave the list unchanged, so the shown score never goes down, and its last
        // value must be the level's final score.
        Assert.Equal(scores.OrderBy(s => s), scores);
        Assert.Equal(level.score, scores[^1]);
        List<string> screen = Play.Screen();
        // 36 is the 24 + 12 that the saved marbles gain on top of the 5 set before the level, as
        // checked below.
        Assert.Contains("label MarblesLabel: 36", screen);
        Assert.Contains("sprite MedalSprite1: GameplayResult_Medal1", screen);
        Assert.DoesNotContain("sprite MedalSprite2: GameplayResult_Medal2", screen);
        GameSave saved = Play.Saved();
        // The unlock moves from 2 to 3, and the high score becomes the level's own score.
        Assert.Equal((3, 5 + 24 + 12, level.score), (saved.LastLevelUnlocked, saved.Marbles, saved.GetHighScore(2)));
        Assert.True(saved.HasUpgrade("Upgrade_Perk_Extra_Slot0") && saved.GetNewUpgradeCardFlag("Unlock_Knight"));
        Assert.True(saved.HasMedal(2, 0) && saved.HasMedal(2, 1) && !saved.HasMedal(2, 2));
        // A first win logs the completion call exactly once.
        Assert.Equal(1, Logged("GiftizBinding: missionComplete"));
        Assert.Equal("true", PlayerPrefs.GetString("AtLeastOneLevelComplete"));
    }

    [Fact]
    public void ReplayedWinKeepsUnlocksMedalRewardsAndAHigherHighScoreAndNextSkipsTheAdAfterAPurchase()
    {
        LevelManager level = Level(2, save =>
        {
            save.LastLevelUnlocked = 5;
            save.Marbles = 5;
            save.AddMedal(2, 0);
            save.AddMedal(2, 1);
            save.SetHighScore(2, 99999);
        });
        // Both prefs are set before the level ends, so this run is not the first completion, and
        // it counts as a player who has purchased.
        PlayerPrefs.SetString("AtLeastOneLevelComplete", "true");
        PlayerPrefs.SetString("DidPurchaseIAP", "true");
        Fall(level.FoeCastle);
        GameSave saved = Play.Saved();
        // Unlock, marbles and high score all stay as set: nothing is lowered, the medals already
        // held pay nothing again, and the 99999 high score is not replaced.
        Assert.Equal((5, 5, 99999), (saved.LastLevelUnlocked, saved.Marbles, saved.GetHighScore(2)));
        Assert.False(saved.GetNewUpgradeCardFlag("Upgrade_Lemonade_Pink"));
        Assert.Equal(0, Logged("GiftizBinding: missionComplete"));
        // Next moves the save's current level from "2" to "3" and opens the calendar.
        Play.Do("click NextButton", "wait 0.5");
        Assert.Equal(("3", "LevelSelectScreen"), (Play.Saved().CurrentLevel, MenuManager.CurrentMenu));
        // With DidPurchaseIAP set, Next logs no ad request.
        Assert.Equal(0, Logged("AdBuddizBinding: showAd"));
    }

    [Fact]
    public void SlowWinMissesTheTimeMedalAndTheSpecialMedalFollowsItsRule()
    {
        // Day 2's special medal: lose fewer than 2 friends (none are sent out).
        LevelManager level = Level(1, save => save.LastLevelUnlocked = 5);
        // The level's clock already past its target when the castle falls.
        level.levelDuration = level.levelConfig.TimeTarget + 1;
        Fall(level.FoeCastle);
        GameSave saved = Play.Saved();
        // Medals by index: 0 is earned, 1 is missed because of the late clock, and 2 is earned by
        // the rule stated above.
        Assert.True(saved.HasMedal(1, 0) && !saved.HasMedal(1, 1) && saved.HasMedal(1, 2));
        // On a save left at its default marbles, 38 is added in all.
        Assert.Equal(22 + 16, saved.Marbles);
    }

    [Fact]
    public void LossKeepsProgressAndTurnsNextIntoTheCalendar()
    {
        LevelManager level = Level(2, save => { save.LastLevelUnlocked = 2; save.Marbles = 5; });
        // Bringing down the player's own castle is the loss.
        Fall(level.FriendCastle);
        GameSave saved = Play.Saved();
        // The unlock stays at 2, the marbles at 5, and no high score is recorded.
        Assert.Equal((2, 5, 0), (saved.LastLevelUnlocked, saved.Marbles, saved.GetHighScore(2)));
        Assert.False(saved.HasMedal(2, 0) || saved.HasMedal(2, 1) || saved.HasMedal(2, 2));
        Assert.Contains("sprite VictorySprite: GameplayResult_DefeatBanner", Play.Screen());
        Assert.Contains("label ScoreLabel: 0", Play.Screen());
        // On a loss the Next button carries the "menu" tag and the calendar sprite instead of
        // leading to the next day.
        Assert.Equal("menu", Commands.Find("NextButton").GetComponent<ResultScreenButtonHandler>().Tag);
        Assert.Equal("GameplayResult_BTN_Calendar", Commands.Find("NextButton/Background").GetComponent<UISprite>().spriteName);
        Assert.Equal(0, Logged("GiftizBinding: missionComplete"));
    }

    [Fact]
    public void NextAfterACampaignsLastDayGoesToCampaignSelectAndAsksForAnAd()
    {
        // The loader is needed because Next leaves the level for the Menu scene.
        LevelManager level = Level(27, save => save.LastLevelUnlocked = 27, loader: true);
        Fall(level.FoeCastle);
        Play.Do("click NextButton", "wait 1");
        Assert.Equal(("Menu", "CampaignSelectScreen"), (EngineRuntime.CurrentScene, MenuManager.CurrentMenu));
        // Without the purchase pref, this Next logs one ad request.
        Assert.Equal(1, Logged("AdBuddizBinding: showAd"));
    }

    [Fact]
    public void NextAfterTheLastLevelGoesToTheCredits()
    {
        // With campaign "3" current and 111 unlocked, finishing this level makes Next go to the
        // credits instead of the campaign select.
        LevelManager level = Level(27, save => { save.CurrentCampaign = "3"; save.LastLevelUnlocked = 111; }, loader: true);
        Fall(level.FoeCastle);
        Play.Do("click NextButton", "wait 1");
        // The credits open in the Menu scene, with the landing screen recorded as the previous
        // menu.
        Assert.Equal(("Menu", "CreditsScreen", "LandingScreen"), (EngineRuntime.CurrentScene, MenuManager.CurrentMenu, MenuManager.LastMenu));
    }
}
