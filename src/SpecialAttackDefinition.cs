using UnityEngine;

/// <summary>
/// Cost and cooldown data for one special attack.
/// </summary>
public class SpecialAttackDefinition
{
	public SpecialAttackType SpecialAttackType;
	public int Cost;
	public float TimeUntilReady;
	public float TimeUntilReadyCountdown;	
}
