using UnityEngine;

/// <summary>
/// Shot from a rider on the Tank (a TankRider). Initialize puts it at the rider (StartPositionOffset,
/// mirrored for the foe side) and takes the rider's team; the rider then sets Damage. It flies
/// toward the other side like NoTargetProjectile, dropping at VerticalSpeed until it is down at unit
/// height, and hits the first enemy unit, castle or tower it touches. Before Initialize it does
/// nothing.
/// </summary>
public class TankRiderProjectile : NoTargetProjectile
{
	private bool isInitialized;

	public void Initialize(TankRider owner)
	{
		Team = owner.Team;

		Vector3 offset = StartPositionOffset;
		if (Team != Team.Friend)
		{
			offset.x = -offset.x;
		}

		// Just in front of the rider in depth.
		transform.position = owner.transform.position + offset + new Vector3(0f, 0f, -0.0001f);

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
