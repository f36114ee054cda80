/*
 * Drives one allied ranged unit each update: a unit whose Health has dropped below zero runs back
 * against its charge direction, a unit with a target turns to face it and fires projectiles on a
 * cooldown, and an idle unit walks in its charge direction when allowed. Each shot spawns a
 * projectile prefab and hands it the damage, thrower and target, so the projectile carries out the
 * hit.
 */
using UnityEngine;

public class AllyGunner : GroundUnit_old {
	public Transform ProjectilePrefab;
	
	public override void UpdateState(float dt) {			
		// Health of exactly zero does not count; only a negative value sends the unit running.
		if(Health < 0.0f) {
			// We're dead! Move.
			target = null;
			
			if(ChargeDirection == MovementDirection.Right) {
				// An x scale of -1 mirrors the unit to face left, the way it runs here.
				transform.localScale = new Vector3(-1,1,1);
				transform.position += new Vector3(-RunSpeed * Time.deltaTime, 0, 0);
			}
			else {
				transform.localScale = new Vector3(1,1,1);
				transform.position += new Vector3(RunSpeed * Time.deltaTime, 0, 0);
			}
			
			if(sprite.clipId != sprite.GetClipIdByName("walk"))
				sprite.Play("walk");
		}		
		else if(target != null) {
			if(IsUnitInAttackRange(target) == true) {
				if(target.transform.position.x < this.transform.position.x) 
					transform.localScale = new Vector3(-1,1,1);
				else 
					transform.localScale = new Vector3(1,1,1);
				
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
			transform.localScale = new Vector3(-1,1,1);
			transform.position += new Vector3(-WalkSpeed * Time.deltaTime, 0, 0);
			
			if(sprite.clipId != sprite.GetClipIdByName("walk"))
				sprite.Play("walk");
		}
		else if(ChargeDirection == MovementDirection.Right && canWalkRight == true) {
			transform.localScale = new Vector3(1,1,1);
			transform.position += new Vector3(WalkSpeed * Time.deltaTime, 0, 0);
			
			if(sprite.clipId != sprite.GetClipIdByName("walk"))
				sprite.Play("walk");
		}
	}
	private void Attack() {
		Transform projectile = (Transform)Instantiate(ProjectilePrefab);
		projectile.position = new Vector3(this.transform.position.x, this.transform.position.y, target.transform.position.z - 0.1f);
		AllyGunnerProjectile projectileData = projectile.GetComponent<AllyGunnerProjectile>();
		projectileData.Damage = Damage;
		projectileData.Thrower = this;
		projectileData.target = target;
		projectileData.Delay = 0.1f;
	}
}
