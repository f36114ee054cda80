/*
 * Drives an enemy tank that rolls left, stops to shoot at targets and plays a dying sequence.
 * Initialize switches the cannon on, places the unit and starts an endless bob. Update then runs
 * each frame as a state machine over GroundUnitState: it swaps wheel and dust clips, moves the
 * tank in Walking, and fires once attackDelayDecrementor drops below zero. Reaching Dead starts
 * _DoCleanup, whose first step sets isDead so later frames skip the state machine; its colour
 * tween drives SetColor.
 */
using UnityEngine;
using System.Collections;

public class MiniTank : GroundUnit {
	public tk2dAnimatedSprite wheelsSprite;
	public tk2dAnimatedSprite dustSprite;
	public tk2dAnimatedSprite cannonFireSprite;
	public tk2dAnimatedSprite cannonSprite;
	public tk2dSprite baseSprite;

	public tk2dAnimatedSprite lidSprite;
	public tk2dAnimatedSprite driverSprite;

	public Transform Base;

	/// <summary>
	/// Set by _DoCleanup before its first yield, so once death starts Update returns early every
	/// frame and the cleanup coroutine is started only once.
	/// </summary>
	private bool isDead;
	private float deadDurationTimer;
	
	/// <summary>
	/// Sign for horizontal motion; -1 moves the tank toward lower x, so a WalkingSpeed of 0.5 gives
	/// 0.5 world units per second leftward.
	/// </summary>
	private float direction = -1.0f;

	public override void Start() {
		base.Start();
	}

	public override void Initialize(float y, int level, LevelAtmosphere weather, LevelSetting setting, GameSaveContainer gameSaveContainer) {
		// Enables projectile attacks and the cannon's on clip before the base setup runs.
		Activate(true);
		// Passes MaximumY in place of the caller's y, so the tank's vertical placement does not
		// follow that argument.
		base.Initialize(MiniTank.MaximumY, level, weather, setting, gameSaveContainer);

		GameObject go = Base.gameObject;
		Hashtable ht = new Hashtable();
		ht.Add("amount", new Vector3(0.0f, 0.009f, 0.0f));
		ht.Add("time", 0.5f);
		ht.Add("looptype", iTween.LoopType.pingPong);
		ht.Add("easetype", iTween.EaseType.linear);
		// Bobs Base up 0.009 and back every 0.5 seconds without end, since pingPong reverses the
		// move each cycle.
		iTween.MoveBy(go, ht);
	}

	public void Activate(bool active) {
		if(active) {
			cannonSprite.Play("on");
		}else {
			cannonSprite.Play("off");
		}

		this.CanAttackProjectile = active;
	}
	
	// Update is called once per frame
	public override void Update () {
		if(LevelManager.IsPaused) {
			return;
		}

		if(!IsInitialized) {
			return;
		}
		
		// Once dead, only this timer advances; everything else, including the timer decrements at
		// the end, is skipped.
		if(isDead) {
			deadDurationTimer += Time.deltaTime;
			return;
		}
	
		if(EntryDelay > 0.0f) {
			EntryDelay -= Time.deltaTime;
			return;
		}
		
		UpdateTargets();
		
		RechargeHealth();
		CheckLevelState();
		
		if(GroundUnitState == GroundUnitState.Won) {
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")) {
				wheelsSprite.Play("static");
			}
		}else if(GroundUnitState == GroundUnitState.TakingDamage) {
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")) {
				wheelsSprite.Play("static");
			}

			// Fades the dust at 2 alpha per second, so a fully visible cloud is gone in about 0.5
			// seconds.
			float a = dustSprite.color.a;
			if(a > 0.0f) {
				a -= 2.0f * Time.deltaTime;
			}
			dustSprite.color = new Color(1.0f, 1.0f, 1.0f, a);

			// The timers are decremented at the end of each frame and tested for going below zero,
			// so a state ends on the first frame after its delay has elapsed.
			if(takeDamageAnimationDelayDecrementor < 0.0f) {
				GroundUnitState = GroundUnitState.Idle;
			}

		}else if(GroundUnitState == GroundUnitState.Attacking_Projectile) {
			if(attackAnimationDelayDecrementor < 0.0f) {
				GroundUnitState = GroundUnitState.Idle;
			}
			
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")) {
				wheelsSprite.Play("static");
			}
		}else if(GroundUnitState == GroundUnitState.Dead) {
			ClearTargets();
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")) {
				wheelsSprite.Play("static");
			}
			AlignToGround();
			// Because _DoCleanup sets isDead before yielding, later frames return early and this
			// line runs on one frame only.
			StartCoroutine(_DoCleanup());
		}else if(GroundUnitState == GroundUnitState.Walking) {
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("walk")) {
				wheelsSprite.Play("walk");
			}

			if(dustSprite.clipId != dustSprite.GetClipIdByName("walk")) {
				dustSprite.Play("walk");
			}

			float a = dustSprite.color.a;
			if(a < 1.0f) {
				a += 2.0f * Time.deltaTime;
			}
			dustSprite.color = new Color(1.0f, 1.0f, 1.0f, a);

			// Moves by WalkingSpeed times direction per second of frame time, then re-seats the
			// tank on the ground.
			transform.position = new Vector3(transform.position.x + (Time.deltaTime * WalkingSpeed * direction), transform.position.y, transform.position.z);
			AlignToGround();

		}else {
			if(wheelsSprite.clipId != wheelsSprite.GetClipIdByName("static")) {
				wheelsSprite.Play("static");
			}

			// With no melee, projectile or heal target the tank resumes rolling; otherwise it
			// waits and shoots when the attack delay has expired.
			if(MeleeTarget == null && ProjectileTarget == null && HealTarget == null) {
				GroundUnitState = GroundUnitState.Walking;
			}else if(attackDelayDecrementor < 0.0f) {
				if(CanAttackProjectile && ProjectileTarget != null) {
					AttackProjectile();
				}
			}
		}

		// Runs after the state branch, so a ready tank with a projectile target and an active
		// cannon can also fire from states other than Idle, such as Walking.
		if(CanAttackProjectile && ProjectileTarget != null && attackDelayDecrementor < 0.0f) {
			AttackProjectile();
		}

		takeDamageAnimationDelayDecrementor -= Time.deltaTime;
		targetDelayDecrementor -= Time.deltaTime;
		attackDelayDecrementor -= Time.deltaTime;

 		attackAnimationDelayDecrementor -= Time.deltaTime;
	}

	protected override void AttackProjectile() {
		cannonFireSprite.Play("attack");

		base.AttackProjectile();
	}

	IEnumerator _DoCleanup() {
		isDead = true;
		Destroy(cannonFireSprite.gameObject);
		Destroy(dustSprite.gameObject);

		// Hides driver and lid with alpha 0; SetColor preserves the lid's alpha, so the lid stays
		// hidden while the rest dims.
		driverSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		lidSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		lidSprite.Play("closed");

		// Tweens a value from 1 to 0.3 over one second, calling SetColor by name on each update to
		// darken the wreck.
		iTween.ValueTo(gameObject, new Hashtable {{"from",1.0f},{"to", 0.3f},{"onupdate", "SetColor"}, {"easetype", iTween.EaseType.linear }, {"time",1.0f}});

		GameObject hopObject = Base.gameObject;
		Hashtable hopArgs = new Hashtable();
		hopArgs.Add("amount", new Vector3(0.0f, 0.1f, 0.0f));
		hopArgs.Add("easetype", iTween.EaseType.easeOutSine);
		hopArgs.Add("time", 0.5f);
		iTween.MoveBy(hopObject, hopArgs);

		GameObject tiltObject = Base.gameObject;
		Hashtable tiltArgs = new Hashtable();
		tiltArgs.Add("amount", new Vector3(0.0f, 0.0f, 0.01f));
		tiltArgs.Add("easetype", iTween.EaseType.easeOutSine);
		tiltArgs.Add("time", 0.5f);
		iTween.RotateBy(tiltObject, tiltArgs);

		// After the 0.5 second hop and tilt, Base drops 0.2, ending 0.1 below where the hop began.
		yield return new WaitForSeconds(0.5f);
		GameObject dropObject = Base.gameObject;
		Hashtable dropArgs = new Hashtable();
		dropArgs.Add("amount", new Vector3(0.0f, -0.2f, 0.0f));
		dropArgs.Add("easetype", iTween.EaseType.easeInSine);
		dropArgs.Add("time", 0.5f);
		iTween.MoveBy(dropObject, dropArgs);
	}

	/// <summary>
	/// Dims the tank by scaling RGB with a and keeping alpha at 1 (the hidden lid keeps its 0). For
	/// example, 0.3 gives a grey at 30% brightness.
	/// </summary>
	public void SetColor(float a) {
		wheelsSprite.color = new Color(a, a, a, 1.0f);
		cannonSprite.color = new Color(a, a, a, 1.0f);
		baseSprite.color = new Color(a, a, a, 1.0f);
		lidSprite.color = new Color(a, a, a, lidSprite.color.a);
	}
}
