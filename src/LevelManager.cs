/*
 * Runs one level: Start launches a setup coroutine that loads the save and the level config, then
 * builds the world, the player, both castles, the unit and special definitions, any towers and
 * tutorials, and plays the intro before it sets shouldUpdate. From then on Update ticks the clock,
 * build currency, the boost timer and the cooldowns, turns dead units into score and stat strings,
 * checks for a win or loss, and fires timed popup messages. SpawnGroundUnit and DoSpecialAttack
 * spend BuildCurrency and restart per-type cooldowns kept in definitions read from temporary
 * prefab instances, and the afford, recharge and ready helpers query that same state. Once _WrapUp
 * starts it clears shouldUpdate, so it runs only once. Pause sets the static IsPaused flag, which
 * makes Update skip its tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Its UI references are assigned in the scene, while sceneLoader, gameSaveContainer, levelConfig,
/// Player and the castles are filled in at runtime by _Initialize.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public MinimapBar MinimapBar;

    /// <summary>
    /// Seconds of unpaused play per build-currency tick; Update adds one point, times the boost
    /// multiplier while boosted, each time the accumulator passes this value.
    /// </summary>
    public float BuildCurrencyRate = 1.0f;
    public int BuildCurrency;
    /// <summary>
    /// Ceiling for BuildCurrency; ticks that would pass it are clamped, though spending can take
    /// the balance lower.
    /// </summary>
    public int BuildCurrencyMax;

    /// <summary>
    /// Applied to currency ticks only while CurrencyBoostTimer is positive; DoSpecialAttack sets it
    /// to 2, 3 or 4 and Update resets it to 1 when the timer runs out.
    /// </summary>
    public int CurrencyBoostMultiplier = 1;

    /// <summary>
    /// Resolved in _Initialize from the active save's campaign and level, and used to pick the
    /// Config/Levels prefab and to gate tutorials.
    /// </summary>
    public int LevelID;
    
    /// <summary>
    /// Static, so a value left from an earlier level would persist; Start resets it to false and
    /// Pause sets it, and Update skips its whole tick while it is true.
    /// </summary>
    public static bool IsPaused = false;

    /// <summary>
    /// Foe deaths add their ScoreValue, friend deaths add theirs too, and the total is floored at 0
    /// only in the friend branch.
    /// </summary>
    public int score;
    public int marblesCollected;
    public int megaMarblesCollected;
    /// <summary>
    /// Seconds of unpaused play since setup finished; compared with levelConfig.TimeTarget to
    /// recolor the minimap clock.
    /// </summary>
    public float levelDuration;
    /// <summary>
    /// Each key holds one comma-joined string, built by AppendStatTracking and read back split by
    /// GetStatTracking.
    /// </summary>
    public Dictionary<LevelStatTrackingKey, string> LevelStatTracking = new Dictionary<LevelStatTrackingKey, string>();

    public Castle FriendCastle;
    public Castle FoeCastle;

    /// <summary>
    /// Set to Ready after the intro and to Won or Lost just before _WrapUp starts; _WrapUp reads it
    /// to pick the cheer or the boo.
    /// </summary>
    public LevelState LevelState;
    /// <summary>
    /// Size of the configured wave for a normal level, or -1 for a looping one;
    /// NumberOfRemainingFoes instead counts the foes still in foeUnits.
    /// </summary>
    public int NumberOfFoes;
    public int NumberOfRemainingFoes { get { return foeUnits.Count; } }

    public MenuItemAnimator[] UIPanels;
    public ResultScreen ResultScreen;
    public IntroPanel IntroPanel;
    public MessagePanel MessagePanelLeft;
    public MessagePanel MessagePanelRight;
    public AchievementPanel AchievementPanel;

    public LevelConfig levelConfig;
    public GameSaveContainer gameSaveContainer;
    public SceneLoader sceneLoader;
    public PausePanel PausePanel;

    public Player Player;

    /// <summary>
    /// Seconds left on the currency boost; it counts down only in unpaused Update frames.
    /// </summary>
    public float CurrencyBoostTimer = 0.0f;

    /// <summary>
    /// Built once from the save's chosen team; each definition's countdown falls every frame and is
    /// reset when that type is spawned.
    /// </summary>
    Dictionary<GroundUnitType, GroundUnitDefinition> availableGroundUnits = new Dictionary<GroundUnitType, GroundUnitDefinition>();
    /// <summary>
    /// Built once from the save's special attacks; the countdowns work the same way, reset by
    /// DoSpecialAttack.
    /// </summary>
    Dictionary<SpecialAttackType, SpecialAttackDefinition> availableSpecialAttacks = new Dictionary<SpecialAttackType, SpecialAttackDefinition>();

    /// <summary>
    /// Living units per side, stored as GroundUnit objects in untyped lists; Update removes dead
    /// ones after scoring them, and both lists are handed to the nuke.
    /// </summary>
    System.Collections.ArrayList friendUnits = new System.Collections.ArrayList();
    System.Collections.ArrayList foeUnits = new System.Collections.ArrayList();

    /// <summary>
    /// Found by name in the loaded world; new friend units and the swarm start at the friend point,
    /// foes at the foe point.
    /// </summary>
    GameObject friendSpawnPoint;
    GameObject foeSpawnPoint;

    /// <summary>
    /// Carries leftover seconds between ticks, so the currency earned does not depend on frame
    /// length.
    /// </summary>
    float buildCurrencyAccumulator;

    /// <summary>
    /// False until _Initialize finishes the intro and false again once _WrapUp starts; it gates all
    /// of Update.
    /// </summary>
    bool shouldUpdate;

    /// <summary>
    /// Copies of the configured messages whose Delay fields Update counts down; null when the level
    /// has none.
    /// </summary>
    LevelConfig._Message[] popupMessages; 

    /// <summary>
    /// Optional particle systems from the atmosphere prefab, paused and resumed by Pause; they stay
    /// null when the atmosphere is None or lacks those children.
    /// </summary>
    ParticleSystem particleSystem;
    ParticleSystem particleSystem2;

    // Use this for initialization
    void Start()
    {
        LevelManager.IsPaused = false;

        // The loader object is optional; when it is absent, the dismiss step near the end of
        // _Initialize is skipped.
        GameObject sceneLoaderObj = GameObject.Find("SceneLoader");
        if (sceneLoaderObj != null)
        {
            sceneLoader = sceneLoaderObj.GetComponent<SceneLoader>();
        }
        // Setup runs as a coroutine so it can wait frames and seconds; Update stays idle in the
        // meantime because shouldUpdate is still false.
        StartCoroutine(_Initialize());
    }

    /// <summary>
    /// Builds the level in a fixed order: save and config first, since most later steps read them,
    /// then the world, player, castles, definitions, UI containers, units and towers, and then the
    /// intro sequence.
    /// </summary>
    IEnumerator _Initialize()
    {
        gameSaveContainer = GameSaveContainer.Load();
        string CurrentLevelObjectId = gameSaveContainer.ActiveSave().CurrentLevel;
        string CurrentCampaign = gameSaveContainer.ActiveSave().CurrentCampaign;
        this.LevelID = GameSave.GetLevelIDFromCampaignAndLevel(CurrentCampaign, CurrentLevelObjectId);
        // Example: LevelID 12 loads the Resources prefab Config/Levels/Level12.
        levelConfig = ((GameObject)GameObject.Instantiate(Resources.Load("Config/Levels/Level" + LevelID))).GetComponent<LevelConfig>();

        // Second, load the location resource
        var World = ((GameObject)GameObject.Instantiate(Resources.Load("Locations/" + levelConfig.Location + "_" + levelConfig.Setting))).transform;
        yield return 0;

        Player = ((GameObject)GameObject.Instantiate(Resources.Load("Units/Player"))).GetComponent<Player>();
        Player.name = "Player";
        // The follow camera gets the player transform here and its speed later, after
        // Player.Initialize.
        PlayerFollowCamera playerCam = Camera.mainCamera.GetComponent<PlayerFollowCamera>();
        playerCam.Player = Player.transform;

        this.MinimapBar.SetLocation(levelConfig.Location);
        this.MinimapBar.RegisterMinimapIcon(Player);

        friendSpawnPoint = GameObject.Find("FriendSpawnPoint");
        foeSpawnPoint = GameObject.Find("FoeSpawnPoint");

        FriendCastle = ((GameObject)GameObject.Instantiate(Resources.Load("Castle/FriendCastle"))).GetComponent<Castle>();
        FriendCastle.name = "FriendCastle";
        FoeCastle = ((GameObject)GameObject.Instantiate(Resources.Load("Castle/FoeCastle"))).GetComponent<Castle>();
        FoeCastle.name = "FoeCastle";
        // Both castles are parented to the root of the loaded location.
        FriendCastle.transform.parent = World;
        FoeCastle.transform.parent = World;

        // The friend castle always starts at level 0; the foe castle's level comes from the
        // config.
        FriendCastle.Initialize(0, this.gameSaveContainer);
        FoeCastle.Initialize(levelConfig.EnemyCastleLevel, this.gameSaveContainer);

        if (levelConfig.Atmosphere != LevelAtmosphere.None)
        {     
            // The atmosphere is parented to the camera, and its optional children named
            // ParticleSystem and ParticleSystem2 are kept so Pause can reach them.
            Transform t = ((GameObject)GameObject.Instantiate(Resources.Load("Atmosphere/" + levelConfig.Atmosphere))).transform;
            t.parent = Camera.mainCamera.transform;

            var pt = t.Find("ParticleSystem");
            if (pt)
            {
                this.particleSystem = pt.GetComponent<ParticleSystem>();
            }
            pt = t.Find("ParticleSystem2");
            if (pt)
            {
                this.particleSystem2 = pt.GetComponent<ParticleSystem>();
            }       
        }

        // The definitions are built here, before the button containers below are handed this
        // manager.
        availableGroundUnits = LoadSelectedUnits();
        availableSpecialAttacks = LoadSelectedSpecialAttacks();

        if (levelConfig.Messages.Length > 0)
        {
            popupMessages = new LevelConfig._Message[levelConfig.Messages.Length];
            for (int i = 0; i < popupMessages.Length; i++)
            {   //need to create new gameObjects rather than copying the reference to the existing ones since we modify the values
                popupMessages[i] = new LevelConfig._Message();
                popupMessages[i].Title = levelConfig.Messages[i].Title;
                popupMessages[i].SubTitle = levelConfig.Messages[i].SubTitle;
                popupMessages[i].Icon0 = levelConfig.Messages[i].Icon0;
                popupMessages[i].Icon1 = levelConfig.Messages[i].Icon1;
                popupMessages[i].Side = levelConfig.Messages[i].Side;
                popupMessages[i].Delay = levelConfig.Messages[i].Delay;
                popupMessages[i].HangDelay = levelConfig.Messages[i].HangDelay;
                popupMessages[i].Sound = levelConfig.Messages[i].Sound;
            }
        }

        GameObject.Find("GroundUnitButtonContainer").GetComponent<GroundUnitButtonContainer>().Initialize(this);
        GameObject.Find("SpecialAttackButtonContainer").GetComponent<SpecialAttackButtonContainer>().Initialize(this);
        
        // The boss check comes first, so a boss level plays the boss theme whatever its location;
        // any location other than Street or Snow falls through to the spring theme.
        if (gameSaveContainer.ActiveSave().CurrentLevelIsBossLevel())
        {
            AudioController.PlayMusic("BossTheme");
        }
        else if (levelConfig.Location == LevelLocation.Street)
        {
            AudioController.PlayMusic("SummerTheme");
        }
        else if (levelConfig.Location == LevelLocation.Snow)
        {
            AudioController.PlayMusic("WinterTheme");
        }
        else
        {
            AudioController.PlayMusic("SpringTheme");
        }

        // The camera's horizontal speed is read after Player.Initialize, so it matches the walking
        // speed as it stands then.
        Player.Initialize(GroundUnit.PlayerY, 0, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
        playerCam.xSpeed = this.Player.WalkingSpeed;

        // Example: a normal level with 8 configured units sets NumberOfFoes to 8; a looping level
        // uses -1 because its wave is spawned again each time foeUnits empties.
        if (!levelConfig.Looping)
            NumberOfFoes = levelConfig.Units.Length;
        else
            NumberOfFoes = -1;

        // Spawns the whole configured wave at once, with each unit's configured Delay passed on as
        // its EntryDelay.
        LoadEnemyUnits();

        // The friend towers depend on upgrades in the save; each one is instantiated and
        // initialized from the save container.
        if (gameSaveContainer.ActiveSave().HasUpgrade("Unlock_TowerArchers"))
        {
            GameObject archersObj = (GameObject)Instantiate(Resources.Load("Special/FriendArchers"));
            Archers archers = archersObj.GetComponent<Archers>();
            archers.Initialize(gameSaveContainer);
        }

        if (gameSaveContainer.ActiveSave().HasUpgrade("Unlock_TowerNet"))
        {
            GameObject towerNetObj = (GameObject)Instantiate(Resources.Load("Special/TowerNet"));
            TowerNet towerNet = towerNetObj.GetComponent<TowerNet>();
            towerNet.Initialize(gameSaveContainer);
        }

        // The foe tower gets a local position chosen by location; locations not listed keep the
        // prefab's own position.
        if (levelConfig.TowerActive)
        {
            GameObject originalTower = (GameObject)Instantiate(Resources.Load("Special/FoeSpitballers"));
            Spitballers eTower = originalTower.GetComponent<Spitballers>();
            eTower.Initialize(levelConfig.TowerLevel);

            if (levelConfig.Location == LevelLocation.Playground)
            {
                eTower.transform.localPosition = new Vector3(1.78f, 0.755f, eTower.transform.localPosition.z);
            }
            else if (levelConfig.Location == LevelLocation.PlaygroundFall)
            {
                eTower.transform.localPosition = new Vector3(1.78f, 0.755f, eTower.transform.localPosition.z);
            }
            else if (levelConfig.Location == LevelLocation.Street)
            {
                eTower.transform.localPosition = new Vector3(1.81f, 0.82f, eTower.transform.localPosition.z);
            }
            else if (levelConfig.Location == LevelLocation.Snow)
            {
                eTower.transform.localPosition = new Vector3(1.79f, 0.785f, eTower.transform.localPosition.z);
            }
        }


        // Tutorials spawn only when the save's LastLevelUnlocked is at most LevelID. Example:
        // LastLevelUnlocked 5 with LevelID 5 spawns them, but with LevelID 4 it does not. Names
        // are split on commas without trimming, so each piece must match a Tutorials resource name
        // exactly.
        if (gameSaveContainer.ActiveSave().LastLevelUnlocked <= LevelID && levelConfig.Tutorials != string.Empty)
        {
            string[] tutorials = levelConfig.Tutorials.Split(',');
            foreach (string s in tutorials)
            {
                GameObject.Instantiate(Resources.Load("Tutorials/" + s));
            }
        }
        
        yield return 0;

        // The loading screen is dismissed only after all the setup above, one frame later.
        if (sceneLoader != null)
        {
            sceneLoader.Dismiss();
        }
        yield return new WaitForSeconds(2);
        // The intro and achievement panels each show for 6 seconds, starting two seconds after the
        // loader goes away.
        IntroPanel.Show(levelConfig.Title, levelConfig.SubTitle, 6.0f, false);
        AchievementPanel.Show(LevelID, gameSaveContainer, levelConfig, 6.0f);

        // Waits as long as the player's intro reports before play begins.
        yield return new WaitForSeconds(Player.DoIntro());

        // Time, currency and cooldowns only start counting from here, once Update is allowed to
        // run.
        LevelState = LevelState.Ready;

        shouldUpdate = true;
        
        foreach (MenuItemAnimator a in UIPanels)
        {
            a.Show();
        }

        // Frees loaded assets that nothing references any more now that setup is done.
        Resources.UnloadUnusedAssets();
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing here runs before _Initialize sets shouldUpdate or after _WrapUp clears it.
        if (!shouldUpdate) return;

        if (IsPaused)
            return;

        float oldLevelDuration = levelDuration;
        levelDuration += Time.deltaTime;

        // True only in the one frame the clock crosses TimeTarget, so the red color is set once.
        // Example: TimeTarget 60, old 59.99 and new 60.01 sets it; in later frames the old value
        // is already above 60.
        if (levelDuration > levelConfig.TimeTarget && oldLevelDuration <= levelConfig.TimeTarget)
        {
            MinimapBar.SetTimeColor(new Color(1,0,0,1));
        }

        MinimapBar.SetTime(levelDuration);

        // At most one tick per frame, and the excess carries over. Example: rate 1.0, accumulator
        // 0.98 plus a 0.05 frame gives 1.03, so one point is added (two with a multiplier of 2)
        // and 0.03 remains.
        buildCurrencyAccumulator += Time.deltaTime;
        if (buildCurrencyAccumulator > BuildCurrencyRate)
        {
            int currencyToAdd = 1;
            if (CurrencyBoostTimer > 0.0f)
                currencyToAdd *= CurrencyBoostMultiplier;

            BuildCurrency += currencyToAdd;
            // Clamped after adding, so a boosted tick near the cap still stops at
            // BuildCurrencyMax.
            if (BuildCurrency > BuildCurrencyMax)
                BuildCurrency = BuildCurrencyMax;


            buildCurrencyAccumulator -= BuildCurrencyRate;
        }

        // The boost ends in the frame the timer reaches zero or below and the multiplier returns
        // to 1; a tick earlier in that same frame has already used the boosted value.
        if (CurrencyBoostTimer > 0.0f)
        {
            CurrencyBoostTimer -= Time.deltaTime;
            if (CurrencyBoostTimer <= 0.0f)
            {
                CurrencyBoostMultiplier = 1;
            }
        }

        // Countdowns keep falling below zero, and the recharge helpers treat any value at or below
        // zero as ready. Writing a field of a definition object does not change the dictionary
        // itself, so enumerating its keys here is allowed.
        foreach(GroundUnitType type in availableGroundUnits.Keys)
        {
            availableGroundUnits[type].TimeUntilReadyCountdown -= Time.deltaTime;
        }

        foreach (SpecialAttackType type in availableSpecialAttacks.Keys)
        {
            availableSpecialAttacks[type].TimeUntilReadyCountdown -= Time.deltaTime;
        }

        // The player's death is tested before the castles, and the level ends only once, so a
        // castle or the last foe falling in the same frame does not end it again.
        if (Player.Health <= 0.0f)
        {
            Debug.Log("Game Over! Player dead");
            LevelState = LevelState.Lost;
            StartCoroutine(_WrapUp());
        }
        else if (FriendCastle.Health <= 0.0f)
        {
            //Game over!
            Debug.Log("Game Over! Foe won");
            LevelState = LevelState.Lost;
            StartCoroutine(_WrapUp());
        }
        else if (FoeCastle.Health <= 0.0f)
        {
            Debug.Log("Game Over! Friend won");
            LevelState = LevelState.Won;
            StartCoroutine(_WrapUp());
        }

        // Dead units are collected first and removed afterwards, because removing from an
        // ArrayList while enumerating it throws.
        ArrayList removeList = new ArrayList();
        foreach (GroundUnit foe in foeUnits)
        {
            if (foe.Health <= 0.0f)
            {
                
                // Foe scores are added with no floor.
                score += (int)foe.ScoreValue;
                this.MinimapBar.SetScore(score);
                removeList.Add(foe);
                
                // The unit type's enum name is appended to the kill list.
                AppendStatTracking(LevelStatTrackingKey.KilledEnemyUnits, "" + foe.GroundUnitType);
            }
        }


        foreach (GroundUnit foe in removeList)
        {
            foeUnits.Remove(foe);  

        }
        // The same list is cleared and reused for friends.
        removeList.Clear();

        foreach (GroundUnit friend in friendUnits)
        {
            if (friend.Health <= 0.0f)
            {

                // A friend's ScoreValue is added the same way, and if that takes the total below
                // zero it is set to 0.
                score += (int)friend.ScoreValue;
                if (score < 0)
                    score = 0;

                this.MinimapBar.SetScore(score);
                removeList.Add(friend);

                AppendStatTracking(LevelStatTrackingKey.LostUnits, "" + friend.GroundUnitType);
            }
        }

        foreach (GroundUnit friend in removeList)
        {
            friendUnits.Remove(friend);
        }

        // shouldUpdate is already false if the player or a castle ended the level this frame,
        // because _WrapUp clears it before its first yield. A non-looping level with no configured
        // units therefore wins on its first updated frame.
        if (foeUnits.Count == 0 && shouldUpdate)
        {
            if (!this.levelConfig.Looping)
            {
                LevelState = LevelState.Won;
                StartCoroutine(_WrapUp());
            }
            else
            {
                // A looping level respawns the full configured wave each time every foe is dead.
                LoadEnemyUnits();
            }
        }

        // Each message fires once: its copied Delay counts down while non-negative, the message
        // shows in the frame the value drops below zero, and it is skipped afterwards. A negative
        // configured Delay never shows, and a Delay of 0 shows in the first updated frame.
        if (popupMessages != null)
        {
            foreach (LevelConfig._Message message in popupMessages)
            {
                if (message.Delay >= 0.0f)
                {
                    message.Delay -= Time.deltaTime;

                    if (message.Delay < 0.0f)
                    {
                        // Any side other than Left goes to the right panel.
                        if (message.Side == MessageSide.Left)
                        {
                            MessagePanelLeft.Show(message.Title, message.SubTitle, message.Icon0, message.Icon1, message.HangDelay, message.Sound);
                        }
                        else
                        {
                            MessagePanelRight.Show(message.Title, message.SubTitle, message.Icon0, message.Icon1, message.HangDelay, message.Sound);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns every unit in the level config for the foe team; called at setup and again for each
    /// loop of a looping level.
    /// </summary>
    void LoadEnemyUnits()
    {
        foreach (LevelConfig._Unit unit in levelConfig.Units)
        {
            SpawnGroundUnit(Team.Foe, unit.GroundUnitType, unit.Level, unit.Delay);
        }
    }

    /// <summary>
    /// Creates a unit from a Units/Foe or Units/Friend prefab and returns whether one was made.
    /// Foes skip cost and cooldown and use the given level. Friends need a loaded definition whose
    /// countdown is at or below zero; they pay its cost, restart its cooldown and always start at
    /// level 0. Types without a branch return false with nothing spent, and the boss and tank types
    /// exist only for foes.
    /// </summary>
    public bool SpawnGroundUnit(Team team, GroundUnitType type, int level, float Delay)
    {
        GameObject original = null;
        if (team == Team.Foe)
        {
            if (type == GroundUnitType.Grenadier)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeGrenadier"));
            }
            else if (type == GroundUnitType.Gunner)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeGunner"));
            }
            else if (type == GroundUnitType.Knight)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeKnight"));
            }
            else if (type == GroundUnitType.HeavyKnight)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeHeavyKnight"));
            }
            else if (type == GroundUnitType.Peon)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoePeon"));
            }
            else if (type == GroundUnitType.Calvary)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeCalvary"));
            }
            else if (type == GroundUnitType.Pikeman)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoePikeman"));
            }
            else if (type == GroundUnitType.Healer)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeHealer"));
            }
            else if (type == GroundUnitType.HeavyCalvary)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeHeavyCalvary"));
            }
            else if (type == GroundUnitType.Boss0)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeBoss0"));
            }
            else if (type == GroundUnitType.Boss1)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeBoss1"));
            }
            else if (type == GroundUnitType.Boss2)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeBoss2"));
            }
            else if (type == GroundUnitType.Boss3)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeBoss3"));
            }
            else if (type == GroundUnitType.Tank)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FoeTank"));
            }

            if (original != null)
            {

                GroundUnit unit = original.GetComponent<GroundUnit>();
                unit.transform.position = foeSpawnPoint.transform.position;
                unit.Team = Team.Foe;
                unit.EntryDelay = Delay;

                // Units with a positive MaxCount get a Y from the elite band, others from the
                // normal band. Random.Range on floats includes both ends, so the small offset
                // keeps the value just above the band's minimum.
                if (unit.MaxCount > 0)
                {
                    unit.Initialize(UnityEngine.Random.Range(GroundUnit.MinimumEliteY + 0.00001f, GroundUnit.MaximumEliteY), level, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
                }
                else
                {
                    unit.Initialize(UnityEngine.Random.Range(GroundUnit.MinimumY + 0.00001f, GroundUnit.MaximumY), level, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
                }
                // Adding it here lets NumberOfRemainingFoes and the win check in Update see it.
                foeUnits.Add(unit);
                MinimapBar.RegisterMinimapIcon(unit);
                return true;
            }
        }
        else if (availableGroundUnits.ContainsKey(type) && availableGroundUnits[type].TimeUntilReadyCountdown <= 0.0f)
        {
            // Reached only for friend types in the chosen team whose cooldown has run out; this
            // method does not check the max-count limit.
            if (type == GroundUnitType.Grenadier)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendGrenadier"));
            }
            else if (type == GroundUnitType.Gunner)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendGunner"));
            }
            else if (type == GroundUnitType.Knight)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendKnight"));
            }
            else if (type == GroundUnitType.HeavyKnight)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendHeavyKnight"));
            }
            else if (type == GroundUnitType.Peon)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendPeon"));
            }
            else if (type == GroundUnitType.Calvary)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendCalvary"));
            }
            else if (type == GroundUnitType.Pikeman)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendPikeman"));
            }
            else if (type == GroundUnitType.Healer)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendHealer"));
            }
            else if (type == GroundUnitType.HeavyCalvary)
            {
                original = (GameObject)Instantiate(Resources.Load("Units/FriendHeavyCalvary"));
            }

            if (original != null)
            {   
                GroundUnit unit = original.GetComponent<GroundUnit>();
                unit.transform.position = friendSpawnPoint.transform.position;
                unit.Team = Team.Friend;
                unit.EntryDelay = Delay;

                // The cooldown restarts at the definition's full TimeUntilReady.
                availableGroundUnits[type].TimeUntilReadyCountdown = availableGroundUnits[type].TimeUntilReady;

                // This method subtracts the cost without testing the balance; CanAffordGroundUnit
                // is the separate test.
                BuildCurrency -= availableGroundUnits[type].Cost;

                if (unit.MaxCount > 0)
                {
                    unit.Initialize(UnityEngine.Random.Range(GroundUnit.MinimumEliteY + 0.00001f, GroundUnit.MaximumEliteY), 0, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
                }
                else
                {
                    unit.Initialize(UnityEngine.Random.Range(GroundUnit.MinimumY + 0.00001f, GroundUnit.MaximumY), 0, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
                }
                friendUnits.Add(unit);
                MinimapBar.RegisterMinimapIcon(unit);
                AppendStatTracking(LevelStatTrackingKey.SpawnedUnits, "" + type);

                // Only friend units play an entry sound, and only when one is set.
                if (unit.EntrySound != string.Empty)
                {
                    AudioController.Play(unit.EntrySound, 1.0f, 0.0f, 0.0f);
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Joins the values for a key with commas. Example: appending Knight and then Peon to
    /// SpawnedUnits stores Knight,Peon. A value that itself contains a comma would read back as two
    /// entries.
    /// </summary>
    public void AppendStatTracking(LevelStatTrackingKey key, string value)
    {
        if (LevelStatTracking.ContainsKey(key))
        {
            LevelStatTracking[key] += "," + value;
        }
        else
        {
            this.LevelStatTracking[key] = "" + value;
        }
    }

    /// <summary>
    /// Returns an empty array for a key that was never appended to; otherwise one entry per
    /// appended value, in the order they were added.
    /// </summary>
    public string[] GetStatTracking(LevelStatTrackingKey key)
    {
        if (!LevelStatTracking.ContainsKey(key))
            return new string[0];
        else
            return LevelStatTracking[key].Split(',');
    }

    /// <summary>
    /// Runs the effect for a special type and returns false, before anything is charged, only for
    /// types without a branch. For a handled type it then restarts the cooldown and subtracts the
    /// cost if the type is in the loaded specials, logs it to stat tracking, and takes one use off
    /// when the save holds a positive stock.
    /// </summary>
    public bool DoSpecialAttack(SpecialAttackType type)
    {
        Debug.Log("Level manager received message to do special attack: " + type);

        if (type == SpecialAttackType.Melee_Special_0)
        {
            this.Player.DoSpecialAttack(SpecialAttackType.Melee_Special_0);
            AudioController.Play("NukePoof");
        }
        else if (type == SpecialAttackType.Castle_Heal)
        {
            // Castle_Heal restores the friend castle straight to full health.
            FriendCastle.Health = FriendCastle.MaxHealth;
            AudioController.Play("Castle_Heal_a");
            AudioController.Play("Castle_Heal_b");
        }
        else if (type == SpecialAttackType.Swarm)
        {
            // The swarm starts at the friend spawn point, on a Y just below GroundUnit.MinimumY.
            GameObject original = (GameObject)Instantiate(Resources.Load("Special/Swarm"));
            if (original != null)
            {
                Swarm s = original.GetComponent<Swarm>();
                s.transform.position = friendSpawnPoint.transform.position;
                s.Team = Team.Friend;
                s.Initialize(GroundUnit.MinimumY - 0.0001f, this.gameSaveContainer);
                AudioController.Play("Swarm");
            }
            else
            {
                Debug.Log("OBJECT WAS NULL!");
            }

        }
        else if (type == SpecialAttackType.Projectile_Special_0)
        {
            this.Player.DoSpecialAttack(SpecialAttackType.Projectile_Special_0);
        }
        else if (type == SpecialAttackType.Projectile_Volley_0)
        {
            GameObject original = (GameObject)Instantiate(Resources.Load("Special/ArrowVolley"));
            if (original != null)
            {
                ArrowVolley av = original.GetComponent<ArrowVolley>();
                av.Team = Team.Friend;
                av.Initialize(Player, this.gameSaveContainer);
                AudioController.Play("AirstrikeWarning");
                AudioController.Play("AirstrikeDialogue");
            }
            else
            {
                Debug.Log("OBJECT WAS NULL!");
            }
        }
        else if (type == SpecialAttackType.Projectile_Volley_1)
        {
            GameObject original = (GameObject)Instantiate(Resources.Load("Special/BalloonVolley"));
            if (original != null)
            {
                BalloonVolley bv = original.GetComponent<BalloonVolley>();
                bv.Team = Team.Friend;
                bv.Initialize(Player, this.gameSaveContainer);
                AudioController.Play("AirstrikeWarning");
                AudioController.Play("WaterstrikeDialogue");
            }
            else
            {
                Debug.Log("OBJECT WAS NULL!");
            }
        }
        else if (type == SpecialAttackType.Currency_Fill)
        {
            // The Currency_Fill_3 upgrade is tested first, so if both upgrades are owned the
            // multiplier is 4.
            if (this.gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Special_Currency_Fill_3"))
            {
                CurrencyBoostMultiplier = 4;
                CurrencyBoostTimer = 10.0f;
            }
            else if (this.gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Special_Currency_Fill_2"))
            {
                CurrencyBoostMultiplier = 3;
                CurrencyBoostTimer = 10.0f;
            }
            else
            {
                CurrencyBoostMultiplier = 2;
                CurrencyBoostTimer = 10.0f;
            }

            AudioController.Play("CurrencyFill");
        }
        else if (type == SpecialAttackType.Inspire)
        {
            // Only friends alive at this moment are inspired; units spawned later are not.
            foreach (GroundUnit unit in friendUnits)
            {
                unit.TakeInspire(60.0f);
            }
            AudioController.Play("Inspire");
        }
        else if (type == SpecialAttackType.Nuke)
        {
            // The nuke receives the live unit lists themselves.
            var go = (GameObject)Instantiate(Resources.Load("Special/Nuke"));
            var nuke = go.GetComponent<Nuke>();
            nuke.Initialize(Player, friendUnits, foeUnits);
            AudioController.Play("NukeDial");
        }
        else
        {
            return false;
        }

        // Specials that are not in the loaded set still run, but they cost nothing and start no
        // cooldown.
        if (availableSpecialAttacks.ContainsKey(type))
        {
            availableSpecialAttacks[type].TimeUntilReadyCountdown = availableSpecialAttacks[type].TimeUntilReady;

            BuildCurrency -= availableSpecialAttacks[type].Cost;
        }

        AppendStatTracking(LevelStatTrackingKey.SpecialAttacksPerformed, "" + type);

        int specialAttackCount = gameSaveContainer.ActiveSave().GetSpecialAttackCount(type);

        // A stock of zero or less is left as it is. When a positive stock reaches 0, the special
        // is removed from the save, the save is written and the special button container is
        // rebuilt; availableSpecialAttacks itself is not reloaded here.
        if (specialAttackCount > 0)
        {
            gameSaveContainer.ActiveSave().AddSpecialAttackCount(type, -1);

            if (gameSaveContainer.ActiveSave().GetSpecialAttackCount(type) == 0)
            {
                gameSaveContainer.ActiveSave().RemoveSpecialAttackFromSpecialAttacks(type);
            }

            gameSaveContainer.Save();
            GameObject.Find("SpecialAttackButtonContainer").GetComponent<SpecialAttackButtonContainer>().Initialize(this);
        }

        return true;
    }

    public int GetNumberOfAvailableGroundUnits()
    {
        return availableGroundUnits.Count;
    }

    /// <summary>
    /// False for types outside the chosen team; otherwise it compares BuildCurrency with the cost,
    /// and an exact match counts as affordable. Example: cost 5 with 5 currency returns true.
    /// </summary>
    public bool CanAffordGroundUnit(GroundUnitType type)
    {
        if (!availableGroundUnits.ContainsKey(type))
        {
            return false;
        }

        if (BuildCurrency >= availableGroundUnits[type].Cost)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns 0 when the type is ready or unknown, 1 when it is at its max count, and otherwise
    /// the fraction of cooldown left. Example: a countdown of 3 out of a TimeUntilReady of 6 gives
    /// 0.5.
    /// </summary>
    public float GetGroundUnitRechargeLevel(GroundUnitType type)
    {   
        float rechargeLevel = 0.0f;

        if (!availableGroundUnits.ContainsKey(type))
        {
            return 0.0f;
        }

        // Counts the living friends of this type; once the count reaches the limit the type
        // reports as fully charging, so it reads as not ready.
        if (GetGroundUnitMaxCount(type) > 0)
        {
            int count = 0;
            foreach (GroundUnit unit in friendUnits)
            {
                if (unit.GroundUnitType == type)
                    count++;
            }

            if (count >= GetGroundUnitMaxCount(type))
            {
                return 1.0f;
            }
        }


        if (availableGroundUnits[type].TimeUntilReadyCountdown <= 0.0f)
        {
            return 0.0f;
        }

        rechargeLevel = availableGroundUnits[type].TimeUntilReadyCountdown / availableGroundUnits[type].TimeUntilReady;

        // Clamped to the 0 to 1 range.
        if (rechargeLevel > 1.0f)
        {
            rechargeLevel = 1.0f;
        }

        if (rechargeLevel < 0.0f)
        {
            rechargeLevel = 0.0f;
        }

        return rechargeLevel;
    }

    /// <summary>
    /// Returns the definition's MaxCount as a float, or 0 for types outside the chosen team; a
    /// value of 0 or below skips the count test in GetGroundUnitRechargeLevel.
    /// </summary>
    public float GetGroundUnitMaxCount(GroundUnitType type)
    {
        int count = 0;

        if (!availableGroundUnits.ContainsKey(type))
        {
            return 0.0f;
        }

        count = this.availableGroundUnits[type].MaxCount;

        return count;
    }

    /// <summary>
    /// Ready means in the team, below its max count and off cooldown; cost is not part of this
    /// test.
    /// </summary>
    public bool GroundUnitIsReady(GroundUnitType type)
    {
        if (!availableGroundUnits.ContainsKey(type))
        {
            return false;
        }

        if (GetGroundUnitRechargeLevel(type) > 0.0f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Walks the keys in the dictionary's enumeration order and returns the definition at position
    /// index, or null for any index outside 0 to count minus 1.
    /// </summary>
    public GroundUnitDefinition GetGroundUnitDefinition(int index)
    {
        int count = 0;
        foreach (GroundUnitType type in this.availableGroundUnits.Keys)
        {
            if (index == count)
            {
                return availableGroundUnits[type];
            }

            count++;
        }

        return null;
    }

    public int GetNumberOfAvailableSpecialAttacks()
    {
        return this.availableSpecialAttacks.Count;
    }

    /// <summary>
    /// Also false when the save's stock is exactly 0; any other stock value passes this test.
    /// </summary>
    public bool CanAffordSpecialAttack(SpecialAttackType type)
    {
        if (!availableSpecialAttacks.ContainsKey(type))
        {
            return false;
        }

        int count = gameSaveContainer.ActiveSave().GetSpecialAttackCount(type);
        if (count == 0)
        {
            return false;
        }

        if (BuildCurrency >= availableSpecialAttacks[type].Cost)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same scheme as the ground-unit version, but with no max-count test.
    /// </summary>
    public float GetSpecialAttackRechargeLevel(SpecialAttackType type)
    {
        float rechargeLevel = 0.0f;

        if (!availableSpecialAttacks.ContainsKey(type))
        {
            return 0.0f;
        }


        if (availableSpecialAttacks[type].TimeUntilReadyCountdown <= 0.0f)
        {
            return 0.0f;
        }

        rechargeLevel = availableSpecialAttacks[type].TimeUntilReadyCountdown / availableSpecialAttacks[type].TimeUntilReady;

        if (rechargeLevel > 1.0f)
        {
            rechargeLevel = 1.0f;
        }

        if (rechargeLevel < 0.0f)
        {
            rechargeLevel = 0.0f;
        }

        return rechargeLevel;
    }

    /// <summary>
    /// Requires a finished cooldown and a stock other than 0; affordability is checked separately.
    /// </summary>
    public bool SpecialAttackIsReady(SpecialAttackType type)
    {
        if (!availableSpecialAttacks.ContainsKey(type))
        {
            return false;
        }

        if (GetSpecialAttackRechargeLevel(type) > 0.0f)
        {
            return false;
        }

        if (gameSaveContainer.ActiveSave().GetSpecialAttackCount(type) == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Positional lookup in the same way as GetGroundUnitDefinition.
    /// </summary>
    public SpecialAttackDefinition GetSpecialAttackDefinition(int index)
    {
        int count = 0;
        foreach (SpecialAttackType type in this.availableSpecialAttacks.Keys)
        {
            if (index == count)
            {
                return this.availableSpecialAttacks[type];
            }

            count++;
        }

        return null;
    }

    /// <summary>
    /// Clears shouldUpdate before its first yield, so the change takes effect inside the Update
    /// call that started it. It then hides the UI, waits one second, plays the sounds for
    /// LevelState, waits two more seconds and opens the result screen.
    /// </summary>
    IEnumerator _WrapUp()
    {
        shouldUpdate = false;

        foreach (MenuItemAnimator a in UIPanels)
        {
            a.Hide();
        }

        yield return new WaitForSeconds(1.0f);

        if (this.LevelState == LevelState.Won)
        {
            AudioController.Play("Cheer");
            AudioController.Play("VictoryDialogue");
        }
        else
        {
            AudioController.Play("Boo");
            AudioController.Play("FailedDialogue");
        }

        yield return new WaitForSeconds(2.0f);

        ResultScreen.Show(this);
    }

    /// <summary>
    /// Instantiates each chosen Units/Friend prefab at level 0 only to read its stats, copies them
    /// into a definition and destroys the instance. The starting countdown comes from the unit, so
    /// a positive value there puts the type on cooldown from the start. A null team gives an empty
    /// set, and a type listed twice keeps its last copy.
    /// </summary>
    private Dictionary<GroundUnitType, GroundUnitDefinition> LoadSelectedUnits()
    {
        Dictionary<GroundUnitType, GroundUnitDefinition> loadedDefinitions = new Dictionary<GroundUnitType, GroundUnitDefinition>();

        GroundUnitType[] team = gameSaveContainer.ActiveSave().GetTeam();
        if (team == null)
            return loadedDefinitions;

        foreach (GroundUnitType type in team)
        {
            GameObject original = (GameObject)Instantiate(Resources.Load("Units/Friend" + type));
            GroundUnit unit = original.GetComponent<GroundUnit>();
            unit.InitializeDefinition(0, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
            
            loadedDefinitions[type] = new GroundUnitDefinition();
            loadedDefinitions[type].GroundUnitType = type;
            loadedDefinitions[type].Cost = unit.Cost;
            loadedDefinitions[type].MaxCount = unit.MaxCount;
            loadedDefinitions[type].TimeUntilReady = unit.CoolOff;
            loadedDefinitions[type].TimeUntilReadyCountdown = unit.TimeUntilReadyCountdown;

            Destroy(original);

        }

        return loadedDefinitions;
    }

    /// <summary>
    /// Same scheme for specials, reading Config/SpecialAttacks prefabs; specials carry no max
    /// count.
    /// </summary>
    private Dictionary<SpecialAttackType, SpecialAttackDefinition> LoadSelectedSpecialAttacks()
    {
        Dictionary<SpecialAttackType, SpecialAttackDefinition> loadedDefinitions = new Dictionary<SpecialAttackType, SpecialAttackDefinition>();

        SpecialAttackType[] specials = gameSaveContainer.ActiveSave().GetSpecialAttacks();
        if (specials == null)
            return loadedDefinitions;

        foreach (SpecialAttackType type in specials)
        {
            GameObject original = (GameObject)Instantiate(Resources.Load("Config/SpecialAttacks/" + type));
            SpecialAttack sa = original.GetComponent<SpecialAttack>();
            sa.InitializeDefinition(levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
            
            loadedDefinitions[type] = new SpecialAttackDefinition();
            loadedDefinitions[type].SpecialAttackType = type;
            loadedDefinitions[type].Cost = sa.Cost;
            loadedDefinitions[type].TimeUntilReady = sa.CoolOff;
            loadedDefinitions[type].TimeUntilReadyCountdown = sa.TimeUntilReadyCountdown;

            Destroy(original);
        }

        return loadedDefinitions;
    }

    /// <summary>
    /// A call asking for the current state returns at once, so each show or hide runs only on a
    /// real change. Pausing also stops the atmosphere particles and sets the shared
    /// tk2dAnimatedSprite.g_paused flag. Time.timeScale is not changed here.
    /// </summary>
    public void Pause(bool ShouldPause)
    {
        if (LevelManager.IsPaused == ShouldPause)
            return;

        if (ShouldPause)
        { // ok let's pause everything
            Debug.Log("Pausing");
            this.PausePanel.Show(this.gameSaveContainer);
            // These no-argument Show calls on the achievement and intro panels are matched by Hide
            // calls on unpause.
            this.AchievementPanel.Show();
            this.IntroPanel.Show();
            foreach (MenuItemAnimator a in UIPanels)
            {
                a.Hide();
            }
            
            if (this.particleSystem)
            {
                particleSystem.Pause();
            }
            if (this.particleSystem2)
            {
                particleSystem2.Pause();
            }

            tk2dAnimatedSprite.g_paused = true;
        }
        else 
        { // ok let's unpause all this shit
            Debug.Log("Unpausing");
            this.PausePanel.Hide();
            this.AchievementPanel.Hide();
            this.IntroPanel.Hide();
            foreach (MenuItemAnimator a in UIPanels)
            {
                a.Show();
            }
            if (this.particleSystem)
            {
                particleSystem.Play();
            }
            if (this.particleSystem2)
            {
                particleSystem2.Play();
            }

            tk2dAnimatedSprite.g_paused = false;
        }

        // Set last, after the panels and effects have been switched.
        LevelManager.IsPaused = ShouldPause;
    }
}
