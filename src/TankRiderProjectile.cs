using UnityEngine;

/// <summary>
/// Shot from a rider on the Tank (a TankRider). Initialize puts it at the rider (StartPositionOffset,
/// mirrored for the foe side) and takes the rider's team; the rider then sets Damage. It flies
/// toward the other side like NoTargetProjectile, dropping at VerticalSpeed until it is down at unit
/// height, and hits the first enemy unit, castle or tower it touches, as a spitball does. Before
/// Initialize it does nothing.
/// </summary>
public class TankRiderProjectile : SpitballersProjectile
{
	public void Initialize(TankRider owner)
	{
		Launch(owner.Team, owner.transform);
	}
}
