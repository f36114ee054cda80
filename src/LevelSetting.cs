/// <summary>
/// Time of day for a level: day or night.
/// </summary>
public enum LevelSetting
{
    Day,
    Night
}
