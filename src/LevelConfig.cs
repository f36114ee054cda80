using UnityEngine;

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
