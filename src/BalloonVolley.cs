using UnityEngine;

/// <summary>
/// The water-balloon strike: falls like ArrowVolley, and each balloon that bursts on an enemy unit
/// also soaks it for Debuff seconds, slowing it the way other debuffs do.
/// </summary>
public class BalloonVolley : ArrowVolley
{
	public float Debuff = 3f;

	protected override void HitUnit(GroundUnit unit)
	{
		base.HitUnit(unit);

		unit.TakeDebuff(null, Debuff, 0f, 0f);
	}
}
