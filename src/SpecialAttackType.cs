/// <summary>
/// Special attack kinds, from melee and volleys to nukes and castle healing, plus None.
/// </summary>
public enum SpecialAttackType
{
    Melee_Special_0,
    Projectile_Special_0,
    Projectile_Volley_0,
    Projectile_Volley_1,
    Currency_Fill,
    Inspire,
    Nuke,
    Swarm,
    Castle_Heal,
    None
}
