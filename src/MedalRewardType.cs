/// <summary>
/// Reward kinds for a medal: a marble or a mega marble.
/// </summary>
public enum MedalRewardType
{
    Marble,
    MegaMarble
}
