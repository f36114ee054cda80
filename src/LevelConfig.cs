using UnityEngine;

#region Levels

/// <summary>
/// Unity stores enum fields as integers, so reordering or inserting members changes what saved
/// levels load as. Names shared with LevelSetting match only up to NewZealand (9). Lava is 10 here,
/// but FieryApocalypse_Lava is 20 there, so these enums cannot be cast into each other.
/// </summary>
public enum LevelLocation
{
    Earth = 0,
    New_York,
    Tokyo,
    Paris,
    Moscow,
    Berlin,
    
    Indian,
    Egypt,

    Japan,

    NewZealand,

    // Fiery Apocalypse
    Lava,
    Sun,
    Mercury,

    // SpaceHall
    Alien_Space,
    Wormhole,
    DarkMatter,

    Ice_Age,

    Halloween
};

public enum LevelSetting
{
    Earth,
    New_York,
    Tokyo,
    Paris,
    Moscow,
    Berlin,

    Indian,
    Egypt,

    Japan,

    NewZealand,
    
    DarkAges_Limbo,
    DarkAges_Lemuria,
    DarkAges_Atlanta,
    DarkAges_Lusitania,

    DarkAges_PortolanChart_Atlantic,
    DarkAges_AncientMap_Iberia,    
    DarkAges_Map_Halucigenia,
    DarkAges_Map_Conquistadors,
    DarkAges_Map_AmerigoVespucci,
    DarkAges_Map_EnigmaticLemuria,

    FieryApocalypse_Lava,
    FieryApocalypse_Sun,
    FieryApocalypse_Mercury,

    SpaceHall_AlienSpace,
    SpaceHall_WormholeSpace,
    SpaceHall_DarkMatter,

    IceAge,

    Halloween,

}

/// <summary>
/// Members have no explicit values, so new entries go at the end to keep saved atmospheres.
/// Earth_Day, being 0, is the default.
/// </summary>
public enum LevelAtmosphere
{
    Earth_Day,
    Earth_MorningAndDuskHour,
    Earth_Evening,
    Earth_Night,

    Japan_Day,

    NewZealand_Day,
    NewYork_Night,
    Paris_Day,
    Moscow_Day,
    Berlin_Day,
    Tokyo_Night,

    Indian_Day,
    Egypt_Day,

    DarkAges_Day,

    DarkAges_Lemuria_Day,
    DarkAges_Lemuria_Night,
    DarkAges_Atlanta_Day,
    DarkAges_Atlanta_Night,
    DarkAges_Lusitania_Day,
    DarkAges_Lusitania_Night,

    DarkAges_PortolanChart_Atlantic,
    DarkAges_AncientMap_Iberia,
    DarkAges_Map_Halucigenia,
    DarkAges_Map_Conquistadors,
    DarkAges_Map_AmerigoVespucci,
    DarkAges_Map_EnigmaticLemuria,

    Mad_Scientist_Chase,

    FieryApocalypse_Lava,
    FieryApocalypse_Sun,
    FieryApocalypse_Mercury,

    Spacehall_AlienSpace,
    Spacehall_WormholeSpace,
    Spacehall_DarkMatter,

    Christmas_Day,

    IceAge,

    IceAge_CrystalKingdom,
    IceAge_CrystalPalace,

    Halloween_Day,
};

#endregion

#region Messages

/// <summary>
/// Explicit values pin the stored integers. DisableBack, being 0, is what a new message gets.
/// </summary>
public enum MessageSide
{
    DisableBack = 0,
    Left = 1,
    Right = 2,
}
#endregion

/// <summary>
/// This class contains all the information required to setup a level.
/// </summary>
public class LevelConfig : MonoBehaviour
{
    /// <summary>
    /// Serializable, so the Units and Messages arrays can be edited in the inspector and saved with
    /// the level.
    /// </summary>
    [System.Serializable]
    public class _Unit
    {
        public GroundUnitType GroundUnitType;
        public float Delay;
        public int Level;
    }

    [System.Serializable]
    public class _Message
    {
        public string Title = string.Empty;
        public string SubTitle = string.Empty;
        public string Icon0 = string.Empty;
        public string Icon1 = string.Empty;
        public string Sound = string.Empty;

        public float Delay = 0.0f;
        public float HangDelay = 0.0f;

        public MessageSide Side;
    };
    public LevelLocation Location;
    public LevelSetting Setting;
    public LevelAtmosphere Atmosphere;

    public bool Looping;

    public string Title = string.Empty;     // Optional, No Title
    public string SubTitle = string.Empty;  // Optional, No SubTitle

    public bool TowerActive = false;        // Optional, False (no tower)
    public int TowerLevel;                  // Argument with TowerActive

    public float Difficulty;
    public int EnemyCastleLevel;

    public LevelConfig._Unit[] Units;
    
    public LevelConfig._Message[] Messages;

    public string Tutorials = string.Empty;

    public float TimeTarget;
    public LevelSpecialAchievementType SpecialAchievement_Type;           // Optional, None (No specific achievement)
    public LevelSpecialAchievementModifier SpecialAchievement_Modifier;    // Argument with SpecialAchievement_Type
    public LevelSpecialAchievementConditional SpecialAchievement_Conditional;  // Argument with SpecialAchievement_Type
    public float SpecialAchievement_Value;                                // Argument with SpecialAchievement_Type
    public GroundUnitType SpecialAchievement_GroundUnitType;              // Argument with SpecialAchievement_Type
    public SpecialAttackType SpecialAchievement_SpecialAttackType;        // Argument with SpecialAchievement_Type

    /// <summary>
    /// There are three reward slots, and MedalRewardTypeN pairs with MedalRewardValueN.
    /// </summary>
    public MedalRewardType MedalRewardType0, MedalRewardType1, MedalRewardType2;
    public int MedalRewardValue0, MedalRewardValue1, MedalRewardValue2;
}
