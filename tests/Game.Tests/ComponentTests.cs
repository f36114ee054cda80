using System.Linq;
using tk2dRuntime.TileMap;
using UnityEngine;
using Xunit;

/// <summary>The remaining components' jobs, in the scenes and prefabs that hold them, or built as the code implies.</summary>
public class ComponentTests
{
    static T Get<T>(string path) where T : Component
    {
        return Commands.Find(path).GetComponent<T>();
    }

    /// <summary>The HUD's bars show the friend castle's and the hero's health; the security cams blink.</summary>
    [Fact]
    public void HudBarsFollowCastleAndHeroHealthAndSecurityCamsBlink()
    {
        Play.Start("LevelScene");
        Play.Do("wait 10");
        Castle castle = GameObject.Find("FriendCastle").GetComponent<Castle>();
        Player hero = GameObject.Find("Player").GetComponent<Player>();
        castle.TakeDamage(null, castle.MaxHealth * 0.6f);
        hero.TakeDamage(null, hero.MaxHealth * 0.6f, 0f, 0f);
        Play.Do("wait 0.2");
        Assert.Equal(castle.Health / castle.MaxHealth, Get<UISlider>("CastleHealthBar").sliderValue, 3);
        Assert.Equal(hero.Health / hero.MaxHealth, Get<UISlider>("PlayerHealthBar").sliderValue, 3);
        Assert.Contains("sprite filledSprite: Gameplay_UI_HealthBar_Fill_Base2", Play.Screen());
        Assert.Equal("Gameplay_UI_Hero1", Get<PlayerHealthBar>("PlayerHealthBar").playerSprite.spriteName);
        Play.Do("wait 1");
        Assert.Equal("Gameplay_UI_Hero0", Get<PlayerHealthBar>("PlayerHealthBar").playerSprite.spriteName);

        MinimapSecurityCam cam = Get<MinimapSecurityCam>("TankCam");
        float dot = cam.RecordDot.alpha;
        Play.Do("wait 1");
        Assert.Equal(1f - dot, cam.RecordDot.alpha);
        Assert.InRange(cam.WarningText.alpha, 0.2f, 0.99f);
        Assert.Empty(Play.Errors());
    }

    /// <summary>A hit on a unit shows its health bar and a red damage number over it; both fade.</summary>
    [Fact]
    public void AHitUnitShowsItsHealthBarAndDamageNumber()
    {
        Play.Start("LevelScene");
        Play.Do("wait 4");
        GroundUnit peon = EngineRuntime.AllObjects.Select(go => go.GetComponent<GroundUnit>()).First(u => u != null && u.Team == Team.Foe);
        peon.TakeDamage(null, peon.MaxHealth * 0.5f, 0f, 0f);
        tk2dTextMesh pain = peon.PainStencil.GetComponent<tk2dTextMesh>();
        Assert.Equal(("+" + (int)(peon.MaxHealth * 0.5f), 1f), (pain.text, pain.color.a));
        Play.Do("wait 0.1");
        tk2dAnimatedSprite bar = peon.UnitUI.healthBar;
        Assert.Equal((0.5f, 0, 1f), (bar.scale.x, bar.GetClipIdByName("orange"), bar.color.a));
        Play.Do("wait 2.5");
        Assert.True(pain.color.a < 0.001f && bar.color.a == 0f);
        Assert.Empty(Play.Errors());
    }

    /// <summary>The first time through level 0 its tutorial (Tutorials/Move) joins the UI, fades in, then out, and goes.</summary>
    [Fact]
    public void TheFirstLevelsTutorialShowsUnderTheUiThenGoes()
    {
        Play.Start("LevelScene");
        Play.Do("wait 9");
        TutorialPopup tutorial = GameObject.Find("Move(Clone)").GetComponent<TutorialPopup>();
        Assert.Equal("UI Root (2D)", tutorial.transform.parent.name);
        Assert.Contains("label TextLabel: Tap left or right of the hero to walk.", Play.Screen());
        Play.Do("wait 8");
        Assert.True(tutorial == null);
        Assert.DoesNotContain(Play.Screen(), l => l.StartsWith("label TextLabel"));
    }

    /// <summary>
    /// A tutorial set to slide in waits offset by StartPosition, joins the UI, fades, slides back out
    /// and goes; the popup for the friend the first win unlocks shows its sub label.
    /// </summary>
    [Fact]
    public void ASlideInTutorialGoesAndTheNewFriendPopupShowsItsSubLabel()
    {
        Play.Start("LevelScene");
        TutorialPopup tutorial = ((GameObject)Object.Instantiate(Resources.Load("Tutorials/Move"))).GetComponent<TutorialPopup>();
        (tutorial.ShouldSlideIn, tutorial.StartPosition) = (true, new Vector3(0f, -1f, 0f));
        Play.Do("wait 1");
        Assert.Equal(new Vector3(0f, -1f, 0f), tutorial.transform.localPosition);
        Play.Do("wait 9");
        Assert.Equal("UI Root (2D)", tutorial.transform.parent.name);
        Play.Do("wait 12");
        Assert.True(tutorial == null);

        GameObject.Find("FoeCastle").GetComponent<Castle>().TakeDamage(null, 1e6f);
        Play.Do("wait 5", "touch 100 100", "wait 0.2", "release", "wait 2");
        Assert.Contains("label SubLabel: Tap to continue", Play.Screen());
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// Winning level 0 the first time: the win tutorial, then the popup for the friend it unlocks,
    /// each closed by a touch, then the result screen.
    /// </summary>
    [Fact]
    public void AFirstWinShowsTheTutorialThenTheNewFriendEachClosedByATouch()
    {
        Play.Start("LevelScene");
        Play.Do("wait 10");
        GameObject.Find("FoeCastle").GetComponent<Castle>().TakeDamage(null, 1e6f);
        Play.Do("wait 5");
        UITutorialPopup tutorial = Get<UITutorialPopup>("TutorialPopup0");
        Assert.True(tutorial.IsVisible && tutorial.transform.localScale.x > 0.9f);
        Play.Do("touch 100 100", "wait 0.2", "release", "wait 2");
        Assert.False(tutorial.IsVisible);
        Assert.Contains("label NameLabel: Peon", Play.Screen());
        Assert.Contains("sprite CoreSprite: Tutorial_popup_newfriend", Play.Screen());
        Play.Do("touch 100 100", "wait 0.2", "release", "wait 3");
        Assert.DoesNotContain("label NameLabel: Peon", Play.Screen());
        Assert.Contains("sprite PlayerSprite: GameplayResult_Popup_VictoryOverlay", Play.Screen());
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// The menu camera fits the view's width; on the overview the treehouse sparks (its heal sounds
    /// only while the overview is up), the patrol unit and the tank walk, the fat kid's head bobs;
    /// the upgrades button swings.
    /// </summary>
    [Fact]
    public void MenuCameraFitsAndTheOverviewsPropsMove()
    {
        Play.ToMenu();
        Assert.Equal(1.3333333f / 1.5f, Camera.main.orthographicSize, 4);
        Assert.DoesNotContain(EngineRuntime.Log, l => l.Contains("Castle_Heal"));
        Play.Do("click OverviewButton", "wait 2");
        Transform patrol = Commands.Find("PatrolUnit").transform, tank = Commands.Find("Tank").transform;
        Transform head = Get<OverviewScreen_FatKid>("FatKid").HeadTransform;
        (float, float, float) before = (patrol.position.x, tank.position.x, head.localPosition.y);
        bool sparked = false;
        for (int i = 0; i < 180; i++)
        {
            EngineRuntime.Step();
            sparked |= Play.Screen().Contains("sprite InsideSprite: MainPlayground_TreeHouse_Inside1");
        }
        Assert.True(sparked);
        Assert.Contains(EngineRuntime.Log, l => l.StartsWith("AudioController: Play Castle_Heal_a"));
        Assert.True(patrol.position.x != before.Item1 && tank.position.x != before.Item2 && head.localPosition.y != before.Item3);
        SwingingButton swing = EngineRuntime.AllObjects.Select(go => go.GetComponent<SwingingButton>()).First(b => b != null);
        Assert.NotEqual(0f, swing.RotatingTransform.localRotation.z);
        Assert.Empty(Play.Errors());
    }

    /// <summary>The net tower's trigger hands a foe that walks in to the tower, which nets it after its delay.</summary>
    [Fact]
    public void TheNetTowersTriggerCatchesAFoeThatWalksIn()
    {
        Play.Start();
        TowerNet net = ((GameObject)Object.Instantiate(Resources.Load("Special/TowerNet"))).GetComponent<TowerNet>();
        net.Initialize(GameSaveContainer.Load());
        GroundUnit foe = Box(new GameObject("Bully"), 0f, 0.2f).AddComponent<GroundUnit>();
        foe.Team = Team.Foe;
        foe.Health = 100f;
        Play.Do("wait 2.5");
        Assert.Equal(TowerState.Ready, net.TowerState);
        foe.transform.position = net.transform.position;
        Play.Do("wait 0.5");
        Assert.Equal(TowerState.Attacking, net.TowerState);
        Play.Do("wait 1");
        Assert.True(foe.Health <= 0f && foe.transform.position.x == 10000f);
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// The older units on a level's ground: a gunner and the hero's slingshot find the grenadier
    /// ahead and fire, the grenadier fires back at the gunner; each shot flies to its target and hits.
    /// </summary>
    [Fact]
    public void OldStyleGunnerAndHeroFindAFoeAndFireAndItFiresBack()
    {
        Play.Start();
        var (gunner, grenadier, hero) = OldStyleField(-0.6f, 0.5f, MovementDirection.Right);
        Play.Do("wait 1.5");
        Assert.Equal<GroundUnit_old>(new GroundUnit_old[] { grenadier, grenadier, gunner }, new[] { gunner.target, hero.slingshotTarget, grenadier.target });
        Assert.Equal((1000f - 90f - 45f, 910f, 1f), (grenadier.Health, gunner.Health, hero.healthBar.sliderValue));
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// MusicManager plays a track and fades it out before the next; its mute (music_muted) quiets
    /// the track and is kept in the prefs, so the next program's MusicManager plays muted.
    /// </summary>
    [Fact]
    public void MusicManagerFadesToTheNextTrackAndItsMuteIsKept()
    {
        Play.Start();
        MusicManager.Instance.Play("MenuTheme");
        AudioSource menu = GameObject.Find("MenuTheme(Clone)").GetComponent<AudioSource>();
        Assert.True(menu.isPlaying && menu.volume == 0.5f);
        MusicManager.Instance.Play("SpringTheme");
        Play.Do("wait 1");
        AudioSource spring = GameObject.Find("SpringTheme(Clone)").GetComponent<AudioSource>();
        Assert.True(menu == null && spring.isPlaying && spring.volume > 0.3f);
        MusicManager.Muted = true;
        Assert.Equal(0.0001f, spring.volume);
        PlayerPrefs.Save(); // as the engine does when the program quits

        Play.Start(keepData: true);
        Assert.True(MusicManager.Muted);
        _ = MusicManager.Instance; // made on first use, started the next frame
        Play.Do("wait 0.1");
        MusicManager.Instance.Play("MenuTheme");
        Assert.Equal(0.0001f, GameObject.Find("MenuTheme(Clone)").GetComponent<AudioSource>().volume);
    }

    /// <summary>SoundManager plays the source mapped to a sound type unless its mute (sound_muted) is set.</summary>
    [Fact]
    public void SoundManagerPlaysMappedSoundsUnlessMuted()
    {
        Play.Start();
        GameObject go = new GameObject("SoundManager");
        go.active = false;
        go.AddComponent<SoundManager>().sounds = new[] { new SoundManager.SoundMapping { type = SoundType.Click }, new SoundManager.SoundMapping { type = SoundType.Drop } };
        go.active = true;
        SoundManager.muted = true;
        SoundManager.Play(SoundType.Click);
        Assert.False(go.transform.Find("Click").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("sound_muted"));
        SoundManager.muted = false;
        SoundManager.Play(SoundType.Click);
        SoundManager.Play(SoundType.Slam);
        Assert.True(go.transform.Find("Click").GetComponent<AudioSource>().isPlaying);
        Assert.False(go.transform.Find("Drop").GetComponent<AudioSource>().isPlaying);
    }

    /// <summary>
    /// The viewport camera fits its rect and size to two corner widgets on the main camera's
    /// screen; a snapping panel, when released, springs to the item nearest it.
    /// </summary>
    [Fact]
    public void AViewportFitsItsCornersAndASnappingPanelSpringsToTheNearestItem()
    {
        Play.Start();
        new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 320f; // a pixel a unit
        Camera camera = new GameObject("ViewportCamera").AddComponent<Camera>();
        UIViewport viewport = camera.gameObject.AddComponent<UIViewport>();
        viewport.topLeft = At("TopLeft", -240f, 160f);
        viewport.bottomRight = At("BottomRight", 240f, -160f);
        viewport.fullSize = 2f;
        SnappingPanel panel = At("Panel", 2.6f, 0f).gameObject.AddComponent<SnappingPanel>();
        panel.Items = new[] { At("Item0", 1f, 0f), At("Item1", 3f, 0f) };
        Play.Do("wait 0.1");
        panel.gameObject.SendMessage("OnPress", false);
        Play.Do("wait 2");
        Assert.Equal((new Rect(0.25f, 0.25f, 0.5f, 0.5f), 1f), (camera.rect, camera.orthographicSize));
        Assert.Equal(3f, panel.transform.position.x, 2);
    }

    /// <summary>
    /// A mini tank (its placeholders wired as a prefab's) drives at the friends, fires its cannon
    /// at one in range, and when beaten sinks: its flash and dust go and it dims.
    /// </summary>
    [Fact]
    public void AMiniTankDrivesFiresItsCannonAndSinksWhenBeaten()
    {
        Play.Start();
        Object.Instantiate(Resources.Load("Locations/Playground_Day"));
        GroundUnit friend = Box(new GameObject("Friend"), -0.5f, 0.2f, 1f).AddComponent<GroundUnit>();
        friend.Team = Team.Friend;
        friend.Health = 1000f;
        EngineRuntime.Wire(friend);
        GameObject go = Box(new GameObject("MiniTank"), 1.2f, 0.4f, 0.4f);
        go.active = false;
        MiniTank tank = go.AddComponent<MiniTank>();
        EngineRuntime.Wire(tank);
        go.active = true;
        tank.Team = Team.Foe;
        tank.ProjectilePrefab = ((GameObject)Resources.Load("Projectiles/GroundUnitProjectile")).GetComponent<GroundUnitProjectile>();
        tank.MaxProjectileTargetSeekDistance = 1.5f;
        tank.WalkingSpeed = 0.3f;
        tank.Initialize(0f, 0, LevelAtmosphere.None, LevelSetting.Day, GameSaveContainer.Load());
        Play.Do("wait 1");
        Assert.True(tank.transform.position.x < 1.2f && tank.cannonSprite.GetClipIdByName("on") == 0);
        Play.Do("wait 3");
        Assert.True(friend.Health < 1000f && tank.cannonFireSprite.GetClipIdByName("attack") == 0);
        tank.TakeDamage(null, 1e6f, 0f, 0f);
        Play.Do("wait 1.5");
        Assert.True(tank.cannonFireSprite == null && tank.dustSprite == null);
        Assert.Equal(0.3f, tank.wheelsSprite.color.r, 3);
        Assert.InRange(tank.Base.localPosition.y, -0.1001f, -0.09f);
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// A 2x2 tile map of one-quad box tiles, built as a tile map builds itself: four quads to draw
    /// (16 vertices, 8 triangles) and one welded collider of 18 corners, the walls between tiles
    /// gone (16 of 32 triangles stay).
    /// </summary>
    [Fact]
    public void TheBuildersGiveA2x2MapsRenderAndColliderMeshes()
    {
        Play.Start();
        var tile = new tk2dSpriteDefinition
        {
            positions = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 0f) },
            uvs = new Vector2[4],
            indices = new[] { 0, 3, 1, 2, 3, 0 },
            colliderType = tk2dSpriteDefinition.ColliderType.Box,
            colliderVertices = new[] { new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0.5f) }
        };
        GameObject chunkObject = new GameObject("Chunk");
        chunkObject.AddComponent<MeshFilter>();
        chunkObject.AddComponent<Renderer>();
        var chunk = new SpriteChunk { spriteIds = new[] { 0, 0, 0, 0 }, gameObject = chunkObject };
        tk2dTileMap map = new GameObject("TileMap").AddComponent<tk2dTileMap>();
        map.partitionSizeX = map.partitionSizeY = 2;
        map.data = new tk2dTileMapData { tilePrefabs = new Object[1], Layers = new[] { new LayerInfo() } };
        map.SpriteCollectionInst = new tk2dSpriteCollectionData { materials = new[] { new Material() }, spriteDefinitions = new[] { tile } };
        map.Layers = new[] { new Layer { numColumns = 1, numRows = 1, divX = 2, divY = 2, chunks = new[] { chunk } } };
        map.ColorChannel = new ColorChannel();

        RenderMeshBuilder.Build(map, false, true);
        ColliderBuilder.Build(map);
        Assert.Equal((16, 24, new Vector3(2f, 2f, 0f)), (chunk.mesh.vertices.Length, chunk.mesh.triangles.Length, chunk.mesh.vertices[15]));
        Assert.Equal((18, 48), (chunk.colliderMesh.vertices.Length, chunk.colliderMesh.triangles.Length));
        Assert.Same(chunk.mesh, chunkObject.GetComponent<MeshFilter>().sharedMesh);
        Assert.Same(chunk.colliderMesh, chunkObject.GetComponent<MeshCollider>().sharedMesh);
    }

    /// <summary>The loadout's sliding panels: the unit panels slide in to their place, the perk panels wait off by their slide.</summary>
    [Fact]
    public void TheLoadoutsUnitPanelsSlideInAndThePerkPanelsWaitOff()
    {
        Play.Start("LoadoutScene");
        Play.Do("wait 2");
        Assert.Equal(Vector3.zero, Commands.Find("BottomLeftPanel_Units").transform.localPosition);
        Assert.Equal(new Vector3(-600f, 0f, 0f), Commands.Find("BottomLeftPanel_SpecialAttacks").transform.localPosition);
        Assert.Empty(Play.Errors());
    }

    static Transform At(string name, float x, float y)
    {
        Transform t = new GameObject(name).transform;
        t.position = new Vector3(x, y, 0f);
        return t;
    }

    static T OldUnit<T>(string name, float x, Team team, float range) where T : GroundUnit_old
    {
        GameObject go = Box(new GameObject(name), x, 0.2f, 0.4f);
        new GameObject("AnimatedSprite").AddComponent<tk2dAnimatedSprite>().transform.parent = go.transform;
        T unit = go.AddComponent<T>();
        unit.Team = team;
        unit.ChargeDirection = MovementDirection.Right;
        unit.TargetSeekRangeDistance = unit.TargetAttackRangeDistance = range;
        return unit;
    }

    /// <summary>
    /// A level's ground with the older units, each with its shot: a friend gunner and a foe grenadier
    /// facing each other, and the hero at heroX charging as given.
    /// </summary>
    static (AllyGunner, EnemyGrenadier, PlayerController) OldStyleField(float heroX, float heroRange, MovementDirection heroCharge)
    {
        Object.Instantiate(Resources.Load("Locations/Playground_Day"));
        AllyGunner gunner = OldUnit<AllyGunner>("Gunner", -0.25f, Team.Friend, 1f);
        gunner.ProjectilePrefab = Shot<AllyGunnerProjectile>();
        EnemyGrenadier grenadier = OldUnit<EnemyGrenadier>("Grenadier", 0.25f, Team.Foe, 0.6f);
        grenadier.ChargeDirection = MovementDirection.Left;
        grenadier.ProjectilePrefab = Shot<EnemyGrenadierProjectile>();
        PlayerController hero = OldUnit<PlayerController>("Hero", heroX, Team.Friend, heroRange);
        hero.ChargeDirection = heroCharge;
        hero.ProjectilePrefab = Shot<PlayerSlingshotProjectile>();
        hero.healthBar = new GameObject("HealthBar").AddComponent<UISlider>();
        return (gunner, grenadier, hero);
    }

    /// <summary>A projectile template as a prefab holds it: kept off (under an inactive holder), so only its copies run.</summary>
    static Transform Shot<T>() where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name), holder = new GameObject("Prefabs");
        holder.active = false;
        go.transform.parent = holder.transform;
        new GameObject("AnimatedSprite").AddComponent<tk2dAnimatedSprite>().transform.parent = go.transform;
        return go.AddComponent<T>().transform;
    }

    static GameObject Box(GameObject go, float x, float width, float height = 0.2f)
    {
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>().size = new Vector3(width, height, 10f);
        return go;
    }

    /// <summary>
    /// The older units' shots (the hero's slingshot at a foe on its left, a gunner's, a grenadier's)
    /// play their impact and go when their target is destroyed in flight; the idle hero then faces right.
    /// </summary>
    [Fact]
    public void OldStyleShotsGoWhenTheirTargetIsDestroyedAndTheIdleHeroFacesRight()
    {
        Play.Start();
        var (gunner, grenadier, hero) = OldStyleField(1f, 0.3f, MovementDirection.Left);
        Play.Do("wait 0.5");
        Assert.Equal(3, EngineRuntime.AllObjects.Count(go => go.name.EndsWith("Projectile(Clone)")));
        Object.Destroy(gunner.gameObject);
        Object.Destroy(grenadier.gameObject);
        Play.Do("wait 1.5");
        Assert.DoesNotContain(EngineRuntime.AllObjects, go => go.name.EndsWith("Projectile(Clone)"));
        Assert.Equal((1f, 1f), (hero.transform.localScale.x, hero.transform.Find("AnimatedSprite").localScale.x));
        Assert.Empty(Play.Errors());
    }

    /// <summary>
    /// The tank boss in a scene with no minimap drives on all the same; a unit's health bar draws
    /// in front of its background.
    /// </summary>
    [Fact]
    public void ATankWithNoMinimapDrivesAndAUnitsHealthBarDrawsOverItsBackground()
    {
        Play.Start();
        Object.Instantiate(Resources.Load("Locations/Playground_Day"));
        Tank tank = ((GameObject)Object.Instantiate(Resources.Load("Units/FoeTank"))).GetComponent<Tank>();
        tank.transform.position = new Vector3(1.5f, 0f, 0f);
        tank.Initialize(0f, 1, LevelAtmosphere.None, LevelSetting.Day, GameSaveContainer.Load());
        Play.Do("wait 2");
        Assert.True(tank.transform.position.x < 1.5f);
        UnitUI ui = tank.UnitUI;
        Assert.True(ui.healthBar.transform.position.z < ui.healthBarBG.transform.position.z);
        Assert.Empty(Play.Errors());
    }
}
