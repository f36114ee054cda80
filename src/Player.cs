/*
 * Controls the player's unit. It walks in from off-screen, then moves between x -5 and 5 on
 * keyboard axis or mouse input, attacks targets in reach and runs two special attacks. Update is
 * gated by shouldUpdate, which only _DoIntro sets. Each frame it reads input, ticks buff timers,
 * then runs a state machine over GroundUnitState whose clip names get the "Sword" suffix once the
 * sword upgrade is owned. DoSpecialAttack sets a state and two timers; Update later fires the
 * damage step once and returns to Idle when the animation timer runs out. Loot is collected
 * through trigger contacts.
 */
using UnityEngine;
using System;
using System.Collections;

public class Player : GroundUnit {
	public float SpecialMelee0Damage = 300.0f;
	public float SpecialMelee0SplashFactor = 1.0f;
	public float SpecialMelee0SplashRange = 0.2f;
	public float SpecialMelee0AnimationDelay = 1.0f;
	/// <summary>
	/// The special damage timers count down only while non-negative, so each damage step fires once
	/// per attack.
	/// </summary>
	private float specialMelee0DamageDelayDecrementor;
	private float specialMelee0AnimationDelayDecrementor;
	public float SpecialMelee0DamageDelay;

	public float SpecialProjectile0Damage = 300.0f;
	public float SpecialProjectile0SplashFactor = 1.0f;
	public float SpecialProjectile0SplashRange = 0.2f;
	public float SpecialProjectile0Debuff = 5.0f;
	public float SpecialProjectile0DamageDelay = 0.5f;
	public float SpecialProjectile0AnimationDelay = 0.7f;
	private float specialProjectile0DamageDelayDecrementor;
	private float specialProjectile0AnimationDelayDecrementor;
	/// <summary>
	/// Remaining projectile volleys; DoSpecialAttack refills it only when it is zero or less.
	/// </summary>
	public int SpecialProjectile0Count;
	public NoTargetProjectile SpecialProjectile0Prefab;
	
	public ParticleSystem MeleeSpecial0ParticleSystem;
	public ParticleSystem ProjectileSpecial0ParticleSystem;

	public LayerMask NGUILayer = 8;
	private Camera NGUICamera;

	private float direction = 1.0f;
	private string animationSuffix = string.Empty;
	private bool shouldHandleInput;

	/// <summary>
	/// Walking stops and input is refused once x passes these bounds.
	/// </summary>
	private float MinimumX = -5.0f;
	private float MaximumX = 5.0f;

	private Vector3 startPosition;
	private bool mouseButtonIsDown;
	private bool shouldUpdate;

	public override void Start() {
		base.Start();

		Transform uiRoot = GameObject.Find("UI Root (2D)").transform;
		NGUICamera = uiRoot.Find("Camera").GetComponent<Camera>();
		
		startPosition = transform.position;
		// Starts 1.6 left of the placed position; _DoIntro walks the unit back to startPosition.
		transform.position = transform.position + new Vector3(-1.6f, 0.0f, 0.0f);
	}

	public float DoIntro() {
		StartCoroutine(_DoIntro());
		// Matches the intro's 3.8 second walk plus its 2 second charge, so a caller can wait this
		// long before play begins.
		return 5.8f;
	}

    public override void InitializeDefinition(int level, LevelAtmosphere weather, LevelSetting setting, GameSaveContainer gameSaveContainer) {
		// With the helmet, the plain sprite child is destroyed and the armored one renamed, so
		// lookups of AnimatedSprite find it; without the helmet the armored child is removed.
		if(gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Helmet0")) {
			Transform animatedSpriteTransform = transform.Find("AnimatedSprite");
			Destroy(animatedSpriteTransform.gameObject);
			animatedSpriteTransform = transform.Find("AnimatedSpriteArmored");
			animatedSpriteTransform.name = "AnimatedSprite";
		}else {
			Transform animatedSpriteTransform = transform.Find("AnimatedSpriteArmored");
			Destroy(animatedSpriteTransform.gameObject);
		}

		if(gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Sword0")) {
			CanAttackMelee = true;
			// The suffix selects clip variants, so walk becomes walkSword.
			animationSuffix = "Sword";
		}else {
			CanAttackMelee = false;
			animationSuffix = string.Empty;
		}
		Debug.Log("Initializing player");
        base.InitializeDefinition(level, weather, setting, gameSaveContainer);
    }

	public override void Initialize(float y, int level, LevelAtmosphere weather, LevelSetting setting, GameSaveContainer gameSaveContainer) {
		if(gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Helmet0")) {
			Transform animatedSpriteTransform = transform.Find("AnimatedSprite");
			Destroy(animatedSpriteTransform.gameObject);
			animatedSpriteTransform = transform.Find("AnimatedSpriteArmored");
			animatedSpriteTransform.name = "AnimatedSprite";
		}else {
			Transform animatedSpriteTransform = transform.Find("AnimatedSpriteArmored");
			Destroy(animatedSpriteTransform.gameObject);
		}

		if(gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Sword0")) {
			CanAttackMelee = true;
			animationSuffix = "Sword";
		}else {
			CanAttackMelee = false;
			animationSuffix = string.Empty;
		}

		base.Initialize(y, level, weather, setting, gameSaveContainer);
	}

	IEnumerator _DoIntro() {
		yield return 0;
		
		// Shifts another 1.6 left, so after Start's shift the walk begins 3.2 left of
		// startPosition and covers that distance in 3.8 seconds.
		transform.position = transform.position + new Vector3(-1.6f, 0.0f, 0.0f);
		// This sets iTween's shared default, so later tweens that give no ease type also run
		// linear.
		iTween.Defaults.easeType = iTween.EaseType.linear;
		iTween.MoveTo(gameObject, startPosition, 3.8f);
		sprite.Play("walk" + animationSuffix);
		yield return new WaitForSeconds(3.8f);
		sprite.Play("charge" + animationSuffix);
		AudioController.Play("Charge");

		yield return new WaitForSeconds(2.0f);
		
		// Only now are camera follow, Update and input enabled.
		Camera.mainCamera.GetComponent<PlayerFollowCamera>().ShouldFollow = true;
		shouldUpdate = true;
		shouldHandleInput = true;
	}

	// Update is called once per frame
	public override void Update () {
		if(LevelManager.IsPaused) {
			return;
		}

		if(!shouldUpdate) {
			return;
		}

		UpdateTargets();
		HandleInput();
		RechargeHealth();
		CheckLevelState();

		// Debuff and inspire timers count down only while positive; an indicator clip is restarted
		// only when the wanted one is not already playing.
		if(DebuffDelay > 0.0f) {
			DebuffDelay -= Time.deltaTime;
		}

		if(debuffSprite != null) {
			if(DebuffDelay > 0.0f) {
				if(debuffSprite.clipId != debuffSprite.GetClipIdByName("on")) {
					debuffSprite.Play("on");
				}
			}else {
				if(debuffSprite.clipId != debuffSprite.GetClipIdByName("off")) {
					debuffSprite.Play("off");
				}
			}
		}

		if(InspireDelay > 0.0f) {
			InspireDelay -= Time.deltaTime;
		}

		if(inspireSprite != null) {
			if(InspireDelay > 0.0f) {
				if(inspireSprite.clipId != inspireSprite.GetClipIdByName("on")) {
					inspireSprite.Play("on");
				}
			}else {
				if(inspireSprite.clipId != inspireSprite.GetClipIdByName("off")) {
					inspireSprite.Play("off");
				}
			}
		}
		
 		if(GroundUnitState == GroundUnitState.Won) {
			if(sprite.clipId != sprite.GetClipIdByName("win" + animationSuffix)) {
 				sprite.Play("win" + animationSuffix);
			}
 		}else if(GroundUnitState == GroundUnitState.TakingDamage) {
			if(sprite.clipId != sprite.GetClipIdByName("takeDamage" + animationSuffix)) {
					sprite.Play("takeDamage" + animationSuffix);
			}

			if(takeDamageAnimationDelayDecrementor < 0.0f) {
				GroundUnitState = GroundUnitState.Idle;
			}
		}else if(GroundUnitState == GroundUnitState.Special_Melee_0) {
			if(sprite.clipId != sprite.GetClipIdByName("specialMelee0" + animationSuffix)) {
					sprite.Play("specialMelee0" + animationSuffix);
			}

			// One-shot damage: the timer ticks only while non-negative, and the frame it crosses
			// zero deals the hit. A delay of 0 fires on the first frame, because 0 passes the
			// check and then drops below it.
			if(specialMelee0DamageDelayDecrementor >= 0.0f) {
				specialMelee0DamageDelayDecrementor -= Time.deltaTime;
				if(specialMelee0DamageDelayDecrementor < 0.0f) {
					_DoSpecialMelee0();
				}
			}

			if(specialMelee0AnimationDelayDecrementor < 0.0f) {
				GroundUnitState = GroundUnitState.Idle;
			}
		}else if(GroundUnitState == GroundUnitState.Special_Projectile_0) {
			if(sprite.clipId != sprite.GetClipIdByName("specialProjectile0" + animationSuffix)) {
					sprite.Play("specialProjectile0" + animationSuffix);
			}

			if(specialProjectile0DamageDelayDecrementor >= 0.0f) {
				specialProjectile0DamageDelayDecrementor -= Time.deltaTime;
				if(specialProjectile0DamageDelayDecrementor < 0.0f) {
					_DoSpecialProjectile0();
				}
			}

			if(specialProjectile0AnimationDelayDecrementor < 0.0f) {
				if(sprite.clipId != sprite.GetClipIdByName("static" + animationSuffix)) {
					sprite.Play("static" + animationSuffix);
				}

				// Each finished volley uses one count and re-enters the special while any remain.
				// From zero the count becomes 3, so three volleys play: 3→2 repeat, 2→1 repeat,
				// 1→0 Idle.
				SpecialProjectile0Count--;
				if(SpecialProjectile0Count > 0) {
					// DoSpecialAttack resets both timers and spawns the particle again, but keeps
					// the count because it is positive.
					DoSpecialAttack(SpecialAttackType.Projectile_Special_0);
				}else {
					GroundUnitState = GroundUnitState.Idle;
				}
			}
		}else if(GroundUnitState == GroundUnitState.Attacking_Projectile) {
			if(sprite.clipId != sprite.GetClipIdByName("shoot" + animationSuffix)) {
					sprite.Play("shoot" + animationSuffix);
			}

			if(attackAnimationDelayDecrementor < 0.0f) {
				GroundUnitState = GroundUnitState.Idle;
			}
   		}else if(GroundUnitState == GroundUnitState.Attacking_Melee) {
			if(sprite.clipId != sprite.GetClipIdByName("attack" + animationSuffix)) {
					sprite.Play("attack" + animationSuffix);
			}

			// Same one-shot pattern as the specials: the melee hit lands on the frame this timer
			// crosses zero.
			if(attackDamageDelayDecrementor >= 0.0f) {
				attackDamageDelayDecrementor -= Time.deltaTime;
				if(attackDamageDelayDecrementor < 0.0f) {
					_AttackMelee();
				}
			}

			if(attackAnimationDelayDecrementor < 0.0f) {
				GroundUnitState = GroundUnitState.Idle;
			}
		}else if(GroundUnitState == GroundUnitState.Dead) {
			ClearTargets();
			if(sprite.clipId != sprite.GetClipIdByName("dead" + animationSuffix)) {
				sprite.Play("dead" + animationSuffix);
			}
			AlignToGround();
		}else if(GroundUnitState == GroundUnitState.Walking) {
			// Bounds are checked before moving, so the unit can pass a limit by one frame's step
			// and then stop.
			if(direction < 0 && transform.position.x < MinimumX) {
				GroundUnitState = GroundUnitState.Idle;
				mouseButtonIsDown = false;
			}else if(direction > 0 && transform.position.x > MaximumX) {
				GroundUnitState = GroundUnitState.Idle;
				mouseButtonIsDown = false;
			}else {
				if(sprite.clipId != sprite.GetClipIdByName("walk" + animationSuffix)) {
					sprite.Play("walk" + animationSuffix);
				}

				// The buffs multiply: WalkingSpeed 1 with DebuffWalkingSpeed 0.5 and
				// InspireWalkingSpeed 1.5 gives 0.75 units per second.
				float ws = WalkingSpeed;
				if(DebuffDelay > 0 ) {
					ws *= DebuffWalkingSpeed;
				}
				if(InspireDelay > 0.0f) {
					ws *= InspireWalkingSpeed;
				}
				transform.position = new Vector3(transform.position.x + (Time.deltaTime * ws * direction), transform.position.y, transform.position.z);
			}
 
			AlignToGround();
		}else {
			if(MeleeTarget == null && ProjectileTarget == null) {
				if(sprite.clipId != sprite.GetClipIdByName("static" + animationSuffix)) {
					sprite.Play("static" + animationSuffix);
				}	
			}else if(attackDelayDecrementor < 0.0f) {
				// Melee has priority when both targets exist.
				if(CanAttackMelee && MeleeTarget != null) {
					AttackMelee();
				}else if(CanAttackProjectile && ProjectileTarget != null) {
					AttackProjectile();
				}
			}else {
				if(sprite.clipId != sprite.GetClipIdByName("static" + animationSuffix)) {
					sprite.Play("static" + animationSuffix);
				}
			}
		}

		// The special damage timers are not ticked here; they only advance inside their state
		// branches.
		targetDelayDecrementor -= Time.deltaTime;
		attackDelayDecrementor -= Time.deltaTime;

		attackAnimationDelayDecrementor -= Time.deltaTime;

		takeDamageAnimationDelayDecrementor -= Time.deltaTime;
		specialMelee0AnimationDelayDecrementor -= Time.deltaTime;
		specialProjectile0AnimationDelayDecrementor -= Time.deltaTime;
	}	

	private void HandleInput() {
		if(!shouldHandleInput) {
			return;
		}

		// The keyboard axis wins over the mouse; a click is read only when the axis is zero.
		if(Input.GetAxis("Movement") > 0.0f) {
			if(transform.position.x > MaximumX) {
				mouseButtonIsDown = false;
				return;
			}

			// Input only starts or steers walking, so attacks and other states are not
			// interrupted.
			if(!(GroundUnitState == GroundUnitState.Idle || GroundUnitState == GroundUnitState.Walking)) {
				return;
			}

			direction = 1.0f;
			// Scale flips both the unit and its UI to face the direction of travel.
			transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			UnitUI.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			if(GroundUnitState == GroundUnitState.Idle) {
				GroundUnitState = GroundUnitState.Walking;
			}
		}else if(Input.GetAxis("Movement") < 0.0f) {
			if(transform.position.x < MinimumX) {
				mouseButtonIsDown = false;
				return;
			}

			if(!(GroundUnitState == GroundUnitState.Idle || GroundUnitState == GroundUnitState.Walking)) {
				return;
			}

			direction = -1.0f;
			transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			UnitUI.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			if(GroundUnitState == GroundUnitState.Idle) {
				GroundUnitState = GroundUnitState.Walking;
			}
		}else if(Input.GetMouseButton(0)) {
			// Clicks that land on the UI are ignored, so pressing buttons does not move the unit.
			if(!ShouldProcessTouch(Input.mousePosition)) {
				return;
			}
			
			if(!(GroundUnitState == GroundUnitState.Idle || GroundUnitState == GroundUnitState.Walking)) {
				return;
			}

			Vector3 clickedPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			// There is a 0.2 dead zone around the unit: a held click inside it changes nothing, so
			// the current state and direction carry on.
			if(clickedPosition.x < (transform.position.x - 0.2f)) {
				if(transform.position.x < MinimumX) {
					mouseButtonIsDown = false;
					return;
				}else {
					mouseButtonIsDown = true;
					direction = -1.0f;
					transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
					UnitUI.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
					if(GroundUnitState == GroundUnitState.Idle) {
						GroundUnitState = GroundUnitState.Walking;
					}
				}
			}else if(clickedPosition.x > (transform.position.x + 0.2f)) {
				if(transform.position.x > MaximumX) {
					mouseButtonIsDown = false;
					return;
				}else {
					mouseButtonIsDown = true;
					direction = 1.0f;
					transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					UnitUI.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					if(GroundUnitState == GroundUnitState.Idle) {
						GroundUnitState = GroundUnitState.Walking;
					}
				}
			}
		}else {
			// With no input, walking stops and both scales reset to face right, while direction
			// keeps its last value.
			if(GroundUnitState == GroundUnitState.Walking) {
				GroundUnitState = GroundUnitState.Idle;
			}
			transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			UnitUI.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			mouseButtonIsDown = false;
		}
	}

	public void DoSpecialAttack(SpecialAttackType type) {
		if(type == SpecialAttackType.Melee_Special_0) {
			GroundUnitState = GroundUnitState.Special_Melee_0;
			specialMelee0AnimationDelayDecrementor = SpecialMelee0AnimationDelay;
			specialMelee0DamageDelayDecrementor = SpecialMelee0DamageDelay;
			// The particle spawns 0.1 farther along z than the unit.
			Vector3 position = transform.position + new Vector3(0.0f, 0.0f, 0.1f);
			GameObject.Instantiate(MeleeSpecial0ParticleSystem, position, Quaternion.identity);
			// Cleared so the pending special hit can set it again when it lands.
			hasAttackedMelee = false;
			AudioController.Play("MeleeSpecial0Dialogue");

		}else if(type == SpecialAttackType.Projectile_Special_0) {
			GroundUnitState = GroundUnitState.Special_Projectile_0;
			specialProjectile0AnimationDelayDecrementor = SpecialProjectile0AnimationDelay;
			specialProjectile0DamageDelayDecrementor = SpecialProjectile0DamageDelay;
			Vector3 position = transform.position + new Vector3(0.0f, 0.0f, 0.1f);
			GameObject.Instantiate(ProjectileSpecial0ParticleSystem, position, Quaternion.identity);

			// Upgrades are checked highest first, giving 7, 5 or 3 volleys.
			if(SpecialProjectile0Count <= 0) {
				if(levelManager.gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Special_Projectile_Special_0_3")) {
					SpecialProjectile0Count = 7;	
				}else if(levelManager.gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Special_Projectile_Special_0_2")) {
					SpecialProjectile0Count = 5;
				}else {
					SpecialProjectile0Count = 3;
				}
			}
		}
	}
	
	public void _DoSpecialMelee0() {
		// The sound plays even when there is no target.
		AudioController.Play("MeleeSpecial0");
		if(MeleeTarget == null) {
			return;
		}

		GroundUnit groundUnit = MeleeTarget.GetComponent<GroundUnit>();
		if (groundUnit != null) {
			// Against units the damage is Damage times SpecialMelee0Damage, for example 2 × 300 =
			// 600; a negative result drops the target.
			float damage = groundUnit.TakeDamage(this, Damage * SpecialMelee0Damage, SpecialMelee0SplashFactor, SpecialMelee0SplashRange);
			if(damage < 0.0f) {
				MeleeTarget = null;
			}
			AudioController.Play("Swing");
			if(dustUpSprite) {
				// Random.Range with ints excludes the upper bound, so the clip is dust0 to dust3.
				dustUpSprite.Play("dust" + UnityEngine.Random.Range(0, 4));
			}
			hasAttackedMelee = true;
		} else {
			Castle castle = MeleeTarget.GetComponent<Castle>();
			if(castle != null) {
				// Castles take SpecialMelee0Damage flat, 300 by default, without the Damage
				// multiplier.
				float damage = castle.TakeDamage(this, SpecialMelee0Damage);
				if(damage < 0.0f) {
					MeleeTarget = null;
				}
				AudioController.Play("Swing");
				if(dustUpSprite) {
					dustUpSprite.Play("dust" + UnityEngine.Random.Range(0, 4));
				}
				hasAttackedMelee = true;
			}else {
				// Marked as attacked even when the target has neither component.
				hasAttackedMelee = true;
			}
		}
	}

	public void _DoSpecialProjectile0() {
		NoTargetProjectile projectile = GameObject.Instantiate(SpecialProjectile0Prefab) as NoTargetProjectile;
		// Team, owner and damage values are all assigned before Initialize is called.
		projectile.Team = Team;
		projectile.GroundUnit = this;
		
		// For example, Damage 1.5 with the 300 default gives 450.
		float damage = Damage * SpecialProjectile0Damage;
		projectile.Damage = damage;
		projectile.SplashFactor = SpecialProjectile0SplashFactor;
		projectile.SplashRange = SpecialProjectile0SplashRange;
		projectile.Debuff = SpecialProjectile0Debuff;

		projectile.Initialize();

		AudioController.Play("ProjectileSpecial0");
	}

	private void OnTriggerEnter(Collider other) {
		LootDrop item = other.transform.GetComponent<LootDrop>();
		// Only the four listed loot types are consumed here; any other LootDrop is left untouched.
		if(item != null) {
			if(item.LootType == LootType.Health) {
				Debug.Log("Got health pickup: " + item.LootValue);
				Health += item.LootValue;
				// Health pickups are capped at MaxHealth.
				if(Health > MaxHealth) {
					Health = MaxHealth;
				}
				item.Consume();
			}else if(item.LootType == LootType.Lemonade) {
				// The cast truncates, so a value of 2.7 adds 2; currency is capped at
				// BuildCurrencyMax.
				levelManager.BuildCurrency += (int)item.LootValue;
				if(levelManager.BuildCurrency > levelManager.BuildCurrencyMax) {
					levelManager.BuildCurrency = levelManager.BuildCurrencyMax;
				}
				item.Consume();
			}else if(item.LootType == LootType.Marble) {
				// Marble counters have no cap.
				levelManager.marblesCollected += (int)item.LootValue;
				item.Consume();
			}else if(item.LootType == LootType.MegaMarble) {
				levelManager.megaMarblesCollected += (int)item.LootValue;
				item.Consume();
			}
		}
	}

	private void OnTriggerExit(Collider Other) {
	}

	private bool ShouldProcessTouch(Vector3 position) {
		Ray nguiRay = NGUICamera.ScreenPointToRay(position);
		// 1 << index builds a mask of only the UILayer layer. A hit from the UI camera means the
		// pointer is over UI, so the touch is rejected.
		bool nguiIntersection = Physics.Raycast(nguiRay, Mathf.Infinity, 1 << LayerMask.NameToLayer("UILayer"));
		
		if(nguiIntersection) {
			return false;
		}

		return true;
	}
}
