using UnityEngine;

/// <summary>
/// A side's fort (the treehouse for the friend side). Health starts at BaseHealth plus
/// HealthPerLevel for each castle level; the friend castle adds the Health of every upgrade the
/// save owns. Losing all Health loses the level for that side.
/// </summary>
public class Castle : MonoBehaviour
{
	public _Upgrade[] Upgrades = new _Upgrade[0];

	public Team Team;

	public CastleState State;

	public float BaseHealth = 1000f;

	public float HealthPerLevel = 500f;

	public float Health;

	public float MaxHealth;

	/// <summary>
	/// How long State stays TakingDamage after a hit.
	/// </summary>
	public float TakeDamageDelay = 0.5f;

	private float takeDamageDelayDecrementor;

	/// <summary>
	/// Sets Health and MaxHealth at once, so callers can read them right after. For example level 2
	/// with the defaults and one owned upgrade of 250 gives 1000 + 2 * 500 + 250 = 2250.
	/// </summary>
	public void Initialize(int level, GameSaveContainer gameSaveContainer)
	{
		MaxHealth = BaseHealth + HealthPerLevel * level;

		if (Team == Team.Friend)
		{
			foreach (_Upgrade upgrade in Upgrades)
			{
				if (gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
				{
					MaxHealth += upgrade.Health;
				}
			}
		}

		Health = MaxHealth;
		State = CastleState.Idle;
	}

	private void Update()
	{
		if (State == CastleState.TakingDamage)
		{
			takeDamageDelayDecrementor -= Time.deltaTime;
			if (takeDamageDelayDecrementor < 0f)
			{
				State = CastleState.Idle;
			}
		}
	}

	/// <summary>
	/// Returns the remaining Health, which never goes below zero. The attacker may be null (a
	/// special attack); a castle has no armor, so the full damage is taken.
	/// </summary>
	public float TakeDamage(GroundUnit attacker, float inflictedDamage)
	{
		if (State == CastleState.Dead)
		{
			return 0f;
		}

		Health -= inflictedDamage;
		if (Health <= 0f)
		{
			Health = 0f;
			State = CastleState.Dead;
		}
		else
		{
			State = CastleState.TakingDamage;
			takeDamageDelayDecrementor = TakeDamageDelay;
		}

		return Health;
	}

	[System.Serializable]
	public class _Upgrade
	{
		public float Health;

		public string IDTag = string.Empty;
	}
}
