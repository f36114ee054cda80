/// <summary>
/// Classifies an effect as either a bonus or a penalty.
/// </summary>
public enum EffectType
{
    Bonus,
    Penalty
}
