/// <summary>
/// Castle states: idle, taking damage, or dead.
/// </summary>
public enum CastleState
{
    Idle,
    TakingDamage,
    Dead
}
