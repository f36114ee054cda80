/*
 * A net trap tower. Its child trigger calls TrapSprung. If the tower is Ready and has no target,
 * it locks onto a living enemy whose health is below MaxTargetHealth and starts attacking. Update
 * steps through the states Constructing to Ready and Attacking to Recharging to Ready, playing the
 * clip that matches each state. During an attack, once AttackDelay has passed, the target takes
 * twice its health and is sent far away. When AttackTime ends, the tower recharges.
 */
using UnityEngine;

public class TowerNet : Tower
{
	public _Upgrade[] Upgrades = new _Upgrade[0];

	/// <summary>
	/// At 0, no unit can qualify, because a unit would need health both below 0 and above 0. Owned
	/// upgrades must raise this value first.
	/// </summary>
	public float MaxTargetHealth = 0;

	public tk2dAnimatedSprite TopSprite;
	
	private tk2dAnimatedSprite sprite;
	
	private tk2dAnimatedSprite topSprite;
	
	private GroundUnit target;
	
	public override void Start()
	{
		// The two animated sprites come from child objects with these exact names.
		this.sprite = transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>();
		
		this.topSprite = transform.Find("AnimatedSpriteTop").GetComponent<tk2dAnimatedSprite>();
		
		// Only the construction timer is seeded here. The starting state comes from the inspector.
		constructionTimeDecrementor = ConstructionTime;
	}

	public void Initialize(GameSaveContainer gameSaveContainer)
	{
		foreach(_Upgrade upgrade in Upgrades)
		{
			if (gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				// Upgrade values add onto the fields, so a second call would add them again.
				RechargeTime += upgrade.RechargeTime;

                MaxTargetHealth += upgrade.MaxTargetHealth;
			}
		}
	}
	
	public override void Update()
	{
		if (TowerState == TowerState.Constructing)
		{
			if (this.sprite.clipId != sprite.GetClipIdByName("constructing"))
			{
				this.sprite.Play("constructing");
			}
			
			constructionTimeDecrementor -= Time.deltaTime;
			if (constructionTimeDecrementor < 0)
			{
				TowerState = TowerState.Ready;
			}
		}
		else if (TowerState == TowerState.Recharging)
		{
			if (this.sprite.clipId != sprite.GetClipIdByName("recharging"))
			{
				this.sprite.Play("recharging");
			}
			
			rechargeTimeDecrementor -= Time.deltaTime;
			if (rechargeTimeDecrementor < 0)
			{
				TowerState = TowerState.Ready;
			}
		}
		else if (TowerState == TowerState.Attacking)
		{
			if (this.sprite.clipId != sprite.GetClipIdByName("attacking"))
			{
				this.sprite.Play("attacking");
			}
			
			if (this.topSprite.clipId != topSprite.GetClipIdByName("attacking"))
			{
				this.topSprite.Play("attacking");
			}
			
			
			// Using >= 0 means the hit lands once. After the timer goes below zero, this block is
			// skipped for the rest of the attack.
			if (attackDelayDecrementor >= 0f)
			{
				attackDelayDecrementor -= Time.deltaTime;
				if (attackDelayDecrementor < 0 && target != null)
				{
					// The target gets twice its current health as damage, with no splash.
					target.TakeDamage(null, 2f * target.Health, 0f, 0f);
					target.transform.position = new Vector3(10000, 10000, 10000);
					target = null;
				}
			}
			
			attackTimeDecrementor -= Time.deltaTime;
			if (attackTimeDecrementor < 0)
			{
				// The recharge timer is set when the attack ends, and Recharging leads back to
				// Ready.
				rechargeTimeDecrementor = RechargeTime;
				TowerState = TowerState.Recharging;
				
				topSprite.Play("static");
			}
		}
		else if (TowerState == TowerState.Dead)
		{
			if (this.sprite.clipId != sprite.GetClipIdByName("destroying"))
			{
				this.sprite.Play("destroying");	
			}
		}
		else
		{
			// Ready, and any other state not handled above, shows the static clip.
			if (this.sprite.clipId != sprite.GetClipIdByName("static"))
			{
				this.sprite.Play("static");	
			}
		}
	}
	
	public void TrapSprung(Collider other)
	{
		if (TowerState != TowerState.Ready)
		{
			return;
		}
		
		if (target != null)
		{
			return;
		}
		GroundUnit otherGU = other.transform.GetComponent<GroundUnit>();
		// The target's health has to be strictly between 0 and MaxTargetHealth.
		if (otherGU != null && otherGU.Team != Team && otherGU.Health < MaxTargetHealth && otherGU.Health > 0)
		{
			target = otherGU;
			
			TowerState = TowerState.Attacking;
			attackDelayDecrementor = AttackDelay;
			attackTimeDecrementor = AttackTime;
			
			// The inspector TopSprite's z is set 0.0001 below the target's z.
			TopSprite.transform.position = new Vector3(TopSprite.transform.position.x, TopSprite.transform.position.y, otherGU.transform.position.z - 0.0001f);
		}
	}

	[System.Serializable]
	public class _Upgrade
	{
		public float RechargeTime;

		public float MaxTargetHealth;

        public string IDTag = string.Empty;
	}
}
