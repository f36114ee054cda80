/*
 * Defines a special attack whose cost, cooldown and level grow with the upgrades the player owns.
 * InitializeDefinition adds each owned upgrade's Cost and CoolOff to the base values and keeps the
 * highest upgrade Level.
 */
using UnityEngine;
using System;

public class SpecialAttack : MonoBehaviour
{
	public int Level = 1;

    public int MaxLevel = 1;

    public string DisplayName;

    public string Description;

    public int Cost;

    public float CoolOff;

    public float TimeUntilReadyCountdown;
	
	public _Upgrade[] Upgrades;

	public SpecialAttackType SpecialAttackType;
	
	public void InitializeDefinition(LevelAtmosphere weather, LevelSetting setting, GameSaveContainer gameSaveContainer)
    {
		foreach(_Upgrade upgrade in Upgrades)
		{
			// The values add onto the fields themselves, so a second call would add every owned
			// upgrade again.
			if (gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				Cost += upgrade.Cost;
				CoolOff += upgrade.CoolOff;
				
				if (upgrade.Level > Level)
				{
					Level = upgrade.Level;	
				}
			}
		}
    }

	[Serializable]
	public class _Upgrade
	{
		public int Cost;

		public float CoolOff;
		
		public int Level;

        public string IDTag = string.Empty;
	}
}
