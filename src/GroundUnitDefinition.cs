/*
 * Data for one ground unit type: cost, readiness timer, count cap.
 */
using UnityEngine;

public class GroundUnitDefinition
{
	public GroundUnitType GroundUnitType;
	public int Cost;
	public float TimeUntilReady;
	public float TimeUntilReadyCountdown;
	public int MaxCount;	
}
