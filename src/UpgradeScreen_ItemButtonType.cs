/// <summary>
/// Kinds of item buttons on the upgrade screen, with None last.
/// </summary>
public enum UpgradeScreen_ItemButtonType {
    Tower,
    Recruitment,
    Purchase,
    Unit,
    SpecialAttack,
    None
}
