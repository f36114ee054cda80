/// <summary>
/// Horizontal movement direction: left or right.
/// </summary>
public enum MovementDirection
{
    Left,
    Right
}
