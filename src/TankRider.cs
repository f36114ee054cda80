/*
 * Makes a tank-mounted rider fire volleys when an enemy GroundUnit or Castle enters its trigger.
 * Each enemy entry arms it for TriggerActiveTime seconds, and it fires every RechargeTime seconds
 * during that window. Activate turns it on or off, sets the Damage given to each projectile, and
 * shows it, hides it or greys its door. Start needs a Tank two parents up, and volleys are skipped
 * while that Tank's EntryDelay is positive.
 */
using UnityEngine;
using System.Collections;

public class TankRider : MonoBehaviour
{
	public Team Team;
	
	public Transform[] ProjectilePrefabs;
	
	// seconds
	public float RechargeTime;
	// seconds
	public float TriggerActiveTime;

    public float Damage;

	public tk2dAnimatedSprite sprite;
	public tk2dSprite baseSprite;
	public tk2dAnimatedSprite doorSprite;
	public tk2dAnimatedSprite fireSprite;
	
	/// <summary>
	/// Starts at zero, so the first active frame fires at once and then resets it to RechargeTime.
	/// </summary>
	private float rechargeTimeDecrementor;
	/// <summary>
	/// Each enemy entry resets this timer. Once it drops below zero the rider stops firing.
	/// </summary>
	private float triggerActiveTimeDecrementor;
	
	private bool isActive;
    private bool isOn = true;
		
	private Tank Tank;
	
	void Start()
	{
		// _FireProjectiles reads this Tank, so the grandparent must carry one.
		Tank = transform.parent.parent.GetComponent<Tank>();
	}
	
	void Update()
	{	
		if(LevelManager.IsPaused)
		{
			return;
		}
        if(!isOn)
        {
            return;
        }
			
		if(isActive)
		{
			// For example, with RechargeTime 2 and TriggerActiveTime 5, volleys fire about 0, 2
			// and 4 seconds after an entry, and firing stops near 5.
			rechargeTimeDecrementor = rechargeTimeDecrementor - Time.deltaTime;
			
			triggerActiveTimeDecrementor = triggerActiveTimeDecrementor - Time.deltaTime;
			if(triggerActiveTimeDecrementor < 0)
			{
				isActive = false;
			}
			else
			{
				if(rechargeTimeDecrementor < 0)
				{
					if(sprite) sprite.Play("attack");
					if(fireSprite) fireSprite.Play("attack");
					rechargeTimeDecrementor = RechargeTime;
					StartCoroutine(_FireProjectiles());		
				}
			}
		}
	}

    public void Activate(bool active, bool destroy, float damage)
    {
        Damage = damage;

        if (active)
        {
            if (sprite)
        	{
        		sprite.color = new Color(1f,1f,1f,1f);
        		sprite.Play("static");
        	}
        	if (baseSprite)
        	{
        		baseSprite.color = new Color(1f,1f,1f,1f);
        	}
            if (doorSprite)
            {
                doorSprite.Play("open");
            }
        }
        else if (!destroy)
        {
            if (sprite)
            {
                sprite.color = new Color(1f, 1f, 1f, 0f);
                sprite.Play("static");
            }
            if (baseSprite)
            {
                baseSprite.color = new Color(1f, 1f, 1f, 0f);
            }
            if (doorSprite)
            {
                doorSprite.Play("closed");
            }
        }
        else
        {
            if (sprite)
            {
                sprite.color = new Color(1f, 1f, 1f, 0f);
                sprite.Play("static");
            }
            if (baseSprite)
            {
                baseSprite.color = new Color(1f, 1f, 1f, 0f);
            }
            if (doorSprite)
            {
                doorSprite.Play("closed");
                doorSprite.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            }
        }
        // isOn is assigned last. While it is false, Update and OnTriggerEnter return early.
        isOn = active;
    }
	
	IEnumerator _FireProjectiles()
	{
		// The recharge timer was already reset, so a skipped volley still costs a full recharge.
		if(Tank.EntryDelay > 0) yield break;
		
		for(int i=0; i<ProjectilePrefabs.Length; ++i)
		{
			Transform newTransform = Instantiate(ProjectilePrefabs[i]) as Transform;
			// Waits one frame per projectile before setting it up, so a volley spawns over several
			// frames.
			yield return 0;
            TankRiderProjectile projectile = newTransform.GetComponent<TankRiderProjectile>();
            projectile.Initialize(this);
            projectile.Damage = Damage;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
        if(!isOn)
        {
            return;
        }

		GroundUnit u = other.transform.GetComponent<GroundUnit>();
		if(u!=null && u.Team!=Team)
		{
			isActive = true;
			triggerActiveTimeDecrementor = TriggerActiveTime;
			Debug.Log("TankRider collided with "+other.transform.name);
		}
		
		// Both checks run independently, so a collider that carries both components arms the rider
		// twice.
		Castle c = other.transform.GetComponent<Castle>();
		if(c!=null && c.Team!=Team)
		{
			isActive = true;
			triggerActiveTimeDecrementor = TriggerActiveTime;
			Debug.Log("TankRider collided with "+other.transform.name);
		}
		
	}
}
