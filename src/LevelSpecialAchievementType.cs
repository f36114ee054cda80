/// <summary>
/// Pairs with LevelSpecialAchievementConditional and LevelSpecialAchievementModifier. This type
/// picks which count a task measures, the conditional says whether a number is required, and the
/// modifier says how the count is compared with that number. None is value 0, so an unset task is
/// ignored.
/// </summary>
public enum LevelSpecialAchievementType
{
    /// <summary>
    /// Ignore this task.
    /// </summary>
    None,
    /// <summary>
    /// Score value based tasks.
    /// <br></br>
    /// While "score" comes from defeated/killed units, it is not directly-related to killing these units.
    /// Self-destructing also increases the score value.
    /// </summary>
    Score,
    /// <summary>
    /// Recruit value based tasks.
    /// <br></br>
    /// For player perspective, this refers to the number of player and friendly units that exit the level successfully.
    /// For enemy perspective, this refers to the number of enemy units that breach the castle's Y covering.
    /// </summary>
    Recruit,
    /// <summary>
    /// Lose value based tasks.
    /// <br></br>
    /// For player perspective, this refers to the number of player units that were killed.
    /// For enemy perspective, this refers to the number of enemy units that were lost at some point.
    /// </summary>
    Lose,
    /// <summary>
    /// Defeat value based tasks.
    /// <br></br>
    /// For player perspective, this refers to the number of enemies that were killed.
    /// For enemy perspective, this refers to the number of player and friendly units that were killed.  Castle death isn't included.
    /// </summary>
    Defeat,
    /// <summary>
    /// Use Special Attacks value based tasks.
    /// <br></br>
    /// This applies to the player only, what special attacks the player uses is not taken into account for the enemy as the enemy has free-reign of unlimited special attacks.
    /// </summary>
    UseSpecialAttacks,
    /// <summary>
    /// Damage to the player's castle.  Used for determining a loss by Castle Destruction.
    /// </summary>
    DamagePlayer
}
