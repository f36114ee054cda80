/*
 * A turret that fires volleys for a while after an enemy ground unit enters its trigger. Each such
 * entry sets isActive and restarts the TriggerActiveTime window. While the window is open, Update
 * fires a volley each time the recharge timer runs out. A volley spawns the prefabs one per frame
 * and hands each one this turret's Damage and Debuff.
 */
using UnityEngine;
using System.Collections;

public class Spitballers : MonoBehaviour 
{
	public _Upgrade[] Upgrades = new _Upgrade[0];

	public Team Team;
	
	public Transform[] ProjectilePrefabs;
	
	public float RechargeTime;
	
	public float Damage;

    public float Debuff;
	
	public float SplashFactor;
	
	public float SplashRange;
	
	public float TriggerActiveTime;
	
	public tk2dAnimatedSprite sprite;
	
	private float rechargeTimeDecrementor;
	
	private float triggerActiveTimeDecrementor;
	
	private bool isActive;
	
	private void Start()
	{
		sprite.Play("static");	
	}
	
	public void Initialize(int level)
	{
		// Levels 1 to 3 set damage to 20, 30 or 40. Any other level keeps the values from the
		// inspector.
		if (level == 1)
		{
			Damage = 20;

            Debuff = 2f;
		}
		else if (level == 2)
		{
			Damage = 30;

            Debuff = 2f;
		}
		else if (level == 3)
		{
			Damage = 40;

            Debuff = 2f;
		}
	}
	
	private void Update()
	{
		if (isActive)
		{
			rechargeTimeDecrementor -= Time.deltaTime;
			triggerActiveTimeDecrementor -= Time.deltaTime;
			
			// The window is checked first, so nothing fires on the frame it closes. The recharge
			// timer starts at 0, so the first volley goes out on the first active frame.
			if (triggerActiveTimeDecrementor < 0)
			{
				isActive = false;
			}
			else if (rechargeTimeDecrementor < 0)
			{
				sprite.Play("attack");
				
				// The recharge timer is reset only when a volley fires. A later activation can
				// therefore fire at once if the timer is still below zero.
				rechargeTimeDecrementor = RechargeTime;
				
				StartCoroutine(_FireProjectiles());
			}
		}
	}
	
	private IEnumerator _FireProjectiles()
	{
		for(int i = 0; i < ProjectilePrefabs.Length; i++)
		{
			Transform projectileObj = Instantiate(ProjectilePrefabs[i]) as Transform;
			
			// Each projectile is set up one frame after it is spawned. The next prefab is spawned
			// in that same step.
			yield return 0;
			
			SpitballersProjectile projectile = projectileObj.GetComponent<SpitballersProjectile>();
			projectile.Initialize(this);
			projectile.Damage = Damage;

            projectile.Debuff = Debuff;
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		GroundUnit otherGU = other.transform.GetComponent<GroundUnit>();

		if (otherGU != null && otherGU.Team != Team)
		{
			isActive = true;
			
			triggerActiveTimeDecrementor = TriggerActiveTime;
		}
	}

	[System.Serializable]
	public class _Upgrade
	{
		public float RechargeTime;

		public float Damage;

		public float Debuff;
		
		public float SplashFactor;
		
		public float SplashRange;

        public string IDTag = string.Empty;
	}
}
