/*
 * Runs one battlefield unit: it builds the unit's stats, moves it along the lane, picks targets by
 * raycast, and trades damage, heals, debuffs and inspires with other units. Initialize or
 * InitializeDefinition starts the _Initialize coroutine, which applies level or purchased
 * upgrades, then weather and setting modifiers. Only the Initialize path places the unit and sets
 * IsInitialized, and Update does nothing until that flag is set. Each frame Update refreshes
 * targets, regenerates health, checks the level outcome, runs a state machine on GroundUnitState,
 * then counts down the shared "Decrementor" timers, which gate actions once they go below zero.
 * Units affect each other only by calling TakeDamage, TakeDebuff, TakeHeal and TakeInspire on one
 * another, and these calls also set the receiver's state and targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundUnit : MonoBehaviour
{

	#region Class defintions

	/// <summary>
	/// Stat deltas that ApplyUpgrade adds to the unit, except ProjectileDamageMultiplier, which is
	/// multiplied in; its default of 1 leaves projectile damage unchanged. IDTag is compared
	/// exactly against the comma-separated names in _Level.Upgrades and against upgrades held in
	/// the active save.
	/// </summary>
	[System.Serializable()]
	public class _Upgrade
	{
		public string			IDTag = string.Empty;
		public float			Speed;
		public float			Health;
		public float			Armor;
		public float			Damage;
		public float			HealEffect;
		public int				Cost;
		public float			CoolOff;
		public float			AttackDelay;
		public float			RegenerationRate;
		public float			SplashFactor;
		public float			SplashRange;
		public float			Debuff;
        public float            ProjectileDamageMultiplier = 1.0f;
	}
	
	/// <summary>
	/// Comma-separated IDTags of the upgrades a unit gets at this level index. _Initialize splits
	/// on ',' without trimming, so a space after a comma becomes part of the next tag and matches
	/// nothing.
	/// </summary>
	[System.Serializable()]
	public class _Level
	{
		public string			Upgrades = string.Empty;
	}

	/// <summary>
	/// Applied in _Initialize when LevelAtmosphere equals the level's weather. Cost, CoolOff and
	/// RegenerationRate are added; every other stat field multiplies its unit stat, so 1 leaves a
	/// stat unchanged and 0 zeroes it. A Penalty applies even when RequiresUpgrade is set.
	/// </summary>
	[System.Serializable()]
	public class _WeatherEffect
	{
		public bool 			RequiresUpgrade;
		public string			UpgradeRequired;
		public LevelAtmosphere	LevelAtmosphere;
		public EffectType		EffectType;
		public int				Cost;
		public float			CoolOff;
		public float			Health;
		public float			RegenerationRate;
		public float			Speed;
		public float			Damage;
		public float			Armor;
		public float			HealEffect;
		public float			AttackDelay;
		public float			SplashFactor;
		public float			SplashRange;
		public float			Debuff;
        public float            ProjectileDamageMultiplier = 1.0f;
	}

	/// <summary>
	/// Same application rules as _WeatherEffect, matched on the level's LevelSetting instead of its
	/// weather.
	/// </summary>
	[System.Serializable()]
	public class _SettingEffect
	{
		public bool 			RequiresUpgrade;
		public string			UpgradeRequired;
		public LevelSetting		LevelSetting;
		public EffectType		EffectType;
		public int				Cost;
		public float			CoolOff;
		public float			Health;
		public float			RegenerationRate;
		public float			Speed;
		public float			Damage;
		public float			Armor;
        public float			HealEffect;
		public float			AttackDelay;
		public float			SplashFactor;
		public float			SplashRange;
		public float			Debuff;
        public float            ProjectileDamageMultiplier = 1.0f;
	}

	/// <summary>
	/// Keyed on the other unit's GroundUnitType. Damage multiplies the damage this unit deals to
	/// that type, Armor is added to this unit's armor when hit by that type, HealEffect is added to
	/// heals this unit gives that type, Debuff multiplies debuff time dealt to it, and
	/// ProjectileDamageMultiplier scales projectile damage against it.
	/// </summary>
	[System.Serializable()]
	public class _UnitEffect
	{
		public bool				RequiresUpgrade;
		public string			UpgradeRequired;
		public GroundUnitType	GroundUnitType;
		public EffectType		EffectType = EffectType.Penalty;
		public float			Damage;
		public float			Armor;
		public float			HealEffect;
		public float			Debuff;
        public float            ProjectileDamageMultiplier = 1.0f;
	}

	/// <summary>
	/// On death, DoLootDrop rolls each entry whose Level equals the unit's level. The roll is in
	/// 0..1 and succeeds when it is at most Chance, so the default Chance of 1 always drops. The
	/// prefab path is "Loot/" plus the LootType name.
	/// </summary>
	[System.Serializable()]
	public class _LootDrop
	{
		public LootType	LootType;
		public float	Value;
		public int		Level;
		public float	Chance = 1.0f;
	}

	#endregion

	#region Parameters

	[HideInInspector]
	public static float 					MinimumY = -.18f;
	[HideInInspector]
	public static float 					MaximumY = -.08f;
	[HideInInspector]
	public static float 					MinimumEliteY = -.19f;
	[HideInInspector]
	public static float 					MaximumEliteY = -.2f;
	/// <summary>
	/// Reference ground line for depth: UpdateZ sets z to -2 plus the feet's height above PlayerY.
	/// </summary>
	[HideInInspector]
	public static float						PlayerY = -.21f;

	/// <summary>
	/// These arrays are walked with foreach and no null check (Upgrades in _Initialize,
	/// WeatherEffects and SettingEffects there too, UnitEffects in the attack and take methods), so
	/// they must be assigned; an empty array is fine.
	/// </summary>
	public _Upgrade[]						Upgrades;
	public _Level[]							Levels;
	public _LootDrop[]						LootDrops;
	public _WeatherEffect[]					WeatherEffects;
	public _SettingEffect[]					SettingEffects;
	public _UnitEffect[]					UnitEffects;

	/// <summary>
	/// When left unassigned, Start looks it up on the child "AnimatedSprite". Update reads
	/// sprite.clipId without a null check, so one of the two must supply it.
	/// </summary>
	public tk2dAnimatedSprite				sprite;
	public UnitUI							UnitUI;
	public PainStencil						PainStencil;
	public string							DisplayName;
	public GroundUnitType					GroundUnitType;
	public GroundUnitState					GroundUnitState;

	public Team								Team;
	public string 							EntrySound	= "Charge";
	public string 							MeleeSwingSound	= "Swing";
	public string 							ProjectileSwingSound	= string.Empty;
	public string 							DeadSound	= "Run";
	public string 							TakeDamageSound = "Hurt";
	public string 							TakeInspireSound = "Heal";
	public string 							TakeDebuffSound = "Splash";
	public string 							TakeHealSound = "Heal";

	public int								Cost;
	public float							CoolOff;
	public float							TimeUntilReadyCountdown;  // only used to render countdown
	public int 								MaxCount;
	public float							ScoreValue;
	public float							RunningSpeed;
	/// <summary>
	/// _Initialize adds a uniform random offset in [-variance, +variance] to the speed; for example
	/// a speed of 1.0 with variance 0.05 ends between 0.95 and 1.05. WalkingSpeedVariance works the
	/// same way.
	/// </summary>
	public float							RunningSpeedVariance	= 0.05f;
	public float							WalkingSpeed;
	public float							WalkingSpeedVariance	= 0.05f;
	/// <summary>
	/// When set, Start looks for NameOfUnitToShadow by GameObject name. Update walks the unit
	/// relative to that unit and pauses for shadowCooloff seconds once it is in position.
	/// </summary>
	public bool								ShouldShadowUnit;
	public string							NameOfUnitToShadow		= string.Empty;
	public float							MaxDistanceToShadowUnit;
	public float							MaxDistanceMarginToShadowUnit;
	public float							GroundOffset;
	/// <summary>
	/// _Initialize overwrites MaxHealth with the final, modified Health, so the unit always starts
	/// at full health and the inspector MaxHealth is replaced.
	/// </summary>
	public float							Health					= 100.0f;
	public float							MaxHealth				= 200.0f;
	/// <summary>
	/// Vertical gap from the transform anchor down to the feet. GetBottom, SetBottom and UpdateZ
	/// all measure position by the feet.
	/// </summary>
	public float							DistanceFromAnchorToFeet;
	public float							RegenerationRate;
	/// <summary>
	/// Fraction of incoming damage removed: TakeDamage deals (1 - armor) * damage, so 0.25 takes a
	/// quarter off. Debuff or inspire multipliers and UnitEffects armor bonuses are applied before
	/// that subtraction.
	/// </summary>
	public float							Armor;
	public float							MaxArmor				= 0.5f;
	public float							Damage					= 10.0f;
	public float							MaxDamage				= 100.0f;
    public float                            ProjectileDamageMultiplier = 1.0f;
	public float							Debuff;
	public float							SplashFactor;
	public float							SplashRange;
	public float							HealEffect				= 10.0f;
	public float							MaxHealEffect			= 100.0f;
	/// <summary>
	/// TargetDelay is the seconds between target scans. _Initialize adds AttackAnimationDelay to
	/// AttackDelay, so the gap between attack starts includes the animation. AttackDamageDelay is
	/// how far into a melee swing the hit lands.
	/// </summary>
	public float							TargetDelay				= 0.1f;
	public float							AttackDelay				= 1.1f;
	public float							AttackDamageDelay		= 0.1f;
	public float							AttackAnimationDelay	= 1.0f;
	public float							HealDelay				= 1.1f;
	public float							HealAnimationDelay		= 1.0f;
	
	/// <summary>
	/// Search order: units are preferred over castles and towers, whatever the hit order.
	/// </summary>
	public bool								CanTargetUnits			= true;
	public bool 							CanTargetTowers;
	public bool 							CanTargetCastle			= true;

	public bool 							CanAttackMelee;
	public Transform						MeleeTarget;
	/// <summary>
	/// The seek ray starts Min ahead of the unit on its team's side (right for Friend, left
	/// otherwise) and runs Max - Min further; for example Min 0.2 and Max 1.0 cover x+0.2 to x+1.0.
	/// The same layout applies to projectile seeking, and heal seeking scans both sides.
	/// </summary>
	public float							MinMeleeTargetSeekDistance;
	public float							MaxMeleeTargetSeekDistance;
	public float							MeleeTargetRayVerticalOffset;

	public bool 							CanAttackProjectile;
	public Transform						ProjectileTarget;
	public GroundUnitProjectile				ProjectilePrefab;
	public float							MinProjectileTargetSeekDistance;
	public float							MaxProjectileTargetSeekDistance;
	public float							ProjectileTargetRayVerticalOffset;

	public bool 							CanHeal;
	public Transform						HealTarget;
	public float							MinHealTargetSeekDistance;
	public float							MaxHealTargetSeekDistance;
	public float							HealTargetRayVerticalOffset;

	/// <summary>
	/// While positive, Update only counts it down and returns, so the unit neither moves nor
	/// targets during its entry.
	/// </summary>
	public float							EntryDelay;

	/// <summary>
	/// Seconds left of an inspire. While positive, the Inspire multipliers scale walking speed,
	/// melee attack delay, damage, heal effect, armor and regeneration. Projectile attack delay
	/// adds InspireAttackDelay instead. TakeInspire and TakeDebuff first cancel each other's
	/// remaining time.
	/// </summary>
	public float							InspireDelay;
	public float							InspireWalkingSpeed;
	public float							InspireAttackDelay;
	public float							InspireDamage;
	public float							InspireHealEffect;
	public float							InspireArmor;
	public float							InspireRegenerationRate;

	/// <summary>
	/// Mirror of InspireDelay for debuffs, using the Debuff multipliers in the same places.
	/// </summary>
	public float							DebuffDelay;
	public float							DebuffWalkingSpeed;
	public float							DebuffAttackDelay;
	public float							DebuffDamage;
	public float							DebuffHealEffect;
	public float							DebuffArmor;
	public float							DebuffRegenerationRate;

	/// <summary>
	/// Snapshot of the stats after level or purchased upgrades, taken before the weather and
	/// setting multipliers apply.
	/// </summary>
	[HideInInspector]
	public float							CoreHealth;
	[HideInInspector]
	public float							CoreDamage;
	[HideInInspector]
	public float							CoreArmor;
	[HideInInspector]
	public float							CoreHealEffect;
	[HideInInspector]
	public float							CoreSpeed;
	[HideInInspector]
	public float							CoreDebuff;
	[HideInInspector]
	public float							TotalDamageTaken;
	
	public float							TakeDamageAnimationDelay	= 1.0f;
	/// <summary>
	/// Shots per burst. AttackProjectile refills the counter from this, and Update fires the next
	/// shot when each attack animation ends.
	/// </summary>
	public int 								ConsecutiveProjectileAttacks = 1;
	/// <summary>
	/// Seconds a shadowing unit stands still after reaching its band before it re-checks its
	/// position.
	/// </summary>
	protected float							shadowCooloff				= 3.0f;
	protected bool							hasAttackedMelee;
	protected bool							hasAttackedProjectile;
	protected bool							hasHealed;
    protected LevelManager                  levelManager;
    protected Transform                     ground;

    protected BoxCollider                   boxCollider;
    protected tk2dAnimatedSprite            healSprite;
	protected tk2dAnimatedSprite            dustUpSprite;
	protected tk2dAnimatedSprite            debuffSprite;
	protected tk2dAnimatedSprite            inspireSprite;
    protected GroundUnit                    unitToShadow;
    protected int                           consecutiveProjectileAttacksRemaining;
    protected float                         targetDelayDecrementor;
    protected float                         attackDelayDecrementor;
    protected float                         attackAnimationDelayDecrementor;
    protected float                         attackDamageDelayDecrementor;
    protected float                         healDelayDecrementor;
    protected float                         healAnimationDelayDecrementor;
    protected float                         takeDamageAnimationDelayDecrementor;

    protected bool                          IsInitialized;
    protected bool                          HasEntered;
    protected int                           level;
    /// <summary>
    /// Targets are searched only while x is strictly inside this range. FindUnitToShadow also uses
    /// it to decide whether a unit with nothing to follow is removed.
    /// </summary>
    protected float							MinimumActiveX = -5;
	protected float							MaximumActiveX = 5;
	protected float							shadowCooloffTimer;

	#endregion

	#region Core methods

	/// <summary>
	/// Resolves scene references by name: "Ground", "LevelManager" and the child overlay sprites.
	/// Any that are missing stay null; overlays are then skipped, CheckLevelState does nothing, and
	/// AlignToGround logs and returns.
	/// </summary>
	public virtual void Start()
	{
		var groundGO = GameObject.Find("Ground");
		if (groundGO != null)
			ground = groundGO.transform;

		if (sprite == null)
		{
			var spriteTransform = transform.Find("AnimatedSprite");
			if (spriteTransform != null)
				sprite = spriteTransform.GetComponent<tk2dAnimatedSprite>();
		}
		
		var healTransform = transform.Find("HealSprite");
		if (healTransform != null)
			healSprite = healTransform.GetComponent<tk2dAnimatedSprite>();
		var dustTransform = transform.Find("DustSprite");
		if (dustTransform != null)
			dustUpSprite = dustTransform.GetComponent<tk2dAnimatedSprite>();
		var debuffTransform = transform.Find("DebuffSprite");
		if (debuffTransform != null)
			debuffSprite = debuffTransform.GetComponent<tk2dAnimatedSprite>();
		var inspireTransform = transform.Find("InspireSprite");
		if (inspireTransform != null)
			inspireSprite = inspireTransform.GetComponent<tk2dAnimatedSprite>();
		var levelManagerGO = GameObject.Find("LevelManager");
	    if (levelManagerGO != null)
	    	levelManager = levelManagerGO.GetComponent<LevelManager>();

        if (ShouldShadowUnit)
        {
            // Lookup by GameObject name. If nothing is found, unitToShadow stays null and Update
            // calls FindUnitToShadow each frame.
            var unitToShadowGO = GameObject.Find(NameOfUnitToShadow);
            if (unitToShadowGO != null)
                unitToShadow = unitToShadowGO.GetComponent<GroundUnit>();

            if (unitToShadow != null)
                Debug.Log("Unit " + gameObject.name + " is shadowing " + unitToShadow.name);
        }
    }

    /// <summary>
    /// Runs _Initialize with ShouldRun false: no speed variance, no frame wait, no placement, and
    /// IsInitialized stays false, so Update ignores the unit and only its stats are computed.
    /// </summary>
    public virtual void InitializeDefinition(int level, 
                                             LevelAtmosphere weather, 
                                             LevelSetting setting, 
                                             GameSaveContainer gameSaveContainer)
    {
        StartCoroutine(_Initialize(0, level, weather, setting, gameSaveContainer, false));
    }

	/// <summary>
	/// Full setup; y is the ground line the unit's feet are placed on once the coroutine resumes a
	/// frame later.
	/// </summary>
	public virtual void Initialize(float y, 
                                   int level, 
                                   LevelAtmosphere weather, 
                                   LevelSetting setting, 
                                   GameSaveContainer gameSaveContainer)
	{
        StartCoroutine(_Initialize(y, level, weather, setting, gameSaveContainer));
	}

	/// <summary>
	/// The order matters. Additive upgrades come first, then Core* is snapshotted, then weather and
	/// setting multipliers, then MaxHealth and AttackDelay are finalised. For example, Damage 10
	/// with a +5 upgrade gives 15 (CoreDamage 15), and a weather Damage of 1.2 then makes 18.
	/// </summary>
	private IEnumerator _Initialize(float y, 
                                    int level, 
                                    LevelAtmosphere weather, 
                                    LevelSetting setting, 
                                    GameSaveContainer gameSaveContainer,
                                    bool ShouldRun = true)
	{
		#region Parameter defaults
        // Speed variance is applied only for units that will actually run.
        if (ShouldRun)
        {
            var runVariance = Random.Range(0.0f, RunningSpeedVariance * 2) - RunningSpeedVariance;
            RunningSpeed += runVariance;
        }
        if (ShouldRun)
        {
            var walkVariance = Random.Range(0.0f, WalkingSpeedVariance * 2) - WalkingSpeedVariance;
            WalkingSpeed += walkVariance;
        }
        #endregion

        attackAnimationDelayDecrementor = AttackAnimationDelay;

        #region Current upgrades

        // For level 1..Levels.Length-1, the upgrades of that level and of every lower index down
        // to 0 are applied, so they accumulate; level 2 applies Levels[2], Levels[1] and
        // Levels[0]. A tag listed in several levels is applied once per listing.
        if (level > 0 && level < Levels.Length)
        {
            for (var levelIndex = level; levelIndex >= 0; levelIndex --)
            {
                var levelDefinition = Levels[levelIndex].Upgrades;
                if (levelDefinition != null)
                {
                    // Each piece is compared with IDTag; a tag shared by several _Upgrade entries
                    // applies all of them.
                    var upgrades = levelDefinition.Split(new[] { ',' });
                    foreach (var upgradeString in upgrades)
                    {
                        foreach (var upgrade in Upgrades)
                        {
                            if (upgrade.IDTag == upgradeString)
                                ApplyUpgrade(upgrade);
                        }
                    }
                }
            }
            // Set only on this path; otherwise level stays 0, and DoLootDrop compares loot entries
            // against it.
            this.level = level;
        }
        #endregion

        #region Upgrade Alterations

        else if (this.Team == Team.Friend && gameSaveContainer != null)
        {
            // Hero levels
            // Apply purchased upgrades
            foreach (var u in Upgrades)
            {
                // Friend units at level 0 or out of range get the upgrades bought in the active
                // save instead of level upgrades.
                if (gameSaveContainer.ActiveSave().HasUpgrade(u.IDTag))
                    ApplyUpgrade(u);
            }
        }

        #endregion

        #region CoreStats

        CoreArmor       = Armor;
        CoreDamage      = Damage;
        CoreHealEffect  = HealEffect;
        CoreHealth      = Health;
        CoreSpeed       = WalkingSpeed;
        CoreDebuff      = Debuff;
		#endregion

		#region Weather effects

		// A Penalty always applies, and a bonus applies when it needs no upgrade or the save has
		// it. Because of short-circuiting, gameSaveContainer is read only for bonuses that require
		// an upgrade.
		foreach (var weatherEffect in WeatherEffects)
		{
            if (weatherEffect.LevelAtmosphere == weather)
			{
				// Apply effect.
				if (weatherEffect.EffectType == EffectType.Penalty || 
                    ! weatherEffect.RequiresUpgrade || 
                    gameSaveContainer.ActiveSave().HasUpgrade(weatherEffect.UpgradeRequired))
				{
					// Apply effect if upgrade is not required OR the required upgrade is present.
					Cost 							+= weatherEffect.Cost;
					CoolOff 						+= weatherEffect.CoolOff;
					// Multiplicative fields: a value of 1 leaves the stat alone and 0 wipes it.
					// Cost, CoolOff and RegenerationRate are additive.
					Health							*= weatherEffect.Health;
					RegenerationRate				+= weatherEffect.RegenerationRate;
					Damage							*= weatherEffect.Damage;
                    ProjectileDamageMultiplier      *= weatherEffect.ProjectileDamageMultiplier;
					Armor							*= weatherEffect.Armor;
					WalkingSpeed					*= weatherEffect.Speed;
					HealEffect 						*= weatherEffect.HealEffect;
					AttackDelay 					*= weatherEffect.AttackDelay;
					// Multiplying by a negative factor could make the delay negative, so it is
					// floored at zero.
					if (AttackDelay < 0)
						AttackDelay = 0;
					SplashFactor					*= weatherEffect.SplashFactor;
					SplashRange						*= weatherEffect.SplashRange;
					Debuff   						*= weatherEffect.Debuff;
				}
            }
		}

		#endregion

		#region Setting effects

		foreach (var settingEffect in SettingEffects)
		{
            if (settingEffect.LevelSetting == setting)
			{
				// Apply effect.
				if (settingEffect.EffectType == EffectType.Penalty || 
                    ! settingEffect.RequiresUpgrade || 
                    gameSaveContainer.ActiveSave().HasUpgrade(settingEffect.UpgradeRequired))
				{
					// Apply effect if upgrade is not required OR the required upgrade is present.
					Cost 							+= settingEffect.Cost;
					CoolOff 						+= settingEffect.CoolOff;
					Health							*= settingEffect.Health;
					RegenerationRate				+= settingEffect.RegenerationRate;
					Damage							*= settingEffect.Damage;
                    ProjectileDamageMultiplier      *= settingEffect.ProjectileDamageMultiplier;
					Armor							*= settingEffect.Armor;
					WalkingSpeed					*= settingEffect.Speed;
					HealEffect 						*= settingEffect.HealEffect;
					AttackDelay 					*= settingEffect.AttackDelay;
					if (AttackDelay < 0)
						AttackDelay = 0;
					SplashFactor					*= settingEffect.SplashFactor;
					SplashRange						*= settingEffect.SplashRange;
					Debuff   						*= settingEffect.Debuff;
				}
            }
		}
		#endregion
 
        // MaxHealth takes the final Health, so the unit spawns at full health. For example,
        // AttackDelay 1.1 plus AttackAnimationDelay 1.0 gives 2.1 s between attack starts.
        MaxHealth           = Health;
		AttackDelay         += AttackAnimationDelay;

        if (ShouldRun)
        {
            // Waits one frame before placing, so that Start has run on a freshly spawned unit and
            // ground is set before GetGroundOffset reads it.
            yield return 0;

            SetBottom(y);
            // Distance from the anchor to the highest ground tile below; AlignToGround keeps this
            // offset as the unit walks.
            GroundOffset = GetGroundOffset();

            GroundUnitState     = GroundUnitState.Walking;
            IsInitialized       = true;
        }
    }
	
	// Update is called once per frame
	public virtual void Update()
	{
        // Early exits come before any timer ticks, so pausing or an entry delay freezes every
        // countdown.
        if (LevelManager.IsPaused)
            return;

        if (! IsInitialized)
            return;

        if (EntryDelay > 0)
        {
            EntryDelay -= Time.deltaTime;
            return;
        }

        // The overlay switches between its "on" and "off" clips; Play is called only when the
        // current clip differs, so the animation is not restarted every frame.
        if (DebuffDelay > 0)
        {
            DebuffDelay -= Time.deltaTime;
        }
        if (debuffSprite != null)
		{
			if (DebuffDelay > 0 && debuffSprite.clipId != debuffSprite.GetClipIdByName("on"))
				debuffSprite.Play("on");
			else if (DebuffDelay <= 0 && debuffSprite.clipId != debuffSprite.GetClipIdByName("off"))
				debuffSprite.Play("off");
		}

		if (InspireDelay > 0)
        {
            InspireDelay -= Time.deltaTime;
        }
        if (inspireSprite != null)
		{
			if (InspireDelay > 0 && inspireSprite.clipId != inspireSprite.GetClipIdByName("on"))
				inspireSprite.Play("on");
			else if (InspireDelay <= 0 && inspireSprite.clipId != inspireSprite.GetClipIdByName("off"))
				inspireSprite.Play("off");
		}

        // Per-frame order: targets, regeneration, level outcome, shadow upkeep, then the state
        // branch, then the timers.
        UpdateTargets();

        RechargeHealth();

        CheckLevelState();

        // Shadowing stuff
        if (ShouldShadowUnit && unitToShadow != null && unitToShadow.Health <= 0)
        {
        	unitToShadow = null;
        	Debug.Log("Nullifying shadow unit");
		}
        if (ShouldShadowUnit && unitToShadow == null)
            FindUnitToShadow();

        // Exactly one branch runs per frame. Busy states (TakingDamage, Attacking_*, Healing) fall
        // back to Idle once their animation timer is below zero. Idle and any other state reach
        // the branches after Walking, which choose the next action.
        if (GroundUnitState == GroundUnitState.Won)
        {
            if (sprite.clipId != sprite.GetClipIdByName("win"))
                sprite.Play("win");
        }
        else if (GroundUnitState == GroundUnitState.TakingDamage)
        {
            if (sprite.clipId != sprite.GetClipIdByName("takeDamage"))
                sprite.Play("takeDamage");

            if (takeDamageAnimationDelayDecrementor < 0)
                GroundUnitState = GroundUnitState.Idle;
        }
        else if (GroundUnitState == GroundUnitState.Attacking_Projectile)
        {
            if (ProjectileTarget != null)
            {
                // A negative x scale mirrors the sprite to face the target, and UnitUI is given
                // the same scale.
                transform.localScale = ProjectileTarget.transform.position.x < transform.position.x ?
                                       new Vector3(-1.0f, 1.0f, 1.0f) :
                                       new Vector3(1.0f, 1.0f, 1.0f);
                if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
            }

            if (sprite.clipId != sprite.GetClipIdByName("attack"))
                sprite.Play("attack");

            // At the end of each shot's animation, any shots left in the burst fire at once, and
            // AttackProjectile puts the state back to Attacking_Projectile.
            if (attackAnimationDelayDecrementor < 0)
			{
				GroundUnitState = GroundUnitState.Idle;
				if (consecutiveProjectileAttacksRemaining > 0)
                {
					AttackProjectile();
                }
            }
        }
        else if (GroundUnitState == GroundUnitState.Attacking_Melee)
        {
            if (MeleeTarget != null)
            {
                transform.localScale = MeleeTarget.transform.position.x < transform.position.x ?
                                       new Vector3(-1.0f, 1.0f, 1.0f) :
                                       new Vector3(1.0f, 1.0f, 1.0f);
                if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
            }

            // The hit lands once, AttackDamageDelay seconds into the swing: AttackMelee resets the
            // timer, and after _AttackMelee it stays negative, so later frames skip it. With 0.1,
            // the hit comes about 0.1 s after the swing starts.
            if (attackDamageDelayDecrementor >= 0)
            {
                attackDamageDelayDecrementor -= Time.deltaTime;
                if (attackDamageDelayDecrementor < 0)
                    _AttackMelee();
            }
            if (sprite.clipId != sprite.GetClipIdByName("attack"))
                sprite.Play("attack");

            if (attackAnimationDelayDecrementor < 0)
                GroundUnitState = GroundUnitState.Idle;
        }
        else if (GroundUnitState == GroundUnitState.Healing)
        {
            if (HealTarget != null)
            {
                transform.localScale = HealTarget.transform.position.x < transform.position.x ?
                                       new Vector3(-1.0f, 1.0f, 1.0f) :
                                       new Vector3(1.0f, 1.0f, 1.0f);
                if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
            }
            if (sprite.clipId != sprite.GetClipIdByName("heal"))
                sprite.Play("heal");

            if (healAnimationDelayDecrementor < 0)
                GroundUnitState = GroundUnitState.Idle;
        }
		else if (GroundUnitState == GroundUnitState.Dead)
		{
            ClearTargets();

            if (sprite.clipId != sprite.GetClipIdByName("dead"))
				sprite.Play("dead");

			// Walk away from the battlefield
			var direction =  1.0f;
			if (Team == Team.Friend)
			{
				direction = -1.0f;
				transform.localScale = 	new Vector3(-1.0f, 1.0f, 
				                            1.0f);
				if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
			}
			else
			{
				direction = 1.0f;
				transform.localScale = 	new Vector3(1.0f, 1.0f, 
				                                    1.0f);
				if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
			}

			transform.position = 	new Vector3(transform.position.x +
			                           (Time.deltaTime * RunningSpeed * direction), 
			                            transform.position.y, 
			                            transform.position.z);

			AlignToGround();
		}
		else if (GroundUnitState == GroundUnitState.Walking)
        {
            if (sprite.clipId != sprite.GetClipIdByName("walk"))
                sprite.Play("walk");

			// Move forward.
			var direction = 1.0f;

            // Friend shadowing keeps x between leader.x - MaxDistanceToShadowUnit and leader.x -
            // Max/2. With the leader at 3 and Max 2, the unit walks right while x < 1, walks back
            // while x > 2, and in [1, 2] stops for shadowCooloff seconds. A Foe moves only when it
            // is right of its leader and otherwise stands.
            if (ShouldShadowUnit && unitToShadow != null)
            {
				// Only run if shadowing a unit.

				if (shadowCooloffTimer > 0.0f)
				{
					// Shadow is in cooloff - it just failed previously.
					shadowCooloffTimer -= Time.deltaTime;
					direction = 0.0f;

		            if (sprite.clipId != sprite.GetClipIdByName("static"))
		                sprite.Play("static");
				}
				else if (unitToShadow.transform.position.x < transform.position.x && Team == Team.Foe)
				{
					// We are to the right of the unit we are shadowing. Turn around.
					direction = -1.0f;
					transform.localScale = 	new Vector3(-1.0f, 1.0f, 
					                                    1.0f);
					if (UnitUI)
						UnitUI.transform.localScale = transform.localScale;
				}
				else if (((unitToShadow.transform.position.x - MaxDistanceToShadowUnit) > transform.position.x) && Team == Team.Friend)
				{
					// We are can see the unit we are shadowing, but we are too far away. 
					// Keep walking towards the unit.
					direction = 1.0f;	
					transform.localScale = 	new Vector3(1.0f, 1.0f, 
					                                    1.0f);
					if (UnitUI)
						UnitUI.transform.localScale = transform.localScale;
				}
                else if (((unitToShadow.transform.position.x - (MaxDistanceToShadowUnit / 2.0f)) < transform.position.x) && Team == Team.Friend)
                {
                    // We are too close to the unit we are shadowing - turn around and head back.
                    direction = -1.0f;
                    transform.localScale =   new Vector3(-1.0f, 1.0f,
                                                        1.0f);
                    if (UnitUI)
                        UnitUI.transform.localScale = transform.localScale;
                }
				else
				{
					// We are good at a distance from the unit we are shadowing.
					shadowCooloffTimer 	= shadowCooloff;
					direction 			= 0.0f;

		            if (sprite.clipId != sprite.GetClipIdByName("static"))
		                sprite.Play("static");
				}
			}
            else if (Team == Team.Friend)
            {
                // No one to shadow - walk towards the foe spawn
                direction = 1.0f;
                transform.localScale =  new Vector3(1.0f, 1.0f,
                                                    1.0f);
                if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
            }
            else
            {
                direction = -1.0f;
                transform.localScale =  new Vector3(-1.0f, 1.0f,
                                                            1.0f);
				if (UnitUI)
					UnitUI.transform.localScale = transform.localScale;
			}

            // Walking could be adjusted by an inspire or a debuff
            var adjustedWalkingSpeed = WalkingSpeed;
            if (DebuffDelay > 0)
            {
                adjustedWalkingSpeed *= DebuffWalkingSpeed;
            }
            if (InspireDelay > 0)
            {
                adjustedWalkingSpeed *= InspireWalkingSpeed;
            }
			transform.position = new Vector3(transform.position.x +
			                                (Time.deltaTime * adjustedWalkingSpeed * direction), 
			                                 transform.position.y, 
			                                 transform.position.z);
			AlignToGround();
		}
		else if ((MeleeTarget == null) && (ProjectileTarget == null) && (HealTarget == null))
		{
			GroundUnitState = GroundUnitState.Walking;
		}
		else if ( (attackDelayDecrementor < 0) && CanAttackMelee && (MeleeTarget != null))
		{
            AttackMelee();
		}
		else if ( (attackDelayDecrementor < 0) && CanAttackProjectile && (ProjectileTarget != null))
		{
			AttackProjectile();
		}
		else if ( (healDelayDecrementor < 0) && CanHeal && (HealTarget != null))
        {
            Heal();
        }
        else
        {
            if (sprite.clipId != sprite.GetClipIdByName("static"))
                sprite.Play("static");
        }

        // The timers tick in every state, including Won and Dead, and keep going negative; every
        // check treats below zero as ready.
        targetDelayDecrementor -= Time.deltaTime;
        attackDelayDecrementor -= Time.deltaTime;
        attackAnimationDelayDecrementor -= Time.deltaTime;
        healDelayDecrementor -= Time.deltaTime;
        healAnimationDelayDecrementor -= Time.deltaTime;
        takeDamageAnimationDelayDecrementor -= Time.deltaTime;

        if (transform.position.y <= -10)
            Destroy(gameObject);
	}

    #endregion

    #region determine targets

    /// <summary>
    /// Runs once every TargetDelay seconds and never after Won or Dead. It drops targets that fail
    /// the range test, then searches again. A melee or projectile target that is not a GroundUnit
    /// (a castle or tower) triggers a fresh search each scan, so a unit coming into range takes
    /// over. A heal target is re-picked every scan.
    /// </summary>
    protected void UpdateTargets()
    {
        if (GroundUnitState == GroundUnitState.Won || GroundUnitState == GroundUnitState.Dead)
        	return;

        if (targetDelayDecrementor >= 0)
            return;
			
		// Remove any targets that are out of range.
		if (! CanAttackMelee || ! IsMeleeTargetInRange(MeleeTarget))
			MeleeTarget = null;

		if (! CanAttackProjectile || ! IsProjectileTargetInRange(ProjectileTarget))
			ProjectileTarget = null;

		if (! CanHeal || ! IsHealTargetInRange(HealTarget))
			HealTarget = null;
		    
		if (CanAttackMelee)
		{
			if (MeleeTarget == null || MeleeTarget.GetComponent<GroundUnit>() == null)
				FindMeleeTarget();
		}

		if (CanAttackProjectile)
		{
			if (ProjectileTarget == null || ProjectileTarget.GetComponent<GroundUnit>() == null)
				FindProjectileTarget();
		}

        if (CanHeal)
        {
            FindHealTarget();
        }

        // Finding any target stops walking; Update's Idle branches then choose the action.
        if (GroundUnitState == GroundUnitState.Walking)
        {
            if (MeleeTarget != null || ProjectileTarget != null || HealTarget != null)
                GroundUnitState = GroundUnitState.Idle;
        }

        targetDelayDecrementor = TargetDelay;
    }
    #endregion

    #region level state

    /// <summary>
    /// Maps the level result onto the unit: on a win Friends win and Foes die, on a loss the
    /// reverse. Won and Dead are final because the method returns early for both.
    /// </summary>
    protected void CheckLevelState()
    {
        if (levelManager == null)
            return;

        if (GroundUnitState == GroundUnitState.Dead || GroundUnitState == GroundUnitState.Won)
            return;

        if (levelManager.LevelState == LevelState.Won)
        {
            if (Team == Team.Friend)
                GroundUnitState = GroundUnitState.Won;
            else
                GroundUnitState = GroundUnitState.Dead;
        }
        else if (levelManager.LevelState == LevelState.Lost)
        {
            if (Team == Team.Friend)
                GroundUnitState = GroundUnitState.Dead;
            else
                GroundUnitState = GroundUnitState.Won;
        }
    }

    #endregion

    #region clear target

    protected void ClearTargets()
    {
        MeleeTarget = null;
        ProjectileTarget = null;
        HealTarget = null;
    }

    #endregion

    #region find melee target

    /// <summary>
    /// Casts two ray sets: one along the lane from the seek start, and one straight along -z from
    /// 20 in front down through the seek-start point, which catches colliders at any depth at that
    /// x. Hits from both are merged, and two passes take the first living enemy unit, then the
    /// first castle or tower, in array order.
    /// </summary>
    void FindMeleeTarget()
	{
        if (transform.position.x < MinimumActiveX || transform.position.x > MaximumActiveX)
            return;

        RaycastHit[] hitsHere;
        if (Team == Team.Friend)
            hitsHere = Physics.RaycastAll (transform.position + new Vector3(MinMeleeTargetSeekDistance, MeleeTargetRayVerticalOffset, 0), Vector3.right, MaxMeleeTargetSeekDistance - MinMeleeTargetSeekDistance);
        else
            hitsHere = Physics.RaycastAll (transform.position + new Vector3(-MinMeleeTargetSeekDistance, MeleeTargetRayVerticalOffset, 0), Vector3.left, MaxMeleeTargetSeekDistance - MinMeleeTargetSeekDistance);

        RaycastHit[] hitsTop;
        if (Team == Team.Friend)
            hitsTop = Physics.RaycastAll (transform.position + new Vector3(MinMeleeTargetSeekDistance, MeleeTargetRayVerticalOffset, 20), new Vector3(0, 0, -1), 40);
        else
            hitsTop = Physics.RaycastAll (transform.position + new Vector3(-MinMeleeTargetSeekDistance, MeleeTargetRayVerticalOffset, 20), new Vector3(0, 0, -1), 40);

        // Combining the two RaycastHit arrays
        RaycastHit[] hits = new RaycastHit[hitsHere.Length + hitsTop.Length];
        hitsHere.CopyTo(hits, 0);
        hitsTop.CopyTo(hits, hitsHere.Length);

        // prioritize units
		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
            if (CanTargetUnits)
            {
                var unit = hit.transform.GetComponent<GroundUnit>();
                if (unit != null && unit.Team != Team 
					&& unit.Health > 0)
                {
                    MeleeTarget = unit.transform;
                    return;
                }
            }
		}

        // then castles and towers
		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
            if (CanTargetCastle)
            {
                var castle = hit.transform.GetComponent<Castle>();
				if (castle != null && castle.Team != Team 
					&& castle.Health > 0)
				{
					MeleeTarget = castle.transform;
					return;
				}
            }

            if (CanTargetTowers)
			{
	            var tower = hit.transform.GetComponent<Tower>();
				if (tower != null && tower.Team != Team 
					&& tower.Health > 0)
	            {
	                MeleeTarget = tower.transform;
	                return;
	            }
			}
        }
    }
    #endregion

    #region find projectile target

    /// <summary>
    /// Same search as FindMeleeTarget but with only the lane ray, skipping this unit's own
    /// collider.
    /// </summary>
    void FindProjectileTarget()
	{
        if (transform.position.x < MinimumActiveX || transform.position.x > MaximumActiveX)
            return;

        RaycastHit[] hits;
        if (Team == Team.Friend)
            hits = Physics.RaycastAll (transform.position + new Vector3(MinProjectileTargetSeekDistance, ProjectileTargetRayVerticalOffset, 0), Vector3.right, MaxProjectileTargetSeekDistance - MinProjectileTargetSeekDistance);
        else
            hits = Physics.RaycastAll (transform.position + new Vector3(-MinProjectileTargetSeekDistance, ProjectileTargetRayVerticalOffset, 0), Vector3.left, MaxProjectileTargetSeekDistance - MinProjectileTargetSeekDistance);

		// prioritize units
		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
            if (hit.transform == transform)
                continue; // skip the one you're at

            if (CanTargetUnits)
            {
                var unit = hit.transform.GetComponent<GroundUnit>();
                if (unit != null && unit.Team != Team 
					&& unit.Health > 0)
                {
                    ProjectileTarget = unit.transform;
                    return;
                }
            }
		}

        // then castles and towers
		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
            if (hit.transform == transform)
                continue; // skip the one you're at

            if (CanTargetCastle)
            {
                var castle = hit.transform.GetComponent<Castle>();
				if (castle != null && castle.Team != Team 
					&& castle.Health > 0)
				{
					ProjectileTarget = castle.transform;
					return;
				}
            }
            if (CanTargetTowers)
			{
	            var tower = hit.transform.GetComponent<Tower>();
				if (tower != null && tower.Team != Team 
					&& tower.Health > 0)
	            {
	                ProjectileTarget = tower.transform;
	                return;
	            }
			}
        }
    }

    #endregion

    #region find heal target

    /// <summary>
    /// Friend shadowing units do not heal until they have dropped back to at least Max/2 behind
    /// their leader. Otherwise rays run both ways, and a random living, wounded ally is chosen. If
    /// there is none, HealTarget keeps its current value.
    /// </summary>
    void FindHealTarget()
    {
        if (ShouldShadowUnit && unitToShadow != null)
        {
            // See if we have made it all the way in. 
            if ((unitToShadow.transform.position.x - (MaxDistanceToShadowUnit / 2.0f)) < transform.position.x && Team == Team.Friend)
            {
                // We are not all the way in.
                HealTarget = null;
                return;
            }
        }

        RaycastHit[] hitsRight
            = Physics.RaycastAll (transform.position + new Vector3(MinHealTargetSeekDistance, HealTargetRayVerticalOffset, 0), 
                Vector3.right, MaxHealTargetSeekDistance - MinHealTargetSeekDistance);
        RaycastHit[] hitsLeft
            = Physics.RaycastAll (transform.position + new Vector3(-MinHealTargetSeekDistance, HealTargetRayVerticalOffset, 0), 
                Vector3.left, MaxHealTargetSeekDistance - MinHealTargetSeekDistance);

        RaycastHit[] hits = new RaycastHit[hitsRight.Length + hitsLeft.Length];
        for (int x = 0; x < hitsRight.Length; x++)
        {
            hits[x] = hitsRight[x];
        }
        for (int x = 0; x < hitsLeft.Length; x++)
        {
            hits[x + hitsRight.Length] = hitsLeft[x];
        }

        var friends = new ArrayList();
        for (int x=0; x < hits.Length; x++)
        {
            var hit = hits [x];
            if (hit.transform == transform)
                continue; // skip yourself

            var unit = hit.transform.GetComponent<GroundUnit> ();
			if (unit != null && unit.Team == Team 
                && unit.Health > 0 && unit.Health < unit.MaxHealth)
            {
                friends.Add(unit.transform);
            }
        }
        
        if (friends.Count <= 0)
            return;

            HealTarget = (Transform)friends[Random.Range(0, friends.Count)];
	}
    #endregion

    #region find unit to shadow

    /// <summary>
    /// Looks 10 units each way at the heal ray height for the nearest living ally that is not
    /// itself shadowing, which keeps followers from chaining onto each other. Outside the active x
    /// range a failed search just repeats on later frames.
    /// </summary>
    void FindUnitToShadow() 
    {
        if (GroundUnitState == GroundUnitState.Dead)
            return;

        RaycastHit[] hitsRight = Physics.RaycastAll (transform.position + new Vector3(0, HealTargetRayVerticalOffset, 0), Vector3.right, 10);
        RaycastHit[] hitsLeft = Physics.RaycastAll (transform.position + new Vector3(0, HealTargetRayVerticalOffset, 0), Vector3.left, 10);

        RaycastHit[] hits = new RaycastHit[hitsRight.Length + hitsLeft.Length];
        for (int x = 0; x < hitsRight.Length; x++)
        {
            hits[x] = hitsRight[x];
        }
        for (int x = 0; x < hitsLeft.Length; x++)
        {
            hits[x + hitsRight.Length] = hitsLeft[x];
        }
        
        var closestUnitToShadow = (GroundUnit)null;
        var closestDistance = 100000f;
        for (int x=0; x < hits.Length; x++)
        {
            var hit = hits [x];
            if (hit.transform == transform)
                continue; // skip yourself

            var unit = hit.transform.GetComponent<GroundUnit> ();
			if (unit != null && unit.Team == Team 
                && unit.Health > 0 && ! unit.ShouldShadowUnit)
            {
                var distanceToUnit = Vector3.Distance(unit.transform.position, transform.position);
                if (distanceToUnit < closestDistance)
                {
                    closestUnitToShadow = unit;
                    closestDistance = distanceToUnit;
                }
            }
        }

        if (closestUnitToShadow != null)
        {
            Debug.Log(name + " has started following " + closestUnitToShadow);
            unitToShadow = closestUnitToShadow;
        }
        else if (transform.position.x > MinimumActiveX && transform.position.x < MaximumActiveX)
        {
            // kill the unit to prevent the hero from building on the enemy's turf; its armor is
            // dropped first so that the blow is always fatal
            Armor = 0;
            // With Armor 0, TakeDamage deals (1 - 0) * Health, leaving 0 health, which sets Dead;
            // a null attacker skips UnitEffects and retaliation.
            TakeDamage(null, Health, 0, 0);
        }
    }
    #endregion

    #region utilities

    /// <summary>
    /// Re-casts the seek ray, without the vertical offset and without the z ray, and reports
    /// whether the given transform is among the hits. The projectile and heal versions below follow
    /// the same pattern.
    /// </summary>
    bool IsMeleeTargetInRange(Transform target)
    {
		if (! CanAttackMelee) return false;

		if (target == null)
			return false;

        RaycastHit[] hits;
        if (Team == Team.Friend)
            hits = Physics.RaycastAll   (transform.position + new Vector3(MinMeleeTargetSeekDistance, 0, 0), Vector3.right, MaxMeleeTargetSeekDistance - MinMeleeTargetSeekDistance);
        else
            hits = Physics.RaycastAll   (transform.position - new Vector3(MinMeleeTargetSeekDistance, 0, 0), Vector3.left, MaxMeleeTargetSeekDistance - MinMeleeTargetSeekDistance);

		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
            if (hit.transform == target)
			{
				return true;
			}
		}

		return false;
	}

	bool IsProjectileTargetInRange(Transform target)
	{
		if (! CanAttackProjectile) return false;

		if (target == null)
			return false;

		RaycastHit[] hits;
		if (Team == Team.Friend)
			hits = Physics.RaycastAll   (transform.position + new Vector3(MinProjectileTargetSeekDistance, 0, 0), Vector3.right, MaxProjectileTargetSeekDistance - MinProjectileTargetSeekDistance);
		else
			hits = Physics.RaycastAll   (transform.position - new Vector3(MinProjectileTargetSeekDistance, 0, 0), Vector3.left, MaxProjectileTargetSeekDistance - MinProjectileTargetSeekDistance);

		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
			if (hit.transform == target)
			{
				return true;
			}
		}

		return false;
	}

	bool IsHealTargetInRange(Transform target)
	{
		if (! CanHeal) return false;

		if (target == null)
			return false;

        RaycastHit[] hitsRight
            = Physics.RaycastAll (transform.position + new Vector3(MinHealTargetSeekDistance, 0, 0), 
				Vector3.right, MaxHealTargetSeekDistance - MinHealTargetSeekDistance);
        RaycastHit[] hitsLeft
            = Physics.RaycastAll (transform.position - new Vector3(MinHealTargetSeekDistance, 0, 0), 
				Vector3.left, MaxHealTargetSeekDistance - MinHealTargetSeekDistance);

        RaycastHit[] hits = new RaycastHit[hitsRight.Length + hitsLeft.Length];
        for (int x = 0; x < hitsRight.Length; x++)
        {
            hits[x] = hitsRight[x];
        }
        for (int x = 0; x < hitsLeft.Length; x++)
        {
            hits[x + hitsRight.Length] = hitsLeft[x];
        }

		for (int x=0; x < hits.Length; x++)
		{
			var hit = hits[x];
            if (hit.transform == target)
			{
				return true;
			}
		}

		return false;
	}

    #endregion

    #region attack methods

    /// <summary>
    /// Starts a swing without dealing damage; Update calls _AttackMelee after AttackDamageDelay.
    /// Debuff and inspire multiply the cooldown: for example 2.1 s with DebuffAttackDelay 1.5 gives
    /// 3.15 s. hasAttackedMelee false marks the hit as still pending, which shields the swing from
    /// being interrupted in TakeDamage.
    /// </summary>
    protected void AttackMelee()
	{
		if (MeleeTarget == null) return;

		GroundUnitState = GroundUnitState.Attacking_Melee;
		attackAnimationDelayDecrementor = AttackAnimationDelay;

        var attackDelay = AttackDelay;

        // AttackDelay could be adjusted by a debuff or an inspire
        if (DebuffDelay > 0)
        {
            attackDelay *= DebuffAttackDelay;
        }
        if (InspireDelay > 0)
        {
            attackDelay *= InspireAttackDelay;
        }
        attackDelayDecrementor = attackDelay;

        attackDamageDelayDecrementor = AttackDamageDelay;
		hasAttackedMelee = false;

		sprite.Play("static");
	}

    /// <summary>
    /// Tries GroundUnit, then Castle, then Tower on the target. Only units receive the debuff and
    /// splash. A returned health at or below zero clears the target so the next scan picks another.
    /// Every path sets hasAttackedMelee, ending the swing's protection.
    /// </summary>
    protected void _AttackMelee()
    {
        AudioController.Play("Clang", 1.0f);

		if (MeleeTarget == null)
		{
			hasAttackedMelee = true;
			return;
		}

        var otherUnit = MeleeTarget.GetComponent<GroundUnit>();
        if (otherUnit != null)
        {
            otherUnit.TakeDebuff(this, Debuff, SplashFactor, SplashRange);

            // Damage could be adjusted by a debuff or an inspire
            var damage = Damage;
            if (DebuffDelay > 0)
            {
                damage *= DebuffDamage;
            }
            if (InspireDelay > 0)
            {
                damage *= InspireDamage;
            }

            if (otherUnit.TakeDamage(this, damage, SplashFactor, SplashRange) <= 0)
            {
                MeleeTarget = null;
            }

            AudioController.Play(MeleeSwingSound, 1.0f);
			if (dustUpSprite)
				dustUpSprite.Play("dust" + Random.Range(0, 4));
			hasAttackedMelee = true;
            return;
        }

        var otherCastle = MeleeTarget.GetComponent<Castle>();
        if (otherCastle != null)
        {
            // Damage could be adjusted by a debuff or an inspire
            var damage = Damage;
            if (DebuffDelay > 0)
            {
                damage *= DebuffDamage;
            }
            if (InspireDelay > 0)
            {
                damage *= InspireDamage;
            }

            if (otherCastle.TakeDamage(this, damage) <= 0)
            {
                MeleeTarget = null;
            }

            AudioController.Play(MeleeSwingSound, 1.0f);
			if (dustUpSprite)
				dustUpSprite.Play("dust" + Random.Range(0, 4));
			hasAttackedMelee = true;
            return;
        }
        
        var otherTower = MeleeTarget.GetComponent<Tower>();
        if (otherTower != null)
        {
            // Damage could be adjusted by a debuff or an inspire
            var damage = Damage;
            if (DebuffDelay > 0)
            {
                damage *= DebuffDamage;
            }
            if (InspireDelay > 0)
            {
                damage *= InspireDamage;
            }

            if (otherTower.TakeDamage(this, damage) <= 0)
            {
                MeleeTarget = null;
            }
			
			AudioController.Play(MeleeSwingSound, 1.0f);
			if (dustUpSprite)
				dustUpSprite.Play("dust" + Random.Range(0, 4));
			hasAttackedMelee = true;
            return;
        }

		hasAttackedMelee = true;
    }

    /// <summary>
    /// The burst counter is refilled only when empty. With ConsecutiveProjectileAttacks 3, the
    /// first call goes 3 to 2, and the chained calls from Update go 2 to 1 and then 1 to 0, which
    /// stops the chain. Damage is Damage times the debuff and inspire factors, times
    /// ProjectileDamageMultiplier, times every UnitEffects entry matching the target's type.
    /// </summary>
    protected virtual void AttackProjectile()
    {
        if (ProjectileTarget == null)
            return;

        if (ProjectilePrefab == null)
        {
            Debug.Log("Ground unit cannot do projectile attack because projectile prefab is null!");
            return;
        }

        if (ProjectileSwingSound != string.Empty)
        {
            AudioController.Play(ProjectileSwingSound, 1.0f);
        }

        if (consecutiveProjectileAttacksRemaining == 0)
        {
            consecutiveProjectileAttacksRemaining = ConsecutiveProjectileAttacks;
        }
        consecutiveProjectileAttacksRemaining--;
        
        var projectile   = Instantiate(ProjectilePrefab) as GroundUnitProjectile;
        projectile.Team = Team;
        projectile.GroundUnit = this;

        // Damage could be adjusted by a debuff or an inspire
        var damage = Damage;
        if (DebuffDelay > 0)
        {
            damage *= DebuffDamage;
        }
        if (InspireDelay > 0)
        {
            damage *= InspireDamage;
        }

        // Damage could be adjusted by unit effects.
        var projectileDamage = ProjectileDamageMultiplier;
        var otherUnit = ProjectileTarget.GetComponent<GroundUnit>();
        if (otherUnit != null)
        {
            foreach (var unitEffect in UnitEffects)
            {
                if (unitEffect.GroundUnitType == otherUnit.GroundUnitType)
                {
                    projectileDamage *= unitEffect.ProjectileDamageMultiplier;
                }
            }
        }

        projectile.Damage           = damage * projectileDamage;
        projectile.SplashFactor		= SplashFactor;
		projectile.SplashRange 		= SplashRange;
		projectile.Debuff 			= Debuff;
        projectile.target           = ProjectileTarget.transform;
        projectile.Initialize();

		GroundUnitState = GroundUnitState.Attacking_Projectile;
		attackAnimationDelayDecrementor = AttackAnimationDelay;

        // Unlike AttackMelee, the debuff and inspire attack delays are added here as seconds
        // rather than multiplied.
        var attackDelay = AttackDelay;

        // AttackDelay could be adjusted by a debuff or an inspire
        if (DebuffDelay > 0)
        {
            attackDelay += DebuffAttackDelay;
        }
        if (InspireDelay > 0)
        {
            attackDelay += InspireAttackDelay;
        }
		attackDelayDecrementor = attackDelay;

		if (sprite != null) 
			sprite.Play("static");

        // Clear the current target when it is already dead
        if (otherUnit != null && otherUnit.Health <= 0)
        {
            ProjectileTarget = null;
        }
    }

    /// <summary>
    /// Starts the heal animation and cooldown and applies the heal at once. A false result from
    /// TakeHeal (target dead or full) clears the target so the next scan picks another.
    /// </summary>
    protected void Heal()
    {
        if (HealTarget == null)
            return;

        var otherUnit = HealTarget.GetComponent<GroundUnit>();
        if (otherUnit != null)
        {
            GroundUnitState = GroundUnitState.Healing;
            healAnimationDelayDecrementor = HealAnimationDelay;
            healDelayDecrementor = HealDelay;

            // HealEffect could be adjusted by a debuff or an inspire
            var healEffect = HealEffect;
            if (DebuffDelay > 0)
            {
                healEffect *= DebuffHealEffect;
            }
            if (InspireDelay > 0)
            {
                healEffect *= InspireHealEffect;
            }

            // Perform the heal
            if (! otherUnit.TakeHeal(this, healEffect, SplashFactor, SplashRange))
            {
                // Unit could not be healed, target someone else next time.
                HealTarget = null;
            }

            AudioController.Play(MeleeSwingSound, 1.0f);
            return;
        }
    }

    #endregion

    #region damage taken

    /// <summary>
    /// Splash is passed on to teammates first, even if this unit is already dead. Matching attacker
    /// UnitEffects multiply the damage, and this unit's matching UnitEffects add armor. Example:
    /// armor 0.2 + 0.1 = 0.3 and 20 inflicted give (1 - 0.3) * 20 = 14. Returns the remaining
    /// health, which callers treat as a kill when it is at or below zero.
    /// </summary>
    public float TakeDamage(GroundUnit attacker, float inflictedDamage, float splashFactor, float splashRange)
    {
        DoSplashDamage(attacker, inflictedDamage, splashFactor, splashRange);

        if (Health <= 0)
            return Health;

        // Armor could be adjust by a debuff or an inspire
        var armor = Armor;
        if (DebuffDelay > 0)
        {
            armor *= DebuffArmor;
        }
        if (InspireDelay > 0)
        {
            armor *= InspireArmor;
        }

        // Adjust inflicted damage based on the attacker and the target.
        // If attacker is also unit
        if (attacker != null)
        {
            // Damage caused by attacker could be adjusted
            foreach (var attackerUnitTypeEffect in attacker.UnitEffects)
            {
                if (attackerUnitTypeEffect.GroundUnitType == GroundUnitType)
                {
                    inflictedDamage *= attackerUnitTypeEffect.Damage;
                }
            }
            // This units armor could also be adjusted
            foreach (var targetUnitTypeEffect in UnitEffects)
            {
                if (targetUnitTypeEffect.GroundUnitType == attacker.GroundUnitType)
                {
                    armor += targetUnitTypeEffect.Armor;
                }
            }
        }
        
		var damage = (1.0f - armor) * inflictedDamage;
        if (PainStencil != null)
            PainStencil.Show(damage < Health ? damage : Health);
		Health -= damage;
		TotalDamageTaken += damage;
        if (Health <= 0)
        {
            GroundUnitState = GroundUnitState.Dead;
            AudioController.Play(DeadSound, 1.0f);
            DoLootDrop();
        }
        else
        {
            // unless the unit is attacking, the current attack will always succeed
            if (GroundUnitState != GroundUnitState.Attacking_Melee || hasAttackedMelee)
            {
                // unless this is a special melee attack
                if (GroundUnitState != GroundUnitState.Special_Melee_0 || hasAttackedMelee)
                {
                    GroundUnitState = GroundUnitState.TakingDamage;
                    takeDamageAnimationDelayDecrementor = TakeDamageAnimationDelay;

                    if (sprite != null)
                        sprite.Play("static");
                }
            }
        }

        // If enemy, attack back.
        if (attacker != null)
        {
            if (CanAttackMelee && IsMeleeTargetInRange(attacker.transform))
            {
                MeleeTarget = attacker.transform;
            }
            if (CanAttackProjectile && IsProjectileTargetInRange(attacker.transform))
            {
                ProjectileTarget = attacker.transform;
            }
        }

        AudioController.Play(TakeDamageSound, 1.0f);

        if (UnitUI != null)
            UnitUI.Show(Health / MaxHealth);

        return Health;
    }

    /// <summary>
    /// The ray spans x ± splashRange at the melee ray height. Every same-team unit other than this
    /// one takes splashFactor times the damage with no further splash, so it does not cascade;
    /// same-team castles are hit too. Example: 10 damage at factor 0.5 deals 5 to each neighbour,
    /// before armor.
    /// </summary>
    public void DoSplashDamage(GroundUnit attacker, float inflictedDamage, float splashFactor, float splashRange)
    {
        if (inflictedDamage <= 0 || splashRange <= 0 || splashFactor <= 0)
            return;
		RaycastHit[] hits;
        hits = Physics.RaycastAll   (transform.position + new Vector3(-splashRange, MeleeTargetRayVerticalOffset, 0), Vector3.right, 2.0f * splashRange);
		foreach(var hit in hits)
        {
            var otherUnit = hit.transform.GetComponent<GroundUnit>();
            if (otherUnit != null && otherUnit.Team == Team && otherUnit != this)
            {
                otherUnit.TakeDamage(attacker, splashFactor * inflictedDamage, 0, 0);
            }
            var otherCastle = hit.transform.GetComponent<Castle>();
            if (otherCastle != null && otherCastle.Team == Team)
            {
                otherCastle.TakeDamage(attacker, splashFactor * inflictedDamage);
            }
        }
    }

    #endregion

    #region inspire taken

    /// <summary>
    /// An inspire first eats any remaining debuff. With 3 s of debuff and a 5 s inspire, the debuff
    /// ends and 2 s of inspire is added; with a 2 s inspire, 1 s of debuff remains and 0 is
    /// returned.
    /// </summary>
    public float TakeInspire(float delay)
    {
        if (DebuffDelay > 0)
        {
            DebuffDelay -= delay;
            
            // If still positive, nothing done at all
            if (DebuffDelay > 0)
                return 0;
            
            // Otherwise, it restored only so much of the delay.
            delay = -DebuffDelay;
            DebuffDelay = 0;
        }
        
        InspireDelay += delay;

        AudioController.Play(TakeInspireSound, 1.0f);

		if (inspireSprite)
			inspireSprite.Play("on");
		
		return InspireDelay;
    }

    #endregion

    #region debuff taken

    /// <summary>
    /// Mirror of TakeInspire: remaining inspire absorbs the debuff first, then the attacker's
    /// matching UnitEffects multiply the rest. _AttackMelee calls this on every hit, so even a zero
    /// delay staggers the unit and plays the sound, with the same swing exception and retaliation
    /// as TakeDamage.
    /// </summary>
    public float TakeDebuff(GroundUnit attacker, float delay, float splashFactor, float splashRange)
    {
        DoSplashDebuff(attacker, delay, splashFactor, splashRange);

        if (Health <= 0)
            return 0;

        if (InspireDelay > 0)
        {
            InspireDelay -= delay;

            // If still positive, nothing done at all
            if (InspireDelay > 0)
            {
                return 0;
            }

            // Otherwise, it restored only so much of the delay.
            delay = -InspireDelay;
            InspireDelay = 0;
        }

        // Adjust delay based on the attacker and the target.
        // If attacker is also unit
        if (attacker != null)
        {
            // Damage caused by attacker could be adjusted
            foreach (var attackerUnitTypeEffect in attacker.UnitEffects)
            {
                if (attackerUnitTypeEffect.GroundUnitType == GroundUnitType)
                {
                    delay *= attackerUnitTypeEffect.Debuff;
                }
            }
        }

        DebuffDelay += delay;
        
        // unless the unit is attacking, the current attack will always succeed
        if (GroundUnitState != GroundUnitState.Attacking_Melee || hasAttackedMelee)
        {
            // unless this is a special melee attack
            if (GroundUnitState != GroundUnitState.Special_Melee_0 || hasAttackedMelee)
            {
                GroundUnitState = GroundUnitState.TakingDamage;
                takeDamageAnimationDelayDecrementor = TakeDamageAnimationDelay;

                if (sprite != null)
                    sprite.Play("static");
            }
        }
        
        // If enemy, attack back.
        if (attacker != null)
        {
            if (CanAttackMelee && IsMeleeTargetInRange(attacker.transform))
            {
                MeleeTarget = attacker.transform;
            }
            if (CanAttackProjectile && IsProjectileTargetInRange(attacker.transform))
            {
                ProjectileTarget = attacker.transform;
            }
        }

        AudioController.Play(TakeDebuffSound, 1.0f);
        return DebuffDelay;
    }

    /// <summary>
    /// Same ray span and team rules as DoSplashDamage, passing splashFactor times the delay on with
    /// no further splash.
    /// </summary>
    public void DoSplashDebuff(GroundUnit attacker, float delay, float splashFactor, float splashRange)
    {
        if (delay <= 0 || splashRange <= 0 || splashFactor <= 0)
            return;
		RaycastHit[] hits;
        hits = Physics.RaycastAll   (transform.position + new Vector3(-splashRange, MeleeTargetRayVerticalOffset, 0), Vector3.right, 2.0f * splashRange);
		foreach(var hit in hits)
        {
            var otherUnit = hit.transform.GetComponent<GroundUnit>();
            if (otherUnit != null && otherUnit.Team == Team && otherUnit != this)
            {
                otherUnit.TakeDebuff(attacker, splashFactor * delay, 0, 0);
            }
        }
    }

    #endregion

    #region heal taken

    /// <summary>
    /// Returns false for dead or full units, which makes Heal drop the target. healer is
    /// dereferenced for its UnitEffects, so it must not be null. Example: Health 90, Max 100, heal
    /// 15 ends at 100.
    /// </summary>
    public bool TakeHeal(GroundUnit healer, float inflictedHealth, float splashFactor, float splashRange)
    {
        DoSplashHeal(healer, inflictedHealth, splashFactor, splashRange);

        if (Health <= 0)
            return false;
        if (Health >= MaxHealth)
            return false;

        foreach (var attackerUnitTypeEffect in healer.UnitEffects)
        {
            if (attackerUnitTypeEffect.GroundUnitType == GroundUnitType)
            {
                inflictedHealth += attackerUnitTypeEffect.HealEffect;
            }
        }

        Health += inflictedHealth;
        if (Health > MaxHealth)
            Health = MaxHealth;

        if (healSprite != null)
            healSprite.Play("heal");

        AudioController.Play(TakeHealSound, 1.0f);

        if (UnitUI != null)
            UnitUI.Show(Health / MaxHealth);

        return true;
    }

    /// <summary>
    /// Heals nearby wounded allies, excluding both this unit and the healer, by splashFactor times
    /// the amount.
    /// </summary>
    public void DoSplashHeal(GroundUnit healer, float inflictedHealth, float splashFactor, float splashRange)
    {
        if (inflictedHealth <= 0 || splashRange <= 0 || splashFactor <= 0)
            return;
		RaycastHit[] hits;
        hits = Physics.RaycastAll   (transform.position + new Vector3(-splashRange, MeleeTargetRayVerticalOffset, 0), Vector3.right, 2.0f * splashRange);
		foreach(var hit in hits)
        {
            var otherUnit = hit.transform.GetComponent<GroundUnit>();
            if (otherUnit != null && otherUnit.Team == Team && otherUnit != this && otherUnit != healer)
            {
                otherUnit.TakeHeal(healer, splashFactor * inflictedHealth, 0, 0);
                Debug.Log("Doing splash heal to " + otherUnit.name);
            }
        }
    }

    #endregion

    #region on death

    /// <summary>
    /// Each entry for the unit's level rolls on its own, so several loot items can spawn from one
    /// death. Loot is placed one unit closer on z and given the ground and level manager
    /// references.
    /// </summary>
    void DoLootDrop()
    {
        if (LootDrops == null)
            return;

        foreach (var lootDrop in LootDrops)
        {
            if (lootDrop.Level != level)
                continue;

            var roll = Random.Range(0.0f, 1.0f);

            if (roll <= lootDrop.Chance)
            {
                var lootGO  = (GameObject)Instantiate(Resources.Load("Loot/" + lootDrop.LootType.ToString()));
                var loot    = lootGO.GetComponent<LootDrop>();

                if (loot != null)
                {
                    loot.LootValue = lootDrop.Value;
                    loot.Ground = ground;
                    loot.levelManager = levelManager;
                    loot.transform.position = transform.position + new Vector3(0, 0, -1.0f);
                }
            }
        }
    }

    #endregion

    #region utilities

    /// <summary>
    /// Feet height: anchor y minus DistanceFromAnchorToFeet. SetBottom does the reverse and then
    /// refreshes z.
    /// </summary>
    public float GetBottom()
    {
        return transform.position.y - DistanceFromAnchorToFeet;
    }

    public void SetBottom(float y)
    {
        transform.position  = new Vector3(transform.position.x, y + DistanceFromAnchorToFeet, transform.position.z);
        UpdateZ();
    }

    /// <summary>
    /// Depth follows feet height. Feet at -0.15 with PlayerY -0.21 give z = -2 + 0.06 = -1.94;
    /// lower feet give smaller z.
    /// </summary>
    void UpdateZ()
    {
        var yOffset             = (GetBottomPoint().y - PlayerY);
        var z                   = -2.0f + yOffset;
        transform.position      = new Vector3(transform.position.x, transform.position.y, z);
    }

    /// <summary>
    /// Considers only colliders whose parent is the Ground object, within 2 units below the anchor,
    /// and keeps the highest. It returns -1 when ground is missing, and the anchor y plus 100 when
    /// no tile is hit.
    /// </summary>
    float GetGroundOffset()
    {
        if (ground == null)
            return -1;

        var hits        = Physics.RaycastAll    (transform.position, Vector3.down, 2.0f);
        var bestHit     = -100.0f;

        for (int x=0; x < hits.Length; x++)
        {
            var hit     = hits[x];
            var grass   = hit.transform;
            if (grass.parent == ground)
            {
                var y = grass.position.y;
                if (y > bestHit)
                    bestHit = y;
            }
        }
        
        return transform.position.y - bestHit;
    }

	/// <summary>
	/// Uses the same search as GetGroundOffset and puts the anchor GroundOffset above the highest
	/// tile. With no tile hit, bestHit stays -100, which sends the unit below -10, where Update
	/// destroys it.
	/// </summary>
	protected void AlignToGround()
	{
        if (ground == null)
        {
            Debug.Log("Attempting to align " + gameObject.name + ": " + "Ground is null!");
            return;
        }

		var hits 		= Physics.RaycastAll	(transform.position, Vector3.down, 2.0f);
		var bestHit 	= -100.0f;

		for (int x=0; x < hits.Length; x++)
		{
			var hit		= hits[x];
			var grass 	= hit.transform;
			if (grass.parent == ground)
			{
				var y = grass.position.y;
				if (y > bestHit)
					bestHit = y;
			}
		}
		
		transform.position 	= new Vector3(transform.position.x, bestHit + GroundOffset, transform.position.z);
	}

    Vector3 GetBottomPoint()
    {
        return new Vector3(transform.position.x, transform.position.y - DistanceFromAnchorToFeet, transform.position.z);
    }

	/// <summary>
	/// Adds regeneration per second, scaled by the debuff and inspire multipliers, and clamps to
	/// MaxHealth. It is skipped only while Health is below zero.
	/// </summary>
	protected void RechargeHealth()
	{
		if (Health < 0)
			return;

        // RegenerationRate could be adjusted by a debuff or an inspire
        var regenerationRate = RegenerationRate;
        if (DebuffDelay > 0)
        {
            regenerationRate *= DebuffRegenerationRate;
        }
        if (InspireDelay > 0)
        {
            regenerationRate *= InspireRegenerationRate;
        }

        Health 		+= Time.deltaTime * regenerationRate;

        if (Health > MaxHealth)
			Health = MaxHealth;
	}

	/// <summary>
	/// Editor-only outline of the BoxCollider, drawn at z 0 from its center and size.
	/// </summary>
	void OnDrawGizmos()
	{
	  	Gizmos.color 					= Color.blue;
	  	var boxCollider 				= transform.GetComponent<BoxCollider>();
	  	if (boxCollider != null)
	  	{
            var topLeft                 = new Vector3(transform.position.x + boxCollider.center.x - boxCollider.size.x / 2,
		                                              transform.position.y + boxCollider.center.y + boxCollider.size.y / 2, 0);
            var topRight                = new Vector3(transform.position.x + boxCollider.center.x + boxCollider.size.x / 2,
		                                              transform.position.y + boxCollider.center.y + boxCollider.size.y / 2, 0);
            var bottomLeft              = new Vector3(transform.position.x + boxCollider.center.x - boxCollider.size.x / 2,
		                                              transform.position.y + boxCollider.center.y - boxCollider.size.y / 2, 0);
            var bottomRight             = new Vector3(transform.position.x + boxCollider.center.x + boxCollider.size.x / 2,
		                                              transform.position.y + boxCollider.center.y - boxCollider.size.y / 2, 0);
		  	Gizmos.color                = Color.blue;
		  	Gizmos.DrawLine				(topLeft, topRight);
		  	Gizmos.DrawLine				(topRight, bottomRight);
		  	Gizmos.DrawLine				(bottomRight, bottomLeft);
		  	Gizmos.DrawLine				(bottomLeft, topLeft);
	  	}
	}

	#endregion

    #region upgrade helper method

    /// <summary>
    /// All fields are added except ProjectileDamageMultiplier, which is multiplied in. AttackDelay
    /// is floored at zero so that negative upgrades cannot make it negative.
    /// </summary>
    void ApplyUpgrade(_Upgrade upgrade)
    {
        RegenerationRate		+= upgrade.RegenerationRate;
        Cost					+= upgrade.Cost;
        CoolOff					+= upgrade.CoolOff;
        Armor					+= upgrade.Armor;
        Health					+= upgrade.Health;
        HealEffect				+= upgrade.HealEffect;
        Damage					+= upgrade.Damage;
        ProjectileDamageMultiplier *= upgrade.ProjectileDamageMultiplier;
		WalkingSpeed			+= upgrade.Speed;
		AttackDelay 			+= upgrade.AttackDelay;
		if (AttackDelay < 0)
			AttackDelay = 0;
		SplashFactor			+= upgrade.SplashFactor;
		SplashRange				+= upgrade.SplashRange;
		Debuff   				+= upgrade.Debuff;
    }
    #endregion

}
