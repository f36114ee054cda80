using UnityEngine;
using Xunit;

public class CombatPartsTests
{
    [Fact]
    public void CastleHealthFromLevelAndOwnedUpgradesGoesDownToZero()
    {
        Play.Start();
        GameSaveContainer container = GameSaveContainer.Load();
        container.ActiveSave().AddUpgrade("Upgrade_Castle_lvl2");
        Castle friend = MakeCastle(Team.Friend), foe = MakeCastle(Team.Foe);
        friend.Initialize(0, container);
        foe.Initialize(2, container);
        Assert.Equal((1250f, 1250f), (friend.Health, friend.MaxHealth));
        Assert.Equal(2000f, foe.Health);

        Assert.Equal(250f, friend.TakeDamage(null, 1000f));
        Assert.Equal(0f, friend.TakeDamage(null, 400f));
        Assert.Equal((0f, CastleState.Dead), (friend.Health, friend.State));
    }

    static Castle MakeCastle(Team team)
    {
        Castle castle = new GameObject("Castle").AddComponent<Castle>();
        castle.Team = team;
        castle.Upgrades = new[] { new Castle._Upgrade { IDTag = "Upgrade_Castle_lvl2", Health = 250f }, new Castle._Upgrade { IDTag = "Upgrade_Castle_lvl3", Health = 400f } };
        return castle;
    }

    /// <summary>
    /// A friend Spitballers tower sees a foe unit in its trigger and fires; the spitball flies to
    /// the unit and hits it through its own trigger with the tower's damage and debuff. The unit is
    /// the smallest that takes a hit: a GroundUnit with a box, not initialized (so it stands still).
    /// </summary>
    [Fact]
    public void SpitballFromATowerHitsAFoeUnitItReaches()
    {
        Play.Start();
        GroundUnit unit = Box(new GameObject("Bully"), 1.5f, 0.2f).AddComponent<GroundUnit>();
        unit.Team = Team.Foe;
        unit.Health = 100f;

        GameObject spitball = Box(new GameObject("Spitball"), -10f, 0.2f);
        new GameObject("AnimatedSprite").AddComponent<tk2dAnimatedSprite>().transform.parent = spitball.transform;
        spitball.AddComponent<SpitballersProjectile>().Speed = 1f;

        Spitballers tower = Box(new GameObject("Spitballers"), 0f, 4f).AddComponent<Spitballers>();
        tower.sprite = tower.gameObject.AddComponent<tk2dAnimatedSprite>();
        tower.Team = Team.Friend;
        tower.ProjectilePrefabs = new[] { spitball.transform };
        tower.TriggerActiveTime = 5f;
        tower.RechargeTime = 10f;
        tower.Initialize(2);

        Play.Do("wait 1");
        Assert.Equal(100f, unit.Health);
        Play.Do("wait 1");
        Assert.Equal((70f, 2f), (unit.Health, unit.DebuffDelay));
        Assert.Empty(Play.Errors());
    }

    static GameObject Box(GameObject go, float x, float width)
    {
        go.transform.position = new Vector3(x, -0.1f, 0f);
        go.AddComponent<BoxCollider>().size = new Vector3(width, 0.2f, 1f);
        return go;
    }

    /// <summary>Two foe units walk into a shot while its delay runs: it hits only one of them.</summary>
    [Fact]
    public void AShotWhoseDelayRunsHitsOnlyOneOfTwoUnitsInIt()
    {
        Play.Start();
        GroundUnit one = Box(new GameObject("Bully0"), 0f, 0.2f).AddComponent<GroundUnit>();
        GroundUnit two = Box(new GameObject("Bully1"), 0.05f, 0.2f).AddComponent<GroundUnit>();
        one.Team = two.Team = Team.Foe;
        one.Health = two.Health = 100f;
        NoTargetProjectile shot = ((GameObject)Object.Instantiate(Resources.Load("Projectiles/NoTargetProjectile"))).GetComponent<NoTargetProjectile>();
        shot.transform.position = new Vector3(0f, -0.1f, 0f);
        (shot.Team, shot.Damage, shot.Delay) = (Team.Friend, 30f, 0.5f);
        Play.Do("wait 1");
        Assert.Equal(170f, one.Health + two.Health);
        Assert.Empty(Play.Errors());
    }
}
