/// <summary>
/// Only Specific conditionals use a modifier. None is value 0, so an unset field applies no
/// comparison.
/// </summary>
public enum LevelSpecialAchievementModifier
{
    /// <summary>
    /// No modifier.
    /// </summary>
    None,
    /// <summary>
    /// Number must be less-than the number stated by Conditional.
    /// Modifier is ignored if conditional is set to "any".
    /// </summary>
    LessThan,
    /// <summary>
    /// Number must be more-than the number stated by Conditional.
    /// Modifier is ignored if conditional is set to "any".
    /// </summary>
    MoreThan,
    /// <summary>
    /// Number must be exactly the number stated by Conditional.
    /// Modifier is ignored if conditional is set to "any".
    /// </summary>
    Exactly
}
