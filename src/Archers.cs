using UnityEngine;

/// <summary>
/// Archer tower: once built, it aims at the nearest living enemy unit within Range in front of it,
/// the arrows land AttackDelay later for Damage (with splash), then it recharges.
/// </summary>
public class Archers : Tower
{
	public _Upgrade[] Upgrades = new _Upgrade[0];

	public float Damage = 50f;

	public float Range = 2f;

	/// <summary>
	/// Height of the aiming ray above the tower's position; it has to cross the units' colliders.
	/// </summary>
	public float RayVerticalOffset;

	public float SplashFactor;

	public float SplashRange;

	public string SoundClipID = string.Empty;

	private tk2dAnimatedSprite sprite;

	private GroundUnit target;

	public override void Start()
	{
		Transform spriteTransform = transform.Find("AnimatedSprite");
		if (spriteTransform != null)
		{
			sprite = spriteTransform.GetComponent<tk2dAnimatedSprite>();
		}

		constructionTimeDecrementor = ConstructionTime;
	}

	public void Initialize(GameSaveContainer gameSaveContainer)
	{
		foreach (_Upgrade upgrade in Upgrades)
		{
			if (gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				Damage += upgrade.Damage;

				Range += upgrade.Range;

				RechargeTime += upgrade.RechargeTime;
			}
		}
	}

	public override void Update()
	{
		if (LevelManager.IsPaused)
		{
			return;
		}

		if (TowerState == TowerState.Constructing)
		{
			PlayClip("constructing");

			constructionTimeDecrementor -= Time.deltaTime;
			if (constructionTimeDecrementor < 0)
			{
				TowerState = TowerState.Ready;
			}
		}
		else if (TowerState == TowerState.Ready)
		{
			PlayClip("static");

			target = FindTarget();
			if (target != null)
			{
				TowerState = TowerState.Attacking;
				attackDelayDecrementor = AttackDelay;
				attackTimeDecrementor = AttackTime;

				if (SoundClipID != string.Empty)
				{
					AudioController.Play(SoundClipID, 1f);
				}
			}
		}
		else if (TowerState == TowerState.Attacking)
		{
			PlayClip("attacking");

			// The arrows land once, on the frame the delay first goes below zero; a target that died
			// or was removed meanwhile is missed.
			if (attackDelayDecrementor >= 0f)
			{
				attackDelayDecrementor -= Time.deltaTime;
				if (attackDelayDecrementor < 0f && target != null && target.Health > 0f)
				{
					target.TakeDamage(null, Damage, SplashFactor, SplashRange);
				}
			}

			attackTimeDecrementor -= Time.deltaTime;
			if (attackTimeDecrementor < 0f && attackDelayDecrementor < 0f)
			{
				target = null;
				rechargeTimeDecrementor = RechargeTime;
				TowerState = TowerState.Recharging;
			}
		}
		else if (TowerState == TowerState.Recharging)
		{
			PlayClip("recharging");

			rechargeTimeDecrementor -= Time.deltaTime;
			if (rechargeTimeDecrementor < 0)
			{
				TowerState = TowerState.Ready;
			}
		}
		else if (TowerState == TowerState.Dead)
		{
			PlayClip("destroying");
		}
	}

	/// <summary>
	/// Friends shoot toward +x and foes toward -x; the nearest living enemy unit on the ray wins.
	/// </summary>
	private GroundUnit FindTarget()
	{
		Vector3 direction = Team == Team.Friend ? Vector3.right : Vector3.left;
		RaycastHit[] hits = Physics.RaycastAll(transform.position + new Vector3(0f, RayVerticalOffset, 0f), direction, Range);

		GroundUnit nearest = null;
		float nearestDistance = float.MaxValue;

		foreach (RaycastHit hit in hits)
		{
			GroundUnit unit = hit.transform.GetComponent<GroundUnit>();
			if (unit != null && unit.Team != Team && unit.Health > 0f && hit.distance < nearestDistance)
			{
				nearest = unit;
				nearestDistance = hit.distance;
			}
		}

		return nearest;
	}

	private void PlayClip(string clip)
	{
		if (sprite != null && sprite.clipId != sprite.GetClipIdByName(clip))
		{
			sprite.Play(clip);
		}
	}

	[System.Serializable]
	public class _Upgrade
	{
		public float Damage;

		public float Range;

		public float RechargeTime;

		public string IDTag = string.Empty;
	}
}
