/// <summary>
/// Loot kinds: health, marble, mega marble, lemonade, or None for no loot.
/// </summary>
public enum LootType {
    Health,
    Marble,
    MegaMarble,
    Lemonade,
    None
}
