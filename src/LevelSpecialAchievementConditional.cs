/// <summary>
/// The number to meet comes with the conditional, and the modifier sets how a count is compared
/// with it. None is value 0.
/// </summary>
public enum LevelSpecialAchievementConditional
{
    /// <summary>
    /// No conditional.
    /// </summary>
    None,
    /// <summary>
    /// Modifier is the only necessary requirement to complete/unlock.
    /// </summary>
    Any,
    /// <summary>
    /// Specific number must be completed/won to unlock.
    /// A victory with completion of a special challenge will unlock the next level in a linear progression.
    /// Normally, winning a level requires defeating everything on the field; this will allow players to "win", 
    /// but there will be a bonus achievement task to complete to successfully unlock the next level.
    /// </summary>
    Specific,
}
