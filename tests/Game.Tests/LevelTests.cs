/*
 * Drives LevelScene through the Play harness and checks the level's jobs: how it is built from the
 * save and data, hero movement, unit and perk buttons, combat and loot, waves, towers, the tank
 * boss, pause and how a level ends. Level puts the chosen level and any edits into the active save
 * and then waits. Choose writes a team and perks into that save. All and Units gather live
 * components, with the hero left out of Units. The last tests build single units and check the
 * damage, buff, stat and loot rules directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's jobs, each through LevelScene as the host builds it: the save is written first, then
/// frames run and buttons are clicked as a player would; then the rules they rest on.
/// </summary>
public class LevelTests
{
    /// <summary>A fresh program in LevelScene for that level ID with the save edited; runs to the end of the intro.</summary>
    static LevelManager Level(int id, Action<GameSave> edit = null, float wait = 9f)
    {
        Play.Start("LevelScene");
        GameSaveContainer saves = GameSaveContainer.Load();
        GameSave save = saves.ActiveSave();
        // The level ID is split into campaign and level strings with GameSave's own arithmetic, so
        // the scene opens that level.
        save.CurrentCampaign = GameSave.GetCampaignFromLevelID(id);
        save.CurrentLevel = GameSave.GetLevelFromLevelID(id);
        edit?.Invoke(save);
        saves.Save();
        Play.Do("wait " + wait);
        return GameObject.Find("LevelManager").GetComponent<LevelManager>();
    }

    static void Choose(GameSave save, string units, string perks = "")
    {
        // Writing Team and SpecialAttacks straight into Data bypasses AddUnitToTeam's slot cap, so
        // a team can be chosen without owning slot upgrades.
        save.Data["Team"] = units;
        save.Data["SpecialAttacks"] = perks;
        foreach (string perk in perks.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            // Each perk gets two charges. That is why the perk labels read 2 before use and 1
            // after.
            save.AddSpecialAttackCount(NameHelper.StringToSpecialAttackType(perk), 2);
        }
    }

    static T[] All<T>() where T : Component
    {
        // Collects component T from every live object in the runtime, skipping objects that lack
        // it.
        return EngineRuntime.AllObjects.Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
    }

    static GroundUnit[] Units(Team team)
    {
        // The hero is a GroundUnit too, so it is excluded to count only spawned units and foes.
        return All<GroundUnit>().Where(u => u.Team == team && !(u is Player)).ToArray();
    }

    [Fact]
    public void LevelBuildsFromItsConfigTheSaveAndTheData()
    {
        LevelManager level = Level(27, save =>
        {
            Choose(save, "Peon,Gunner", "Nuke");
            save.AddUpgrade("Upgrade_Castle_lvl2");
        }, 3f);
        var screen = Play.Screen();
        Assert.Contains("label TitleLabel: Spring day 28", screen);
        Assert.Contains("label AchievementLabel0: Win the level", screen);
        Play.Do("wait 6");
        Assert.Equal(LevelState.Ready, level.LevelState);
        // Castle_lvl2 gives the friend castle 1500 health against the foe castle's 2000.
        Assert.Equal((1500f, 2000f), (level.FriendCastle.MaxHealth, level.FoeCastle.MaxHealth));
        Assert.Same(Camera.main.transform, GameObject.Find("Rain(Clone)").transform.parent);
        Assert.Equal(6, level.NumberOfRemainingFoes);
        Assert.Equal("Player", level.Player.name);
        // Level 27 is a boss level, so the boss theme plays.
        Assert.Contains("AudioController: PlayMusic BossTheme (Music volume 1)", EngineRuntime.Log);
        screen = Play.Screen();
        Assert.Contains("sprite Background: peon_button", screen);
        Assert.Contains("sprite Background: gunner_button", screen);
        Assert.Contains("sprite Background: special_kill_button", screen);
        // The 2 is the Nuke's two charges from Choose. With two units chosen there is no third
        // unit button.
        Assert.Contains("label Label: 2", screen);
        Assert.Null(Commands.Find("GroundUnitButtonContainer/Button2"));

        level.BuildCurrency = 20;
        // With 20 lemonade the Nuke fires, and its charge count drops to 1.
        Play.Do("click SpecialAttackButtonContainer/Button0/Image Button", "wait 0.1");
        Assert.Contains("label Label: 1", Play.Screen());
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void HeroMovesWithTheMovementAxisAndWithATouchLeftOrRightOfIt()
    {
        LevelManager level = Level(0);
        Assert.Contains("label TextLabel: Tap left or right of the hero to walk.", Play.Screen());
        Transform hero = level.Player.transform;
        float x = hero.position.x;
        Play.Do("axis Movement 1", "wait 1");
        // One second of full axis moves the hero about 0.6 units. Moving back for the same time
        // and stopping brings it near the start.
        Assert.InRange(hero.position.x - x, 0.5f, 0.7f);
        Play.Do("axis Movement -1", "wait 1", "axis Movement 0", "wait 0.5");
        Assert.InRange(hero.position.x - x, -0.1f, 0.1f);

        x = hero.position.x;
        // Points one unit to either side of the hero are turned into screen positions, so each
        // touch lands left or right of it.
        Vector3 left = Camera.main.WorldToScreenPoint(hero.position - new Vector3(1f, 0f, 0f));
        Play.Do($"touch {left.x} {left.y}", "wait 1", "release", "wait 1");
        Assert.InRange(hero.position.x - x, -0.7f, -0.5f);
        Vector3 right = Camera.main.WorldToScreenPoint(hero.position + new Vector3(1f, 0f, 0f));
        Play.Do($"touch {right.x} {right.y}", "wait 1", "release");
        Assert.InRange(hero.position.x - x, -0.1f, 0.1f);
    }

    [Fact]
    public void UnitButtonSpawnsWhenLemonadeAndCooldownAllowAndTakesTheCost()
    {
        LevelManager level = Level(0, save =>
        {
            Choose(save, "Peon");
            save.AddUpgrade("Upgrade_FriendPeon_lvl2");
        });
        const string button = "click GroundUnitButtonContainer/Button0/Image Button";
        Play.Do(button);
        // The first click fails because lemonade starts at 1 and the peon costs 5.
        Assert.Contains("Can't afford ground unit or unit not ready", EngineRuntime.Log);
        Assert.Empty(Units(Team.Friend));

        Assert.Equal(1, level.BuildCurrency);
        Play.Do("wait 4");
        // Lemonade rises by one a second here: 1 + 4 = 5, enough for one peon.
        Assert.Equal(5, level.BuildCurrency);
        Play.Do(button, "wait 0.1");
        GroundUnit peon = Assert.Single(Units(Team.Friend));
        // Upgrade_FriendPeon_lvl2 gives the peon 125 health and 15 damage. The 5 spent leaves 0.
        Assert.Equal((0, 125f, 15f), (level.BuildCurrency, peon.Health, peon.Damage));

        level.BuildCurrency = 10;
        // This click comes right after the spawn and is refused, although 10 lemonade covers the
        // cost, so the cooldown is what blocks it.
        Play.Do(button);
        Assert.Single(Units(Team.Friend));
        Play.Do("wait 3", button);
        // After 3 more seconds the spawn goes through: 10 + 3 − 5 = 8.
        Assert.Equal((2, 8), (Units(Team.Friend).Length, level.BuildCurrency));

        level.BuildCurrency = 20;
        Play.Do("click BuildCurrencyProgressBar/Button/Image Button");
        // The progress-bar button uses the 20 held to raise the cap to 40 and set the rate to 0.8.
        // Clicked again with nothing left, it leaves the cap at 40.
        Assert.Equal((0, 40, 0.8f), (level.BuildCurrency, level.BuildCurrencyMax, level.BuildCurrencyRate));
        Play.Do("click BuildCurrencyProgressBar/Button/Image Button");
        Assert.Equal(40, level.BuildCurrencyMax);
    }

    /// <summary>
    /// A Peon and a Healer go out with the hero against the level's two Peons: units walk, find
    /// targets by raycast, fight and heal; the foes die, score and drop loot (a Health pack here),
    /// which the hero picks up. Lemonade and marbles dropped on the hero are picked up too.
    /// </summary>
    [Fact]
    public void UnitsWalkFightHealDieAndDropLootThatTheHeroPicksUp()
    {
        LevelManager level = Level(0, save => Choose(save, "Peon,Healer"));
        level.BuildCurrency = 20;
        // The peon goes out first and the hero walks behind it for 3 seconds. The healer follows,
        // and 22 seconds let the fight finish.
        Play.Do("click GroundUnitButtonContainer/Button0/Image Button", "axis Movement 1", "wait 3", "axis Movement 0",
            "click GroundUnitButtonContainer/Button1/Image Button", "wait 22");
        Assert.All(Units(Team.Foe), foe => Assert.True(foe.Health <= 0f));
        // Killing the two foe peons gives a score of 200 and wins the level.
        Assert.Equal((200, LevelState.Won), (level.score, level.LevelState));
        Assert.All(Units(Team.Friend), friend => Assert.True(friend.TotalDamageTaken > 0f));
        Assert.Contains("AudioController: Play Heal (SFX volume 1)", EngineRuntime.Log);
        Assert.Contains("Got health pickup: 25", EngineRuntime.Log);

        level.BuildCurrency = 0;
        // Each prefab is given this level's manager and placed on the hero with value 3. A short
        // wait then picks up all three: 3 lemonade, 3 marbles and 3 mega marbles.
        foreach (string type in new[] { "Lemonade", "Marble", "MegaMarble" })
        {
            LootDrop loot = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Loot/" + type))).GetComponent<LootDrop>();
            loot.LootValue = 3f;
            loot.levelManager = level;
            loot.transform.position = level.Player.transform.position;
        }
        Play.Do("wait 0.2");
        Assert.Equal((3, 3, 3), (level.BuildCurrency, level.marblesCollected, level.megaMarblesCollected));
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// Each perk button fires its attack once the hero has walked up to the first foe, takes its
    /// cost and uses up one of the two saved charges.
    /// </summary>
    [Theory]
    [InlineData("Castle_Heal,Swarm,Nuke")]
    [InlineData("Inspire,Currency_Fill,Projectile_Volley_0")]
    [InlineData("Projectile_Volley_1,Melee_Special_0,Projectile_Special_0")]
    public void PerkButtonsFireTheirAttacksAndUseUpACharge(string perks)
    {
        LevelManager level = Level(0, save =>
        {
            Choose(save, "Peon", perks);
            save.AddUpgrade("Upgrade_Player_Sword0");
        });
        // 5 lemonade pays for the peon, and the hero then walks for 4 seconds toward the first
        // foe.
        level.BuildCurrency = 5;
        Play.Do("click GroundUnitButtonContainer/Button0/Image Button", "axis Movement 1", "wait 4", "axis Movement 0");
        // The friend castle is damaged first so Castle_Heal has health to restore.
        level.FriendCastle.TakeDamage(null, 300f);
        string[] names = perks.Split(',');
        for (int i = 0; i < 3; i++)
        {
            // Lemonade is reset to 20 and each foe's damage is recorded before every click, so the
            // cost and the new damage are measured per perk.
            level.BuildCurrency = 20;
            float[] hits = Units(Team.Foe).Select(u => u.TotalDamageTaken).ToArray();
            Play.Do($"click SpecialAttackButtonContainer/Button{i}/Image Button");
            Assert.Equal(20 - level.GetSpecialAttackDefinition(i).Cost, level.BuildCurrency);
            switch (names[i])
            {
                case "Castle_Heal":
                    Assert.Equal(level.FriendCastle.MaxHealth, level.FriendCastle.Health);
                    break;
                case "Swarm":
                    Play.Do("wait 1");
                    // One second after launch the swarm should be between x −3.8 and −3.
                    Assert.InRange(Assert.Single(All<Swarm>()).transform.position.x, -3.8f, -3f);
                    break;
                case "Nuke":
                    // The nuke takes the friendly peon as its first friend unit. After 3.1 seconds
                    // a foe within 1.5 units of the nuke must be dead.
                    Assert.Same(Units(Team.Friend)[0], Assert.Single(All<Nuke>()).friendUnits[0]);
                    Play.Do("wait 3.1");
                    float x = Assert.Single(All<Nuke>()).transform.position.x;
                    Assert.Contains(Units(Team.Foe), foe => foe.Health <= 0f && Mathf.Abs(foe.transform.position.x - x) < 1.5f);
                    break;
                case "Inspire":
                    GroundUnit peon = Units(Team.Friend)[0];
                    float walked = peon.transform.position.x;
                    Play.Do("wait 1");
                    // About 59 seconds of inspire remain after the one-second wait. In that second
                    // the peon covers 1.4 to 1.6 times its walking speed.
                    Assert.Equal(59f, peon.InspireDelay, 2);
                    Assert.InRange(peon.transform.position.x - walked, 1.4f * peon.WalkingSpeed, 1.6f * peon.WalkingSpeed);
                    break;
                case "Currency_Fill":
                    // A plain Currency_Fill doubles income for 10 seconds.
                    Assert.Equal((2, 10f), (level.CurrencyBoostMultiplier, level.CurrencyBoostTimer));
                    break;
                case "Melee_Special_0":
                case "Projectile_Special_0":
                    // The hero's state name is the perk name with "_Special" removed, so
                    // Melee_Special_0 becomes Special_Melee_0. The wait lets the move finish
                    // before the next click.
                    Assert.Equal("Special_" + names[i].Replace("_Special", ""), "" + level.Player.GroundUnitState);
                    Play.Do("wait 0.6");
                    break;
                default:
                    Play.Do("wait 1.6");
                    // Each volley must add at least 40 damage to some foe. Only the volleys ending
                    // in 1 leave that foe debuffed.
                    Assert.Contains(Units(Team.Foe).Zip(hits), u => u.First.TotalDamageTaken - u.Second >= 40f && (u.First.DebuffDelay > 0f) == names[i].EndsWith("1"));
                    break;
            }
        }
        Play.Do("wait 0.5");
        // Each perk was used once, so the saved data holds one charge of each and three labels
        // show 1.
        Assert.All(names, name => Assert.Equal(1, Play.Saved().GetSpecialAttackCount(NameHelper.StringToSpecialAttackType(name))));
        Assert.Equal(3, Play.Screen().Count(line => line == "label Label: 1"));
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void EnemyWavesAndLevelMessagesComeAsConfigured()
    {
        // Level 6 is a boss level, and the 5-second wait stops inside the intro.
        Level(6, null, 5f);
        GroundUnit[] foes = Units(Team.Foe);
        Assert.Equal(new[] { GroundUnitType.Gunner, GroundUnitType.Knight, GroundUnitType.Boss0 }, foes.Select(u => u.GroundUnitType));
        // Only the gunner has entered the field, left of x 4.2. The knight and the boss are still
        // off to the right.
        Assert.Equal(new[] { true, false, false }, foes.Select(u => u.transform.position.x < 4.2f));
        MessagePanel left = GameObject.Find("MessagePanelLeft").GetComponent<MessagePanel>();
        MessagePanel right = GameObject.Find("MessagePanelRight").GetComponent<MessagePanel>();
        Play.Do("wait 6");
        Assert.Equal(("", "Boss day!"), (left.TitleLabel.text, right.TitleLabel.text));
        Assert.Contains("label TitleLabel: Boss day!", Play.Screen());
        // The boss is still held back by its entry delay, while the others are not.
        Assert.Equal(new[] { false, false, true }, foes.Select(u => u.EntryDelay > 0f));
        Play.Do("wait 8");
        Assert.Equal("Stand firm!", left.TitleLabel.text);
    }

    /// <summary>
    /// Owned towers stand by the treehouse: a foe that comes near is hit by the archers and caught
    /// by the net. The foe spitballer tower of level 60 spits at the hero under it.
    /// </summary>
    [Fact]
    public void OwnedArcherAndNetTowersAppearAndActAndTheFoeSpitballerTowerSpits()
    {
        Level(0, save =>
        {
            save.AddUpgrade("Unlock_TowerArchers");
            save.AddUpgrade("Unlock_TowerNet");
        });
        Assert.NotNull(GameObject.Find("FriendArchers(Clone)"));
        GroundUnit foe = Units(Team.Foe)[0];
        // Moving the foe to x −2 brings it up to the treehouse, within reach of both towers.
        foe.transform.position = new Vector3(-2f, foe.transform.position.y, foe.transform.position.z);
        Play.Do("wait 1");
        Assert.InRange(foe.Health, 50f, 70f);
        Play.Do("wait 2");
        // The net leaves the caught foe at x 10000 or beyond, with no health.
        Assert.True(foe.transform.position.x >= 10000f && foe.Health <= 0f);

        LevelManager level = Level(60);
        Assert.Null(GameObject.Find("FriendArchers(Clone)"));
        Transform hero = level.Player.transform;
        // Placing the hero at x 1 puts it under the foe spitballer tower.
        hero.position = new Vector3(1f, hero.position.y, hero.position.z);
        Play.Do("wait 0.2");
        Assert.Equal(2, All<SpitballersProjectile>().Length);
        Play.Do("wait 1");
        // The spitballs leave the hero debuffed and below its 200 health.
        Assert.True(level.Player.DebuffDelay > 0f && level.Player.Health < 200f);
    }

    /// <summary>The tank boss of level 111, let in at once near the hero, fires from its cannon and riders and drives on.</summary>
    [Fact]
    public void TheTankBossFiresAndDrives()
    {
        LevelManager level = Level(111);
        Tank tank = All<Tank>().Single();
        // Setting EntryDelay to 0 lets the tank act at once, and x −1.8 brings the hero within its
        // reach.
        tank.EntryDelay = 0f;
        tank.transform.position = new Vector3(-1.8f, tank.transform.position.y, tank.transform.position.z);
        Play.Do("wait 0.5");
        // Five rider shots, plus a cannon shot owned by the tank, show that both weapons fired.
        Assert.Equal(5, All<TankRiderProjectile>().Length);
        Assert.Contains(All<GroundUnitProjectile>(), shot => shot.GroundUnit == tank);
        Play.Do("wait 1.5");
        // Two seconds in, the hero has been hit and the tank has driven further left.
        Assert.True(level.Player.Health < 200f && tank.transform.position.x < -1.8f);
    }

    [Fact]
    public void PauseStopsTheGameAndItsMenuResumesRestartsOrLeaves()
    {
        Play.ToMenu();
        // The menu's first level button opens a level, and 14 seconds run past its intro.
        Play.Do("press MenuButtonHandler Tag=0", "wait 14");
        LevelManager level = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        Transform foe = Units(Team.Foe)[0].transform;
        // A second is waited after pausing before sampling, so the next second must show no change
        // in level time or foe position.
        Play.Do("click PauseButton", "wait 1");
        (float time, float x) = (level.levelDuration, foe.position.x);
        Play.Do("wait 1");
        // Pausing sets both the level's flag and the shared sprite-animation pause.
        Assert.True(LevelManager.IsPaused && tk2dAnimatedSprite.g_paused);
        Assert.Equal((time, x), (level.levelDuration, foe.position.x));
        Play.Do("click ResumeButton", "wait 1");
        Assert.False(LevelManager.IsPaused);
        Assert.True(level.levelDuration > time && foe.position.x < x);

        Play.Do("click PauseButton", "click RestartButton", "wait 14");
        // Restart replaces the scene, so the old LevelManager compares equal to null under Unity's
        // destroyed-object check, and a new one reaches Ready.
        Assert.True(level == null && !LevelManager.IsPaused);
        Assert.Equal(LevelState.Ready, GameObject.Find("LevelManager").GetComponent<LevelManager>().LevelState);
        Play.Do("click PauseButton", "click LeaveButton", "wait 5");
        Assert.Equal("Menu", EngineRuntime.CurrentScene);
    }

    /// <summary>The foe castle falling wins and all foes gone wins; the friend castle falling or the hero dying loses. Either shows the result screen.</summary>
    [Theory]
    [InlineData("FoeCastle", LevelState.Won)]
    [InlineData("Foes", LevelState.Won)]
    [InlineData("FriendCastle", LevelState.Lost)]
    [InlineData("Player", LevelState.Lost)]
    public void CastlesFallingOrTheHeroDyingEndTheLevelInTheResultScreen(string falls, LevelState end)
    {
        LevelManager level = Level(1, save => save.LastLevelUnlocked = 2);
        if (falls == "Foes")
        {
            // 1000 damage kills every foe while both castles stand, so this win comes from no foes
            // remaining.
            Array.ForEach(Units(Team.Foe), foe => foe.TakeDamage(null, 1000f, 0f, 0f));
        }
        else if (falls == "Player")
        {
            level.Player.TakeDamage(null, 1000f, 0f, 0f);
        }
        else
        {
            GameObject.Find(falls).GetComponent<Castle>().TakeDamage(null, 5000f);
        }
        Play.Do("wait 0.1");
        Assert.Equal(end, level.LevelState);
        Play.Do("wait 4");
        // The lose screen's core sprite has "_Lose" appended; the win screen's has no suffix.
        Assert.Contains("sprite CoreSprite: GameplayResult_Core" + (end == LevelState.Won ? "" : "_Lose"), Play.Screen());
    }

    /// <summary>A foe's level adds its upgrades; armour, the attacker's effect on its type and its own effect against the attacker's type scale the damage it takes.</summary>
    [Fact]
    public void FoeLevelsAddUpgradesAndDamageIsCutByArmourAndScaledByUnitEffects()
    {
        Play.Start();
        GroundUnit knight = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Units/FoeKnight"))).GetComponent<GroundUnit>();
        // At level 3 the foe knight takes on the upgrades up to that level: 200 health, 25 damage
        // and 0.1 armour.
        knight.Initialize(-0.1f, 3, LevelAtmosphere.None, LevelSetting.Day, GameSaveContainer.Load());
        EngineRuntime.Step();
        Assert.Equal((200f, 25f, 0.1f), (knight.Health, knight.Damage, knight.Armor));

        // TakeDamage returns the health left. The 0.1 armour cuts 100 to 90, and 200 − 90 = 110.
        Assert.Equal(110f, knight.TakeDamage(null, 100f, 0f, 0f), 3);
        GroundUnit pikeman = new GameObject("Pikeman").AddComponent<GroundUnit>();
        pikeman.GroundUnitType = GroundUnitType.Pikeman;
        pikeman.UnitEffects = new[] { new GroundUnit._UnitEffect { GroundUnitType = GroundUnitType.Knight, Damage = 2f } };
        // The pikeman's matchup doubles its hits on knights: 50 × 2 = 100, cut to 90 by the
        // armour, so 110 − 90 = 20 is left.
        Assert.Equal(20f, knight.TakeDamage(pikeman, 50f, 0f, 0f), 3);
        knight.UnitEffects = new[] { new GroundUnit._UnitEffect { GroundUnitType = GroundUnitType.Pikeman, Armor = 0.4f } };
        // The knight's own effect against pikemen adds 0.4 armour, yet the hit still takes the
        // last 20 health, leaving 0 and the knight Dead.
        Assert.Equal(0f, knight.TakeDamage(pikeman, 20f, 0f, 0f), 3);
        Assert.Equal(GroundUnitState.Dead, knight.GroundUnitState);
    }

    /// <summary>Inspire and debuff cancel each other first; only the surplus of either lasts.</summary>
    [Fact]
    public void InspireAndDebuffCancelEachOtherAndOnlyTheSurplusLasts()
    {
        Play.Start();
        GroundUnit peon = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Units/FriendPeon"))).GetComponent<GroundUnit>();
        peon.TakeDebuff(null, 3f, 0f, 0f);
        // A 3-second debuff absorbs 3 of the 5 inspire seconds. The surplus of 2 is returned and
        // the debuff ends.
        Assert.Equal(2f, peon.TakeInspire(5f), 3);
        Assert.Equal(0f, peon.DebuffDelay, 3);
        // A 5-second debuff then cancels the 2 inspire seconds and returns the 3 left over, ending
        // the inspire.
        Assert.Equal(3f, peon.TakeDebuff(null, 5f, 0f, 0f), 3);
        Assert.Equal(0f, peon.InspireDelay, 3);
    }

    /// <summary>A follower with armour that finds no leader inside the active range is killed all the same.</summary>
    [Fact]
    public void AnArmouredFollowerWithNoLeaderInRangeIsKilled()
    {
        Play.Start();
        GroundUnit knight = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Units/FoeHeavyKnight"))).GetComponent<GroundUnit>();
        // ShouldShadowUnit makes this heavy knight a follower. With no leader in range it dies
        // within 0.1 seconds despite its armour.
        knight.ShouldShadowUnit = true;
        knight.Initialize(-0.1f, 0, LevelAtmosphere.None, LevelSetting.Day, GameSaveContainer.Load());
        Play.Do("wait 0.1");
        Assert.True(knight.Health <= 0f);
        Assert.Equal(GroundUnitState.Dead, knight.GroundUnitState);
    }

    /// <summary>The third lemonade-rush upgrade, owned with the second, gives its own multiplier.</summary>
    [Fact]
    public void TheHighestOwnedCurrencyFillUpgradeSetsTheMultiplier()
    {
        LevelManager level = Level(0, save =>
        {
            Choose(save, "Peon", "Currency_Fill");
            // Also owning _2 does not lower the result; the multiplier comes from _3.
            save.AddUpgrade("Upgrade_Special_Currency_Fill_2");
            save.AddUpgrade("Upgrade_Special_Currency_Fill_3");
        });
        Play.Do("click SpecialAttackButtonContainer/Button0/Image Button");
        // 4 here, against the 2 of a plain Currency_Fill.
        Assert.Equal(4, level.CurrencyBoostMultiplier);
    }

    /// <summary>The unit data's matchups act in play: a knight hits a peon half as hard again, and a peon's hits on a knight lose a quarter.</summary>
    [Fact]
    public void AMatchupInTheUnitDataScalesTheDamageBetweenTwoUnitTypesInALevel()
    {
        LevelManager level = Level(0, save => Choose(save, "Knight"));
        level.BuildCurrency = 20;
        Play.Do("click GroundUnitButtonContainer/Button0/Image Button", "wait 0.1");
        GroundUnit knight = Assert.Single(Units(Team.Friend));
        GroundUnit peon = Units(Team.Foe)[0];
        // They meet away from the hero, so only the two of them fight.
        knight.transform.position = new Vector3(1f, knight.transform.position.y, knight.transform.position.z);
        peon.transform.position = new Vector3(1.2f, peon.transform.position.y, peon.transform.position.z);
        // Steps in 0.05-second waits, up to 5 seconds, until each of the two has taken a hit.
        for (int i = 0; i < 100 && (peon.TotalDamageTaken == 0f || knight.TotalDamageTaken == 0f); i++)
        {
            Play.Do("wait 0.05");
        }
        // The knight's 15 damage is raised by half against a peon: 15 × 1.5 = 22.5.
        Assert.Equal(15f * 1.5f, peon.TotalDamageTaken, 3);
        // The peon's 10 damage is cut by a quarter against a knight, then by the knight's 0.1
        // armour: 10 × 0.75 × 0.9 = 6.75.
        Assert.Equal(10f * 0.75f * 0.9f, knight.TotalDamageTaken, 3);
    }

    /// <summary>
    /// A weather penalty applies in its atmosphere only; a setting bonus needs its upgrade. Core
    /// stats keep the values from before both.
    /// </summary>
    [Theory]
    [InlineData(LevelAtmosphere.Snow, false, 15, 0.5f, 10f)]
    [InlineData(LevelAtmosphere.Rain, false, 10, 1f, 10f)]
    [InlineData(LevelAtmosphere.Rain, true, 10, 1f, 20f)]
    public void WeatherAndSettingEffectsChangeAUnitsStats(LevelAtmosphere weather, bool owned, int cost, float speed, float damage)
    {
        Play.Start();
        GameSaveContainer saves = GameSaveContainer.Load();
        if (owned)
        {
            saves.ActiveSave().AddUpgrade("Upgrade_Night");
        }
        GroundUnit unit = new GameObject("Unit").AddComponent<GroundUnit>();
        (unit.Cost, unit.WalkingSpeed, unit.WalkingSpeedVariance, unit.Damage, unit.Upgrades) = (10, 1f, 0f, 10f, new GroundUnit._Upgrade[0]);
        // Snow adds 5 to the cost (10 + 5 = 15) and halves the speed. Rain matches no weather
        // entry, so it changes nothing.
        unit.WeatherEffects = new[] { new GroundUnit._WeatherEffect { LevelAtmosphere = LevelAtmosphere.Snow, Cost = 5, Speed = 0.5f, Damage = 1f, Health = 1f } };
        // The night bonus doubles damage only when Upgrade_Night is owned, which gives 20 in the
        // third case.
        unit.SettingEffects = new[] { new GroundUnit._SettingEffect { LevelSetting = LevelSetting.Night, EffectType = EffectType.Bonus, RequiresUpgrade = true, UpgradeRequired = "Upgrade_Night", Speed = 1f, Damage = 2f, Health = 1f } };
        unit.Initialize(-0.1f, 0, weather, LevelSetting.Night, saves);
        // CoreDamage and CoreSpeed keep 10 and 1 whatever the effects did.
        Assert.Equal((cost, speed, damage, 10f, 1f), (unit.Cost, unit.WalkingSpeed, unit.Damage, unit.CoreDamage, unit.CoreSpeed));
    }

    /// <summary>A dying unit rolls each loot entry of its level against its chance.</summary>
    [Fact]
    public void ADyingUnitDropsTheLootOfItsLevelByChance()
    {
        Play.Start();
        GroundUnit unit = new GameObject("Unit").AddComponent<GroundUnit>();
        unit.LootDrops = new[]
        {
            new GroundUnit._LootDrop { LootType = LootType.Marble, Value = 2f },
            new GroundUnit._LootDrop { LootType = LootType.Health, Value = 5f, Chance = 0f },
            new GroundUnit._LootDrop { LootType = LootType.Lemonade, Value = 5f, Level = 1 }
        };
        // The marble entry has no chance set and drops. The health entry's 0 chance never drops,
        // and the Level 1 lemonade entry does not apply to this unit, so exactly one drop appears.
        unit.TakeDamage(null, 1000f, 0f, 0f);
        LootDrop loot = Assert.Single(All<LootDrop>());
        Assert.Equal((LootType.Marble, 2f), (loot.LootType, loot.LootValue));
    }
}
