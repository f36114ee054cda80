/// <summary>
/// Chooses whether the loadout screen shows units or special attacks.
/// </summary>
public enum LoadoutUIMode
{
    UnitLoadout,
    SpecialAttackLoadout
}
