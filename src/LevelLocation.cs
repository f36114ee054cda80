/// <summary>
/// Places a level can be set in, such as a playground or a street.
/// </summary>
public enum LevelLocation
{
    Playground,
    Street,
    Snow,
    PlaygroundFall
}
