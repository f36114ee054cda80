/// <summary>
/// Allegiance values: Friend or Foe.
/// </summary>
public enum Team {
    Friend,
    Foe
}
