/// <summary>
/// Minimap icon kinds: a hero icon, or None.
/// </summary>
public enum MinimapIconType
{
    Hero,
    None
}
