/*
 * Drives one enemy grenade thrower with the same three-way update as the allied gunner (flee below
 * zero health, fight a target, otherwise walk), but with the mirroring inverted: here an x scale
 * of 1 faces left and -1 faces right. Attack spawns the grenade prefab and passes it damage,
 * thrower, target and a longer 0.3 second delay.
 */
using UnityEngine;

public class EnemyGrenadier : GroundUnit_old {
	public Transform ProjectilePrefab;
	
	public override void UpdateState(float dt) {
		if(Health < 0.0f) {
			// We're dead! Move.
			target = null;
			
			if(ChargeDirection == MovementDirection.Right) {
				// The fleeing branch mirrors the child sprite's transform, while the other
				// branches mirror the unit's own transform.
				sprite.transform.localScale = new Vector3(1,1,1);
				transform.position += new Vector3(-RunSpeed * Time.deltaTime, 0, 0);
			}
			else {
				sprite.transform.localScale = new Vector3(-1,1,1);
				transform.position += new Vector3(RunSpeed * Time.deltaTime, 0, 0);
			}
			
			if(sprite.clipId != sprite.GetClipIdByName("walk"))
				sprite.Play("walk");
		}		
		else if(target != null) {
			if(IsUnitInAttackRange(target) == true) {
				if(target.transform.position.x < this.transform.position.x) 
					transform.localScale = new Vector3(1,1,1);
				else 
					transform.localScale = new Vector3(-1,1,1);
				
				// Fires only when the cooldown counter is at or below zero, then sets it back to
				// DamageCooldownTime.
				if(damageCooldownAcc <= 0.0f) {
					this.Attack();
					damageCooldownAcc = DamageCooldownTime;
					sprite.Play("attack");
				}
			}
			else if(IsUnitInSeekRange(target) == false) {
				Debug.Log(target.name + " has left " + this.gameObject.name + "'s seek range and has been detargeted");
				target = null;
			}
		}
		else if(ChargeDirection == MovementDirection.Left && canWalkLeft == true) {		
			transform.localScale = new Vector3(1,1,1);
			transform.position += new Vector3(-WalkSpeed * Time.deltaTime, 0, 0);
			
			if(sprite.clipId != sprite.GetClipIdByName("walk"))
				sprite.Play("walk");
		}
		else if(ChargeDirection == MovementDirection.Right && canWalkRight == true) {
			transform.localScale = new Vector3(-1,1,1);
			transform.position += new Vector3(WalkSpeed * Time.deltaTime, 0, 0);
			
			if(sprite.clipId != sprite.GetClipIdByName("walk"))
				sprite.Play("walk");
		}
	}	
	
	private void Attack() {
		Transform projectile = (Transform)Instantiate(ProjectilePrefab);
		// The grenade starts at the thrower's x and y but takes its depth from the target, 0.1
		// below its z.
		projectile.position = new Vector3(this.transform.position.x, this.transform.position.y, target.transform.position.z - 0.1f);
		EnemyGrenadierProjectile projectileData = projectile.GetComponent<EnemyGrenadierProjectile>();
		projectileData.Damage = Damage;
		projectileData.Thrower = this;
		projectileData.target = target;
		projectileData.Delay = 0.3f;
	}
}
