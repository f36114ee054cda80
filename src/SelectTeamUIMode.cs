/// <summary>
/// Team selection screen modes: team loadout, special loadout, or None.
/// </summary>
public enum SelectTeamUIMode
{
    TeamLoadout,
    SpecialLoadout,
    None
}
