/*
 * A ground unit that walks along its ChargeDirection, locks onto an enemy GroundUnit_old found by
 * raycast, and strikes it on a cooldown. Update runs UpdateState each frame and uses time
 * accumulators to snap the unit to the ground every 0.1 s and to search for targets every 0.01 s.
 * Units damage each other through TakeDamage, which can also turn the victim toward its attacker.
 * Range tests use only horizontal distance, within an open interval. A unit whose health has
 * fallen below zero drops its target and runs back against its charge direction.
 */
using UnityEngine;

public class GroundUnit_old : MonoBehaviour {
	public GroundUnitType GroundUnitType;
	public Team Team;
	public MovementDirection ChargeDirection;
	
	/// <summary>
	/// Found by name in Start. Ground pieces are recognized as children of this transform.
	/// </summary>
	private Transform Ground;
	
	public float WalkSpeed = 0.1f;
	public float RunSpeed = 0.1f;
	public float Damage = 100f;
	public float DamageCooldownTime = 1f;
	public float TargetSeekMinimumRange = 0.0f;
	public float TargetSeekRangeDistance = 0.5f;
	public float TargetAttackMinimumRange = 0.0f;
	public float TargetAttackRangeDistance = 0.5f;
	public float Health = 1000f;
	public float MaxHealth = 1000f;
	public float Armor = 0.1f;
	
	/// <summary>
	/// Overwritten in Start by GetGroundOffset with the distance down to the ground.
	/// </summary>
	public float GroundOffset = 0.5f;
	protected float alignToGroundFreq = 0.1f;
	protected float findTargetFreq = 0.01f;
	protected float alignToGroundAcc = 0f;
	protected float findTargetAcc = 0f;
	protected tk2dAnimatedSprite sprite;
	
	public GroundUnit_old target;
	/// <summary>
	/// Decreases every frame in Update. An attack is allowed at zero or below and resets the value
	/// to DamageCooldownTime.
	/// </summary>
	protected float damageCooldownAcc = 0f;

	protected bool canWalkLeft = true;
	protected bool canWalkRight = true;
	
	public virtual void Start () {
		sprite = transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>();
		Ground = GameObject.Find("Ground").transform;
		GetGroundOffset();
	}

	/// <summary>
	/// z comes from the collider's bottom edge: bottom = y + center.y - size.y/2 and z = -2 +
	/// (bottom + 1)/2. A bottom of 0 gives -1.5 and a bottom of -1 gives -2, so lower units get a
	/// smaller z. A BoxCollider is required.
	/// </summary>
	protected void UpdateZ () {
		BoxCollider collider = transform.GetComponent<BoxCollider>();
		float finalZ = (-2f + (transform.position.y + collider.center.y - collider.size.y / 2f + 1) / 2f);
		transform.position = new Vector3(transform.position.x, transform.position.y, finalZ);
		Debug.Log("Setting z:" + transform.position.z + " for bottom:" + (transform.position.y + collider.center.y - collider.size.y / 2f));
	}
	
	void Update () {
		float dt = Time.deltaTime;
		// UpdateState runs before FindTarget, so a target found this frame is first acted on next
		// frame.
		this.UpdateState(dt);
		alignToGroundAcc += dt;
		if(alignToGroundAcc > alignToGroundFreq) {
			AlignToGround();
			// Subtracting the period instead of zeroing keeps leftover time. A long frame still
			// triggers only one call, and the surplus carries forward.
			alignToGroundAcc -= alignToGroundFreq;
		}
		findTargetAcc += dt;
		if(findTargetAcc > findTargetFreq) {
			FindTarget();
			findTargetAcc -= findTargetFreq;
		}
		damageCooldownAcc -= dt;
    }
	
	public virtual void UpdateState (float dt) {
		// The test is strictly below zero, so a unit at exactly 0 health does not retreat.
		if(Health < 0) {
			target = null;
			// retreat when beaten
			if(ChargeDirection == MovementDirection.Right) {
				// Flips the whole transform, as the attack and walk branches do.
				transform.localScale = new Vector3(-1, 1, 1);
				// Retreat uses RunSpeed and moves against ChargeDirection.
				transform.position += new Vector3(-RunSpeed * Time.deltaTime, 0f, 0f);
			}
			else {
				transform.localScale = new Vector3(1, 1, 1);
				transform.position += new Vector3(RunSpeed * Time.deltaTime, 0f, 0f);
			}
			// The walk clip is restarted only when a different clip is playing, so it is not reset
			// every frame.
			if(sprite.clipId != sprite.GetClipIdByName("walk")) {
				sprite.Play("walk");
			}
		}
		else if(target != null) {
			// attack when found target
			if(IsUnitInAttackRange(target)) {
				// The unit faces its target by flipping the x scale of the whole transform.
				if(target.transform.position.x < transform.position.x) {
					transform.localScale = new Vector3(-1, 1, 1);
				}
				else {
					transform.localScale = new Vector3(1, 1, 1);
				}
				if(damageCooldownAcc <= 0f) {
					// A true return means the target died, so the unit drops it. The cooldown and
					// attack clip follow either way.
					if(target.TakeDamage(this, Damage)) {
						Debug.Log(gameObject.name + " has killed " + target.name + " and now has no target");
						target = null;
					}
					damageCooldownAcc = DamageCooldownTime;
					sprite.Play("attack");
				}
			}
			else if(!IsUnitInSeekRange(target)) {
				Debug.Log(target.name + " has left " + gameObject.name + "'s seek range and has been detargeted");
				target = null;
			}
		}
		else if(ChargeDirection == MovementDirection.Left && canWalkLeft) {
			transform.localScale = new Vector3(-1, 1, 1);
			transform.position += new Vector3(-WalkSpeed * Time.deltaTime, 0f, 0f);
			if(sprite.clipId != sprite.GetClipIdByName("walk")) {
				sprite.Play("walk");
			}
		}
		else if(ChargeDirection == MovementDirection.Right && canWalkRight) {
			transform.localScale = new Vector3(1, 1, 1);
			transform.position += new Vector3(WalkSpeed * Time.deltaTime, 0f, 0f);
			if(sprite.clipId != sprite.GetClipIdByName("walk")) {
				sprite.Play("walk");
			}
		}
		else {
		}
	}
	
	public bool IsUnitInSeekRange(GroundUnit_old unit) {
		Vector2 targetPosition = unit.transform.position;
		Vector2 myPosition = this.transform.position;
		
		// The distance is |dx| only, and it must lie strictly between min and min+range. With min
		// 0 and range 0.5, a dx of 0.3 passes, while 0.5 and 0 (same x) fail.
		float distance = Mathf.Abs(myPosition.x - targetPosition.x);
		if(distance > TargetSeekMinimumRange && distance < (TargetSeekMinimumRange + TargetSeekRangeDistance)) {
			return true;
		}
		else {
			Debug.Log("Needed distance between " + TargetSeekMinimumRange + " and " + (TargetSeekMinimumRange + TargetSeekRangeDistance) + " and Distance is " + distance);
			return false;
		}
	}
	
	public bool IsUnitInAttackRange(GroundUnit_old unit) {
		Vector2 targetPosition = unit.transform.position;
		Vector2 myPosition = this.transform.position;
		
		float distance = Mathf.Abs(myPosition.x - targetPosition.x);
		if(distance > TargetAttackMinimumRange && distance < (TargetAttackMinimumRange + TargetAttackRangeDistance)) {
			return true;
		}
		else {
			return false;
		}
	}
	
	public bool TakeDamage(GroundUnit_old attacker, float damage) {
		// Armor is a fraction of damage removed. For example, 100 damage at Armor 0.1 takes 90
		// health.
		Health -= damage - damage * Armor;
		// The victim switches to the attacker, replacing any current target, but only if the
		// attacker is inside the victim's attack range.
		if(IsUnitInAttackRange(attacker)) {
			target = attacker;
			Debug.Log(gameObject.name + " has taken damage from " + attacker.gameObject.name + " and made him his target!" );
		}
		if(Health < 0) {
			Debug.Log(gameObject.name + " has died!");
			return true;
		}
		return false;
	}
	
	public virtual void FindTarget() {
		if(target != null) {
			return;
		}
		
		RaycastHit[] hits;
		
		if(ChargeDirection == MovementDirection.Left) {
			// The ray starts TargetSeekMinimumRange ahead and spans TargetSeekRangeDistance,
			// covering the same band that IsUnitInSeekRange tests. The first qualifying hit in
			// array order wins.
			hits = Physics.RaycastAll(transform.position - new Vector3(TargetSeekMinimumRange, 0f, 0f), Vector3.left, TargetSeekRangeDistance);
		}
		else {
			hits = Physics.RaycastAll(transform.position + new Vector3(TargetSeekMinimumRange, 0f, 0f), Vector3.right, TargetSeekRangeDistance);
		}
		
		for(int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			
			GroundUnit_old unit = hit.transform.GetComponent<GroundUnit_old>();
			// target is an enemy unit
			if(unit != null && unit.Team != this.Team && unit.Health > 0f) {
				// target in seek range
				if(IsUnitInSeekRange(unit) || IsUnitInAttackRange(unit)) {
					target = unit;
					Debug.Log(gameObject.name + " has targeted " + target.gameObject.name);
					return;
				}
			}
		}
	}
	
	private void AlignToGround() {
		// The height used is the highest hit ground piece's transform y, not the hit point. With
		// no hit, -100 stays, and the unit is placed at -99.95 plus GroundOffset.
		RaycastHit[] hits = Physics.RaycastAll(transform.position, Vector3.down, 1);
		float newground = -100f;
		for(int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			if(hit.transform.parent == Ground) {
				float groundy = hit.transform.position.y;
				if(groundy > newground) {
					newground = groundy;
				}
			}
		}
		// This z is replaced right away by UpdateZ.
		transform.position = new Vector3(transform.position.x, newground + 0.05f + GroundOffset, -2f + GroundOffset );
		UpdateZ();
    }
	
	private void GetGroundOffset() {
		// Keeps the largest ground hit distance within 1 unit, or 0 when nothing is hit.
		RaycastHit[] hits = Physics.RaycastAll(transform.position, Vector3.down, 1);
		float ground = 0f;
		for(int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			if(hit.transform.parent == Ground) {
				float groundDist = hit.distance;
				if(groundDist > ground) {
					ground = groundDist;
				}
			}
		}
		GroundOffset = ground;
	}
	
	
	/// <summary>
	/// Virtual so that subclasses holding extra targets can clear them too.
	/// </summary>
	public virtual void Detarget() {
		target = null;
	}
}
