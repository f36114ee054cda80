using UnityEngine;

/// <summary>
/// Spitball from a Spitballers tower. Initialize puts it at the tower (StartPositionOffset, mirrored
/// for the foe side) and takes the tower's team and splash; the tower then sets Damage and Debuff.
/// It flies toward the other side like NoTargetProjectile, dropping at VerticalSpeed until it is down
/// at unit height, and hits the first enemy unit, castle or tower it touches; a unit is also slowed
/// by Debuff. Before Initialize it does nothing.
/// </summary>
public class SpitballersProjectile : NoTargetProjectile
{
	private bool isInitialized;

	public void Initialize(Spitballers owner)
	{
		SplashFactor = owner.SplashFactor;
		SplashRange = owner.SplashRange;
		Launch(owner.Team, owner.transform);
	}

	/// <summary>
	/// Takes the owner's team and starts from the owner at StartPositionOffset, mirrored for the foe side.
	/// </summary>
	protected void Launch(Team team, Transform owner)
	{
		Team = team;

		Vector3 offset = StartPositionOffset;
		if (Team != Team.Friend)
		{
			offset.x = -offset.x;
		}

		// Just in front of the owner in depth.
		transform.position = owner.position + offset + new Vector3(0f, 0f, -0.0001f);

		isInitialized = true;
	}

	public override void Update()
	{
		if (!isInitialized)
		{
			return;
		}

		base.Update();

		if (!LevelManager.IsPaused && !IsDead && Delay <= 0f && transform.position.y > GroundUnit.MaximumY)
		{
			float y = Mathf.Max(transform.position.y - VerticalSpeed * Time.deltaTime, GroundUnit.MaximumY);
			transform.position = new Vector3(transform.position.x, y, transform.position.z);
		}
	}

	public override void OnTriggerEnter(Collider other)
	{
		if (!isInitialized)
		{
			return;
		}

		base.OnTriggerEnter(other);
	}
}
