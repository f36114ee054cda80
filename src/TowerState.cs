/// <summary>
/// Tower states: constructing, recharging, ready, attacking and dead.
/// </summary>
public enum TowerState
{
    Constructing,
    Recharging,
    Ready,
    Attacking,
    Dead
}
