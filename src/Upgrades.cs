/*
 * Holds an inspector-filled catalog of Upgrade entries and answers queries that filter it by
 * ground unit type, special attack type, minimum level, prerequisite and ownership. Each method
 * scans UpgradeList in order and reads ownership, LastLevelUnlocked and attack counts from
 * GameSaveContainer.ActiveSave(). Most methods only read, but UnlockFreeUpgrades and
 * UnlockFreeUpgradesFor add free upgrades to the save and write it, and FlagNewUpgrades sets
 * new-upgrade flags. Which units and special attacks are available is derived from their
 * base-level upgrades.
 */
using UnityEngine;
using System.Collections;

public class Upgrades : MonoBehaviour {
	/// <summary>
	/// Order matters, because single-result lookups return the first matching entry.
	/// </summary>
	public Upgrade[] UpgradeList;

	/// <summary>
	/// Linear scan by IDTag: with duplicate IDs the earliest entry wins, and an unknown ID logs a
	/// message and yields null.
	/// </summary>
	public Upgrade GetUpgradeByID(string id) {

		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.IDTag == id)
			{
				return upgrade;
			}
		}

		Debug.Log("Returning null");
        return null;
	}

	// Gets all available upgrades for specified unit, ignoring any upgrade prerequisites
	public Upgrade[] GetUpgradesFor(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, int lastLevelUnlocked){

		// Matches are gathered in an untyped ArrayList and then copied into a sized Upgrade array,
		// keeping UpgradeList order.
		ArrayList temp = new ArrayList ();

		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.GroundUnitType == groundUnitType && upgrade.SpecialAttackType == specialAttackType && upgrade.MinimumLevel <= lastLevelUnlocked)
			{
				temp.Add(upgrade);
			}
		}

		Upgrade[] u = new Upgrade[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (Upgrade)temp[i];
		}

		return u;
	}

	/// <summary>
	/// Sums MarbleCost over upgrades the active save owns, skipping costs of zero or below; for
	/// example, owned upgrades costing 50 and 0 give 50.
	/// </summary>
	public int GetMarblesSpent(GameSaveContainer gameSaveContainer)
	{
		int spent = 0;
		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.MarbleCost > 0 && gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				spent += upgrade.MarbleCost;
			}
		}
		return spent;
	}

	/// <summary>
	/// Same sum as GetMarblesSpent, but over MegaMarbleCost.
	/// </summary>
	public int GetMegaMarblesSpent(GameSaveContainer gameSaveContainer)
	{
		int spent = 0;
		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.MegaMarbleCost > 0 && gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				spent += upgrade.MegaMarbleCost;
			}
		}
		return spent;
	}

	/// <summary>
	/// Counts upgrades that are not yet owned, whose level has been reached and whose prerequisite,
	/// if any, is owned; LevelUpUpgrade entries count only when includeLevelUpgrades is true.
	/// </summary>
	public int GetTotalAvailableUpgrades(GameSaveContainer gameSaveContainer, bool includeLevelUpgrades)
	{
		int total = 0;

		foreach (Upgrade upgrade in UpgradeList) {
			if (!gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag) && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked)
			{
				if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
				{
					if (includeLevelUpgrades || !upgrade.LevelUpUpgrade)
					{
						total++;
					}
				}
			}
		}

		return total;
	}

	/// <summary>
	/// Counts upgrades whose new-card flag is set in the active save, regardless of level or
	/// ownership.
	/// </summary>
	public int GetTotalNewlyAvailableUpgrades(GameSaveContainer gameSaveContainer)
	{
		int total = 0;
		foreach (Upgrade upgrade in UpgradeList) {
			if (gameSaveContainer.ActiveSave().GetNewUpgradeCardFlag(upgrade.IDTag))
			{
				total++;
			}
		}
		return total;
	}

	/// <summary>
	/// Like GetUpgradesFor, but it enforces prerequisites and can drop LevelUpUpgrade entries;
	/// owned upgrades stay in the result.
	/// </summary>
	public Upgrade[] GetAvailableUpgradesFor(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, GameSaveContainer gameSaveContainer, bool includeLevelUpgrades){
		ArrayList temp = new ArrayList ();

		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.GroundUnitType == groundUnitType && upgrade.SpecialAttackType == specialAttackType && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked)
			{
                if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
                {
					if (includeLevelUpgrades || !upgrade.LevelUpUpgrade)
					{
						temp.Add (upgrade);
					}
                }
			}
		}
		
		Upgrade[] u = new Upgrade[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (Upgrade)temp[i];
		}
		
		return u;
	}

    /// <summary>
    /// Lists special-attack upgrades not tied to any ground unit whose level is reached and whose
    /// prerequisite is owned.
    /// </summary>
    public Upgrade[] GetAvailableUpgradesForPurchase(GameSaveContainer gameSaveContainer){
        ArrayList temp = new ArrayList ();
        
        foreach (Upgrade upgrade in UpgradeList) {
            if (upgrade.GroundUnitType == GroundUnitType.None && upgrade.SpecialAttackType != SpecialAttackType.None && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked)
            {
                if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
                {
                    // A consumable is offered only while the save holds zero or fewer charges of
                    // its attack; non-consumables are listed whether owned or not.
                    if (!upgrade.Consumable || gameSaveContainer.ActiveSave().GetSpecialAttackCount(upgrade.SpecialAttackType) <= 0)
                    {
                        temp.Add (upgrade);
                    }
                }
            }
        }
        
        Upgrade[] u = new Upgrade[temp.Count];
        for (int i = 0; i < temp.Count; i++)
        {
            u[i] = (Upgrade)temp[i];
        }
        
        return u;
    }

	/// <summary>
	/// Returns the first unowned LevelUpUpgrade for the unit with no special attack, reached level
	/// and owned prerequisite, or null if none qualifies.
	/// </summary>
	public Upgrade GetAvailableLevelUpgradeForGroundUnit(GroundUnitType groundUnitType, GameSaveContainer gameSaveContainer)
	{
        Debug.Log ("Getting level upgrade for " + groundUnitType);
		foreach (Upgrade upgrade in UpgradeList) {
			if (!gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag) && upgrade.LevelUpUpgrade && upgrade.GroundUnitType == groundUnitType && upgrade.SpecialAttackType == SpecialAttackType.None && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked)
			{
				if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
				{
                    return upgrade;
				}
			}
		}
		
		return null;
	}

    /// <summary>
    /// Same selection as GetAvailableLevelUpgradeForGroundUnit, but it matches entries that have
    /// neither a ground unit nor a special attack type.
    /// </summary>
    public Upgrade GetAvailableLevelUpgradeForCastle(GameSaveContainer gameSaveContainer)
    {
        
        foreach (Upgrade upgrade in UpgradeList) {
            if (!gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag) && upgrade.LevelUpUpgrade && upgrade.GroundUnitType == GroundUnitType.None && upgrade.SpecialAttackType == SpecialAttackType.None && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked)
			{
				if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
				{
					return upgrade;
				}
			}
        }
        
        return null;
    }

	/// <summary>
	/// Grants each matching upgrade that costs no marbles, no mega marbles and no IAP, once its
	/// level is reached and its prerequisite owned, and writes the save only when AddUpgrade
	/// returns true.
	/// </summary>
	public Upgrade[] UnlockFreeUpgradesFor(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, GameSaveContainer gameSaveContainer){
		ArrayList temp = new ArrayList ();
		
		foreach (Upgrade upgrade in UpgradeList) {
			// IAPCost must equal string.Empty, so an entry whose IAPCost is null does not count as
			// free.
			if (upgrade.GroundUnitType == groundUnitType && upgrade.SpecialAttackType == specialAttackType && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked && upgrade.MarbleCost == 0 && upgrade.MegaMarbleCost == 0 && upgrade.IAPCost == string.Empty)
			{
				if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
				{
					if (gameSaveContainer.ActiveSave().AddUpgrade(upgrade.IDTag))
					{
						gameSaveContainer.Save();
					}
				}
			}
		}
		
		Upgrade[] u = new Upgrade[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (Upgrade)temp[i];
		}
		
		return u;
	}

    /// <summary>
    /// Same granting as UnlockFreeUpgradesFor, but across all unit and attack types.
    /// </summary>
    public Upgrade[] UnlockFreeUpgrades(GameSaveContainer gameSaveContainer){
        ArrayList temp = new ArrayList ();
        
        foreach (Upgrade upgrade in UpgradeList) {
            if (upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked && upgrade.MarbleCost == 0 && upgrade.MegaMarbleCost == 0 && upgrade.IAPCost == string.Empty)
            {
                // The list is scanned once, so a free upgrade whose free prerequisite appears
                // later in UpgradeList is not granted in the same call.
                if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
                {
                    if (gameSaveContainer.ActiveSave().AddUpgrade(upgrade.IDTag))
                    {
                        gameSaveContainer.Save();
                    }
                }
            }
        }
        
        Upgrade[] u = new Upgrade[temp.Count];
        for (int i = 0; i < temp.Count; i++)
        {
            u[i] = (Upgrade)temp[i];
        }
        
        return u;
    }

	/// <summary>
	/// Acts only on upgrades whose MinimumLevel equals LastLevelUnlocked exactly; with
	/// LastLevelUnlocked 5, only entries with MinimumLevel 5 are considered.
	/// </summary>
	public void FlagNewUpgrades(GameSaveContainer gameSaveContainer)
	{
		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.MinimumLevel == gameSaveContainer.ActiveSave().LastLevelUnlocked)
			{
				// Only upgrades priced in marbles or mega marbles get flagged.
				if (upgrade.MarbleCost > 0 || upgrade.MegaMarbleCost > 0)
				{
					if (!upgrade.RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(upgrade.UpgradeRequired))
					{
						// Sets a flag per unit, attack and base-level category, plus the per-card
						// flag that GetTotalNewlyAvailableUpgrades counts.
						gameSaveContainer.ActiveSave().AddNewUpgradeFlag(upgrade.GroundUnitType, upgrade.SpecialAttackType, upgrade.BaseLevelUpgrade);
						gameSaveContainer.ActiveSave().AddNewUpgradeCardFlag(upgrade.IDTag);
					}
				}
			}
		}
	}

	/// <summary>
	/// Base-level upgrades whose level is reached, whether owned or not.
	/// </summary>
	public Upgrade[] GetAllBaseLevelUpgrades(int lastLevelUnlocked){
		ArrayList temp = new ArrayList ();
		
		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.BaseLevelUpgrade && upgrade.MinimumLevel <= lastLevelUnlocked)
			{
				temp.Add (upgrade);
			}
		}
		
		Upgrade[] u = new Upgrade[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (Upgrade)temp[i];
		}
		
		return u;
	}

	/// <summary>
	/// Returns the first base-level entry for the unit and attack pair, or null;
	/// GetAvailableSpecialAttacks and GetAvailableUnits depend on it.
	/// </summary>
	public Upgrade GetBaseLevelUpgradeFor(GroundUnitType groundUnitType, SpecialAttackType specialAttackType)
	{
		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.GroundUnitType == groundUnitType && upgrade.SpecialAttackType == specialAttackType && upgrade.BaseLevelUpgrade)
			{
				return upgrade;
			}
		}

		return null;
	}

	/// <summary>
	/// Lists unowned base-level upgrades whose level is reached. With includeSpecialAttacks false,
	/// only entries without an attack type are kept; with includeUnits false, only entries without
	/// a ground unit; with both false, only entries with neither.
	/// </summary>
	public Upgrade[] GetLockedBaseLevelUpgrades(GameSaveContainer gameSaveContainer, bool includeUnits, bool includeSpecialAttacks){
		ArrayList temp = new ArrayList ();

		foreach (Upgrade upgrade in UpgradeList) {
			if (upgrade.BaseLevelUpgrade && upgrade.MinimumLevel <= gameSaveContainer.ActiveSave ().LastLevelUnlocked && !gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				if (includeSpecialAttacks || upgrade.SpecialAttackType == SpecialAttackType.None)
				{
					if (includeUnits || upgrade.GroundUnitType == GroundUnitType.None)
					{
						temp.Add (upgrade);
					}
				}
			}
		}
		
		Upgrade[] u = new Upgrade[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (Upgrade)temp[i];
		}
		
		return u;
	}

	/// <summary>
	/// An attack is available if its base upgrade is owned or the save holds charges of it, so an
	/// attack with no base upgrade needs charges.
	/// </summary>
	public SpecialAttackType[] GetAvailableSpecialAttacks(GameSaveContainer gameSaveContainer)
	{
		SpecialAttackType[] list = NameHelper.GetSpecialAttackTypeList();
		ArrayList temp = new ArrayList ();
		
		foreach (SpecialAttackType specialAttackType in list) {
			Upgrade baseUpgrade = GetBaseLevelUpgradeFor(GroundUnitType.None, specialAttackType);
			if (baseUpgrade != null && gameSaveContainer.ActiveSave().HasUpgrade(baseUpgrade.IDTag))
			{
				temp.Add (specialAttackType);
			} else if (gameSaveContainer.ActiveSave().GetSpecialAttackCount(specialAttackType) > 0) {
                temp.Add (specialAttackType);
            }
		}
		
		SpecialAttackType[] u = new SpecialAttackType[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (SpecialAttackType)temp[i];
		}
		
		return u;
	}

	/// <summary>
	/// A unit is available when its base upgrade is owned, and also when it has no base upgrade at
	/// all.
	/// </summary>
	public GroundUnitType[] GetAvailableUnits(GameSaveContainer gameSaveContainer)
	{
		GroundUnitType[] list = NameHelper.GetFriendlyGroundUnitTypeList ();
		ArrayList temp = new ArrayList ();
		
		foreach (GroundUnitType unitType in list) {
			Upgrade baseUpgrade = GetBaseLevelUpgradeFor(unitType, SpecialAttackType.None);
			if (baseUpgrade == null || gameSaveContainer.ActiveSave().HasUpgrade(baseUpgrade.IDTag))
			{
				temp.Add (unitType);
			}
		}
		
		GroundUnitType[] u = new GroundUnitType[temp.Count];
		for (int i = 0; i < temp.Count; i++)
		{
			u[i] = (GroundUnitType)temp[i];
		}
		
		return u;
	}
	
	/// <summary>
	/// Serializable so that Unity can show and store UpgradeList entries in the inspector.
	/// </summary>
	[System.Serializable]
	public class Upgrade
	{
		public string IDTag = string.Empty;
		public GroundUnitType GroundUnitType = GroundUnitType.None;
		public SpecialAttackType SpecialAttackType = SpecialAttackType.None;
        public string Title = string.Empty;
        public string Subtitle = string.Empty;
        public string Description = string.Empty;
        public string DescriptionLong = string.Empty;
        public string Detail0 = string.Empty;
		public string Detail1 = string.Empty;
		public string Detail2 = string.Empty;
		public int Icon;
        public int Panel;
        /// <summary>
        /// Compared with LastLevelUnlocked, and equality counts as reached; FlagNewUpgrades alone
        /// requires equality.
        /// </summary>
        public int MinimumLevel;
        public bool Recommended;
        public bool BaseLevelUpgrade;
        /// <summary>
        /// For a special-attack entry, a consumable stays out of the purchase list while charges
        /// remain.
        /// </summary>
        public bool Consumable;
        public int ConsumableValue;
		public bool LevelUpUpgrade;
		/// <summary>
		/// When set, UpgradeRequired is looked up as an IDTag in the save's owned upgrades.
		/// </summary>
		public bool RequiresUpgrade;
		public string UpgradeRequired = string.Empty;
		/// <summary>
		/// Positive values count toward the spent totals and make an upgrade eligible for new
		/// flags; zero marble and mega marble costs with an empty IAPCost make it free.
		/// </summary>
		public int MarbleCost;
		public int MegaMarbleCost;
		public string IAPCost;
	}
}
