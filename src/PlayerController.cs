/*
 * A player-driven GroundUnit_old: the arrow keys move it, and when no key is held it fights.
 * UpdateState runs a priority chain of dead, right key, left key, melee target, slingshot target
 * and then idle. FindTarget runs the inherited melee search and then a second raycast for a
 * slingshot target, whose attacks spawn PlayerSlingshotProjectile objects. Facing is mirrored on
 * the sprite child rather than on the whole transform, and the health bar follows Health/MaxHealth
 * every frame.
 */
using UnityEngine;

public class PlayerController : GroundUnit_old {
	public Transform ProjectilePrefab;
	public bool HasSword;
	public float SlingshotDamage = 50f;
	public float SlingshotDamageCooldownTime = 1f;
	public float SlingshotTargetSeekMinimumRange = 0.5f;
	public float SlingshotTargetSeekRangeDistance = 1f;
	public float SlingshotTargetAttackMinimumRange = 0.5f;
	public float SlingshotTargetAttackRangeDistance = 1f;
	public GroundUnit_old slingshotTarget;
	private float slingshotDamageCooldownAcc = 0f;
	public UISlider healthBar;
	
	public override void UpdateState (float dt) {
		// HasSword picks the clip variant. For example, "walk" becomes "walkSword".
		string swordPostfix = string.Empty;
		if(HasSword) {
			swordPostfix = "Sword";
		}
		// At zero health nothing moves or animates, but the slingshot cooldown and the health bar
		// below still update.
		if(Health <= 0f) {
			// dead;  do nothing
		}
		else if(Input.GetKey(KeyCode.RightArrow) && canWalkRight) {
			sprite.transform.localScale = new Vector3(1, 1, 1);
			transform.position += new Vector3(WalkSpeed * Time.deltaTime, 0f, 0f);
			if(sprite.clipId != sprite.GetClipIdByName("walk" + swordPostfix)) {
				sprite.Play("walk" + swordPostfix);
			}
		}
		else if(Input.GetKey(KeyCode.LeftArrow) && canWalkLeft) {
			sprite.transform.localScale = new Vector3(-1, 1, 1);
			transform.position += new Vector3(-WalkSpeed * Time.deltaTime, 0f, 0f);
			if(sprite.clipId != sprite.GetClipIdByName("walk" + swordPostfix)) {
				sprite.Play("walk" + swordPostfix);
			}
		}
		// target is locked on
		else if(target != null) {
			if(IsUnitInAttackRange(target)) {
				if(target.transform.position.x < transform.position.x) {
					sprite.transform.localScale = new Vector3(-1, 1, 1);
				}
				else {
					sprite.transform.localScale = new Vector3(1, 1, 1);
				}
				if(damageCooldownAcc <= 0f) {
						if(target.TakeDamage(this, Damage)) {
							Debug.Log(gameObject.name + " has killed " + target.name + " and now has no target");
							target = null;
						}
						damageCooldownAcc = DamageCooldownTime;
						sprite.Play("attack" + swordPostfix);
				}
			}
			else if(!IsUnitInSeekRange(target)) {
				Debug.Log(target.name + " has left " + gameObject.name + "'s seek range and has been detargeted");
				target = null;
			}
		}
		else if(slingshotTarget != null) {
			if(IsUnitInSlingshotAttackRange(slingshotTarget)) {
				if(slingshotTarget.transform.position.x < transform.position.x) {
					// Mirrors only the sprite, as the other branches do.
					sprite.transform.localScale = new Vector3(-1, 1, 1);
				}
				else {
					sprite.transform.localScale = new Vector3(1, 1, 1);
				}
				// slingshotDamageCooldownAcc is reduced at the end of every UpdateState call,
				// including while moving, so a shot can be ready when movement stops.
				if(slingshotDamageCooldownAcc <= 0f) {
					SlingshotAttack();
					slingshotDamageCooldownAcc = SlingshotDamageCooldownTime;
					sprite.Play("shoot" + swordPostfix);
				}
			}
			else if(!IsUnitInSlingshotSeekRange(slingshotTarget)) {
				Debug.Log(slingshotTarget.name + " has left " + gameObject.name + "'s slingshot seek range and has been detargeted");
				slingshotTarget = null;
			}
		}
		// stop and play static animation when no target or movement was triggered
		else {
			// Idle always turns the sprite to face right.
			sprite.transform.localScale = new Vector3(1, 1, 1);
			if(sprite.clipId != sprite.GetClipIdByName("static" + swordPostfix)) {
				sprite.Play("static" + swordPostfix);
			}
		}
		slingshotDamageCooldownAcc -= dt;
		// healthBar must be assigned. For example, 250 of 1000 health shows 0.25.
		healthBar.sliderValue = Health / MaxHealth;
	}
	
	public override void FindTarget () {
		// The slingshot search runs even after a melee target was found, so both targets can be
		// set at once. UpdateState then prefers melee.
		base.FindTarget();
		
		if(slingshotTarget != null) {
			return;
		}
		
		RaycastHit[] hits;
		
		// The ray direction follows ChargeDirection, not the sprite's facing. With the defaults it
		// covers x distances from 0.5 to 1.5.
		if(ChargeDirection == MovementDirection.Left) {
			hits = Physics.RaycastAll(transform.position - new Vector3(SlingshotTargetSeekMinimumRange, 0f, 0f), Vector3.left, SlingshotTargetSeekRangeDistance);
		}
		else {
			hits = Physics.RaycastAll(transform.position + new Vector3(SlingshotTargetSeekMinimumRange, 0f, 0f), Vector3.right, SlingshotTargetSeekRangeDistance);
		}
		
		for(int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			
			GroundUnit_old unit = hit.transform.GetComponent<GroundUnit_old>();
			// target is an enemy unit
			if(unit != null && unit.Team != this.Team && unit.Health > 0f) {
				// target in seek range
				if(IsUnitInSlingshotSeekRange(unit) || IsUnitInSlingshotAttackRange(unit)) {
					slingshotTarget = unit;
					Debug.Log(gameObject.name + " has targeted " + slingshotTarget.gameObject.name + " with the slingshot");
					return;
				}
			}
		}
	}
	
	public override void Detarget() {
		slingshotTarget = null;
		target = null;
	}
	
	public bool IsUnitInSlingshotSeekRange(GroundUnit_old unit) {
		Vector2 targetPosition = unit.transform.position;
		Vector2 myPosition = this.transform.position;
		
		// With the defaults, dx 1.0 is inside (0.5, 1.5), while dx 0.3 falls in the inherited
		// melee band (0, 0.5) instead.
		float distance = Mathf.Abs(myPosition.x - targetPosition.x);
		if(distance > SlingshotTargetSeekMinimumRange && distance < (SlingshotTargetSeekMinimumRange + SlingshotTargetSeekRangeDistance)) {
			return true;
		}
		else {
			return false;
		}
	}
	
	public bool IsUnitInSlingshotAttackRange(GroundUnit_old unit) {
		Vector2 targetPosition = unit.transform.position;
		Vector2 myPosition = this.transform.position;
		
		float distance = Mathf.Abs(myPosition.x - targetPosition.x);
		if(distance > SlingshotTargetAttackMinimumRange && distance < (SlingshotTargetAttackMinimumRange + SlingshotTargetAttackRangeDistance)) {
			return true;
		}
		else {
			return false;
		}
	}
	
	private void SlingshotAttack() {
		Transform projectile = Instantiate(ProjectilePrefab) as Transform;
		// The projectile spawns at +0.23 x and +0.054 y from the player, with z 0.1 below the
		// target's.
		projectile.position = new Vector3(transform.position.x + 0.23f, transform.position.y + 0.054f, slingshotTarget.transform.position.z - 0.1f);
		PlayerSlingshotProjectile playerSlingshotProjectile = projectile.GetComponent<PlayerSlingshotProjectile>();
		playerSlingshotProjectile.Damage = SlingshotDamage;
		playerSlingshotProjectile.Thrower = this;
		playerSlingshotProjectile.target = slingshotTarget;
		playerSlingshotProjectile.Delay = 0.3f;
	}
}
