/// <summary>
/// Sound effect identifiers; the final member, Count, has a value equal to the number of sounds
/// listed before it.
/// </summary>
public enum SoundType
{
    Charge,
    Swing0,
    Swing1,
    Swing2,
    Clang0,
    Clang1,
    Clang2,
    Clang3,
    Clang4,
    Hurt0,
    Hurt1,
    Hurt2,
    Run0,
    Run1,
    Run2,
    Splash0,
    Splash1,
    Splash2,
    Splash3,
    Heal0,
    Heal1,
    Arrow0,
    LootSpawn,
    LootConsume,
    Slam,
    Click,
    Drop,
    Count
}
