/// <summary>
/// Keys for per-level counts: kills, losses, spawns and special attacks performed.
/// </summary>
public enum LevelStatTrackingKey
{
    KilledEnemyUnits,
    LostUnits,
    SpawnedUnits,
    SpecialAttacksPerformed,
}
