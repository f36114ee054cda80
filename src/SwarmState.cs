/// <summary>
/// Whether a swarm is currently active or inactive.
/// </summary>
public enum SwarmState
{
    Active,
    Inactive
}
