/// <summary>
/// Weather options for a level: none, snow, rain, fog or falling leaves.
/// </summary>
public enum LevelAtmosphere
{
    None,
    Snow,
    Rain,
    Fog,
    FallingLeaves,
}
