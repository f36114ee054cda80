/// <summary>
/// Which side, left or right, a message is placed on.
/// </summary>
public enum MessageSide
{
    Left,
    Right
}
