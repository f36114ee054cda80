/// <summary>
/// Level states: loading, ready, won or lost.
/// </summary>
public enum LevelState
{
    Loading,
    Ready,
    Won,
    Lost,
}
