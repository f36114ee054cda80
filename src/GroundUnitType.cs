/// <summary>
/// Kinds of ground units, including four bosses, with None as the last value.
/// </summary>
public enum GroundUnitType
{
    Player,
    Gunner,
    Grenadier,
    Knight,
    HeavyKnight,
    Peon,
    Calvary,
    Pikeman,
    Healer,
    HeavyCalvary,
    Boss0,
    Boss1,
    Boss2,
    Boss3,
    Tank,
    None
}
