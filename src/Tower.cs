/*
 * Base class for towers, with team, state, health and timer fields and empty virtual Start and
 * Update for subclasses. TakeDamage reduces the damage by Armor and, when health reaches zero,
 * starts a cleanup. The cleanup marks the tower Dead at once and destroys it 3 seconds later.
 */
using UnityEngine;
using System.Collections;

public class Tower : MonoBehaviour
{
	public Team Team;

	public TowerState TowerState;
	
	public float Health = 1000;
	
	public float Armor;
	
	public float ConstructionTime;
	
	public float RechargeTime;
	
	public float AttackTime;
	
	public float AttackDelay;
	
	protected float constructionTimeDecrementor;
	
	protected float attackDelayDecrementor;
	
	protected float attackTimeDecrementor;
	
	protected float rechargeTimeDecrementor;
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
	}
	
	public float TakeDamage(GroundUnit attacker, float inflictedDamage)
	{
        if (TowerState == TowerState.Dead)
        {
            // A Dead tower takes no damage and reports 0.
            return 0f;
        }

		if (Health <= 0)
		{
			return Health;
		}

        // Armor is a fraction that blocks part of the damage. Armor 0.25 against 100 damage takes
        // 75 off Health.
        Health -= (1f - Armor) * inflictedDamage;
		if (Health <= 0)
		{
			StartCoroutine(_Cleanup());
		}
		
		return Health;
	}
	
	private IEnumerator _Cleanup()
	{
		TowerState = TowerState.Dead;
		
		yield return new WaitForSeconds(3f);
		
		Destroy(this.gameObject);
	}
}
