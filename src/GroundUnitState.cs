/// <summary>
/// Ground unit states for movement, attacks, healing, damage, death and victory.
/// </summary>
public enum GroundUnitState
{
    Idle,
    Walking,
    Dead,
    Attacking_Melee,
    Attacking_Projectile,
    Healing,
    TakingDamage,
    Won,
    Special_Melee_0,
    Special_Projectile_0,
}
