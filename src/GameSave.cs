/*
 * Holds one player's saved progress and is read and written with XmlSerializer. The name, current
 * campaign and level as numeric strings, the marble counts and a sorted array of upgrade names are
 * stored directly, while the string dictionary Data travels through the Values property as one
 * URL-encoded string. Campaign unlocks, medals, high scores, new-upgrade markers, special attack
 * counts and both loadouts are all keys in Data, with flags stored as "1" or "0" and loadouts as
 * comma-separated names. Level IDs combine campaign and level as campaign × 28 + level, and
 * loadout sizes are capped by counting the slot upgrades held.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class GameSave
{
	[XmlAttribute("name")]
	public string Name;

	public string CurrentLevel = "0";
	public string CurrentCampaign = "0";

    /// <summary>
    /// These fields are static, so XmlSerializer leaves them out. Four campaigns of 28 levels give
    /// IDs 0 to 111, which matches LastLevel.
    /// </summary>
    public static int LevelsPerCampaign = 28;
    public static int NumberOfCampaigns = 4;
    public static int LastLevel = 111;

	/// <summary>
	/// Data is not serialized as a dictionary; the Values property below carries its contents into
	/// and out of the XML.
	/// </summary>
	[XmlIgnore]
	public Dictionary<string, string> Data = new Dictionary<string, string> ();

	public int LastLevelUnlocked;

	public int Marbles;
	public int MegaMarbles;

	/// <summary>
	/// AddUpgrade keeps this array sorted because HasUpgrade relies on binary search. Null means no
	/// upgrades are held.
	/// </summary>
	[XmlArray("UpgradesList")]
	[XmlArrayItem("Upgrade")]
	public string[] Upgrades = null;

	/// <summary>
	/// The property is public and read/write, so XmlSerializer writes it on save and assigns it on
	/// load, which rebuilds Data.
	/// </summary>
	public string Values {
		get {
			string thisValue = string.Empty;
			int count = 0;
			foreach (string key in Data.Keys) {
				if (count != 0) {
					thisValue += "&";
				}

				// Key and value are URL-escaped so that an '&' or '=' inside them cannot be
				// mistaken for a separator. Pairs are joined with '&' in the order Data.Keys
				// yields them.
				thisValue += WWW.EscapeURL (key) + "=" + WWW.EscapeURL (Data [key]);

				count++;
			}
			return thisValue;
		}
		set {
			// Replaces every current entry. An empty string splits into one empty piece, which has
			// no '=' and is skipped, so Data ends up empty.
			Data.Clear ();
			string[] dataToSplit = value.Split (new char[] { '&' });
			for (int i = 0; i < dataToSplit.Length; i++) {
				string[] pair = dataToSplit [i].Split (new char[] { '=' });
				// Pieces that do not split into exactly one key and one value are dropped. A later
				// duplicate key overwrites an earlier one.
				if (pair.Length == 2) {
					string key = WWW.UnEscapeURL (pair [0]);
					string dataValue = WWW.UnEscapeURL (pair [1]);
					Data [key] = dataValue;
				}
			}
		}
	}


    /// <summary>
    /// Stores the unlock marker under "CampaignHasUnlocked" + campaign and always reports success.
    /// </summary>
    public bool AddCampaign (string campaign) {
        Data["CampaignHasUnlocked" + campaign] = "1";
        return true;
    }

	public bool HasCampaign (string campaign)
   {
        // A missing key means the campaign has not been unlocked.
        if (!Data.ContainsKey("CampaignHasUnlocked" + campaign)) {
            return false;
        }
        return Data["CampaignHasUnlocked" + campaign] == "1";
    }

    /// <summary>
    /// For example, campaign "2" and level "5" give 2 × 28 + 5 = 61. int.Parse throws a
    /// FormatException on text that is not a whole number.
    /// </summary>
    public static int GetLevelIDFromCampaignAndLevel(string campaign, string level) {
        int campaignNum = int.Parse(campaign);
        int levelNum = int.Parse(level);

        return (campaignNum * LevelsPerCampaign) + levelNum;
    }

    public int GetLevelIDFromCurrentCampaignAndLevel() {
		int campaignNum = int.Parse(CurrentCampaign);
        int levelNum = int.Parse(CurrentLevel);
				
		return (campaignNum * LevelsPerCampaign) + levelNum;
    }

    /// <summary>
    /// Returns the level's position inside its campaign. Campaign 1, level "5" gives 33 % 28 = 5,
    /// so for levels 0 to 27 the result equals CurrentLevel.
    /// </summary>
    public int GetLevelNumberFromCurrentCampaignAndLevel() {
        int campaignNum = int.Parse(CurrentCampaign);
        int levelNum = int.Parse(CurrentLevel);

        return (campaignNum * LevelsPerCampaign + levelNum) % LevelsPerCampaign;
    }

    /// <summary>
    /// True when the position within the campaign is 27, the last of 28. For example, campaign 3,
    /// level 27 gives 111 % 28 = 27.
    /// </summary>
    public bool IsCurrentLevelCampaignFinalLevel() {
        int campaignNum = int.Parse(CurrentCampaign);
        int levelNum = int.Parse(CurrentLevel);

        int currentLevel = (campaignNum * LevelsPerCampaign) + levelNum;
    	return ( currentLevel % LevelsPerCampaign == (LevelsPerCampaign-1) );    
    }

	/// <summary>
	/// Reverses the ID formula with integer division: ID 61 gives "2" here, and GetLevelFromLevelID
	/// gives 61 % 28 = "5".
	/// </summary>
	public static string GetCampaignFromLevelID(int levelID) {
	    return "" + levelID / LevelsPerCampaign;
	}

	public static string GetLevelFromLevelID(int levelID) {
		return "" + levelID % LevelsPerCampaign;
	}

	/// <summary>
	/// Looks only at CurrentLevel, not the campaign. The level number plus one must be a multiple
	/// of 7, so levels 6, 13, 20 and 27 count. Text that does not parse leaves 0, which becomes 1
	/// and returns false.
	/// </summary>
	public bool CurrentLevelIsBossLevel() {

		int currentLevel = 0;
		int.TryParse(CurrentLevel, out currentLevel);
		currentLevel++;

		Debug.Log("Level is "+CurrentLevel+" and mod is "+ currentLevel % 7);

		if( currentLevel % 7 == 0) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Returns false only for a name that is already held. A null array becomes a one-slot array
	/// without a duplicate check, since nothing is held yet.
	/// </summary>
	public bool AddUpgrade(string upgrade) {
	    if (Upgrades == null) {
			Upgrades = new string[1];
		}
		else {
            if (HasUpgrade(upgrade)) {
				return false;
			}

            string[] newUpgrades = new string[Upgrades.Length + 1];

            for (int i = 0; i < Upgrades.Length; i++)
            {
                newUpgrades[i] = Upgrades[i];
            }

			Upgrades = newUpgrades;
		}

		// The new name goes into the last slot and the whole array is re-sorted. This keeps the
		// order HasUpgrade's binary search needs, and both use the default string comparer.
		Upgrades[Upgrades.Length - 1] = upgrade;
		Array.Sort(Upgrades);
		return true;
	}

	public bool HasUpgrade(string upgrade)
    {
        if (Upgrades == null)
        {
            return false;
        }

        // BinarySearch returns a non-negative index only on an exact match.
        int result = Array.BinarySearch(Upgrades, upgrade);

        return result >= 0;
	}

    /// <summary>
    /// The key joins the two enum names and the bool, e.g.
    /// "NewUpgradeFlag:&lt;unit&gt;|&lt;attack&gt;|True", so base and non-base markers are kept
    /// separate.
    /// </summary>
    public void AddNewUpgradeFlag(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, bool isBaseLevel)
    {
        Data["NewUpgradeFlag:" + groundUnitType + "|" + specialAttackType + "|" + isBaseLevel] = "1";
    }

    public bool GetNewUpgradeFlag(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, bool isBaseLevel)
    {
        if (!Data.ContainsKey("NewUpgradeFlag:" + groundUnitType + "|" + specialAttackType + "|" + isBaseLevel))
        {
            return false;
        }
        return Data["NewUpgradeFlag:" + groundUnitType + "|" + specialAttackType + "|" + isBaseLevel] == "1";
    }

    /// <summary>
    /// Returns true only when a set marker was turned to "0". Missing or already cleared markers
    /// return false and leave Data unchanged.
    /// </summary>
    public bool ClearNewUpgradeFlag(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, bool isBaseLevel)
    {
        if (!Data.ContainsKey("NewUpgradeFlag:" + groundUnitType + "|" + specialAttackType + "|" + isBaseLevel))
        {
            return false;
        }
        if (Data["NewUpgradeFlag:" + groundUnitType + "|" + specialAttackType + "|" + isBaseLevel] == "0")
        {
            return false;
        }
        Data["NewUpgradeFlag:" + groundUnitType + "|" + specialAttackType + "|" + isBaseLevel] = "0";
        return true;
    }

    public void AddNewUpgradeCardFlag(string IDTag)
    {
        Data["NewUpgradeCardFlag:"+ IDTag] = "1";
    }

    public bool GetNewUpgradeCardFlag(string IDTag)
    {
        if (!Data.ContainsKey("NewUpgradeCardFlag:"+ IDTag))
        {
            return false;
        }
        return Data["NewUpgradeCardFlag:"+ IDTag] == "1";
    }

    /// <summary>
    /// Follows the same clearing rule as ClearNewUpgradeFlag, keyed by the tag string.
    /// </summary>
    public bool ClearNewUpgradeCardFlag(string IDTag)
    {
        if (!Data.ContainsKey("NewUpgradeCardFlag:"+ IDTag))
        {
            return false;
        }
        if (Data["NewUpgradeCardFlag:"+ IDTag] == "0")
        {
            return false;
        }
        Data["NewUpgradeCardFlag:"+ IDTag] = "0";
        return true;
    }

    /// <summary>
    /// Starts at 1 and keeps the highest number found after the "Upgrade_&lt;name&gt;_lvl" or
    /// "Upgrade_Friend&lt;name&gt;_lvl" prefix, so holding lvl2 and lvl3 yields 3. A suffix that is
    /// not a whole number makes int.Parse throw.
    /// </summary>
    public int GetGroundUnitLevel(GroundUnitType type)
    {
        int level = 1;

        if (Upgrades == null)
        {
            return level;
        }

        for (int i = 0; i < Upgrades.Length; i++)
        {
            if (Upgrades[i].Contains("Upgrade_" + NameHelper.GroundUnitTypeToString(type) + "_lvl"))
            {
                string replaced = Upgrades[i].Replace("Upgrade_" + NameHelper.GroundUnitTypeToString(type) + "_lvl", string.Empty);

                int replacedInt = int.Parse(replaced);

                if (replacedInt > level)
                {
                    level = replacedInt;
                }
            }
            else if (Upgrades[i].Contains("Upgrade_Friend" + NameHelper.GroundUnitTypeToString(type) + "_lvl"))
            {
                string replaced = Upgrades[i].Replace("Upgrade_Friend" + NameHelper.GroundUnitTypeToString(type) + "_lvl", string.Empty);

                int replacedInt = int.Parse(replaced);

                if (replacedInt > level)
                {
                    level = replacedInt;
                }
            }

        }
        return level;
    }

	/// <summary>
	/// Runs the same scan as GetGroundUnitLevel over "Upgrade_Castle_lvl" names and never returns
	/// less than 1.
	/// </summary>
	public int GetCastleLevel() {
		int level = 1;

		if( Upgrades == null)
		{
			return level;
		}

		for (int i = 0; i < Upgrades.Length; i++) {
			if (Upgrades [i].Contains ("Upgrade_Castle_lvl")) {
				string replaced = Upgrades [i].Replace ("Upgrade_Castle_lvl", string.Empty);

				int replacedInt = int.Parse (replaced);

				if (replacedInt > level) {
					level = replacedInt;
				}
			} 
		}
		return level;
	}

	/// <summary>
	/// Medals are keyed by level ID and medal index, e.g. "Medal61:2".
	/// </summary>
	public bool AddMedal (int level, int medal) {
        Data["Medal" + level + ":" + medal] = "1";
        return true;
    }

	public bool HasMedal (int level, int medal) {
        if (!Data.ContainsKey("Medal" + level + ":" + medal)) {
            return false;
        }
        return Data["Medal" + level + ":" + medal] == "1";
    }

	/// <summary>
	/// Checks medal indexes 0, 1 and 2 for the campaign's 28 level IDs, so the result runs from 0
	/// to 84. Campaign text that does not parse counts as campaign 0.
	/// </summary>
	public int GetTotalMedalsWonForCampaign(string campaign) {
		int count = 0;

		int campaignNumber = 0;
		int.TryParse(campaign, out campaignNumber);

		for(int i = 0; i < LevelsPerCampaign; i++) {
			int level = (LevelsPerCampaign * campaignNumber) + i;
			if (HasMedal(level, 0)) {
				count++;
			}
			if (HasMedal(level, 1)) {
				count++;
			}
			if (HasMedal(level, 2)) {
				count++;
			}
		}
		return count;
	}
		
	/// <summary>
	/// Counts only medal index 0 over the campaign's 28 level IDs.
	/// </summary>
	public int GetTotalDaysWonForCampaign(string campaign) {		
		int count = 0;

		int campaignNumber = 0;
		int.TryParse(campaign, out campaignNumber);

		for(int i = 0; i < LevelsPerCampaign; i++) {
			int level = (LevelsPerCampaign * campaignNumber) + i;
			if (HasMedal(level, 0)) {
				count++;
			}			
		}
		return count;
	}

	/// <summary>
	/// Overwrites whatever score is stored, without comparing; the value is kept as decimal text.
	/// </summary>
	public bool SetHighScore(int level, int score) {
		Data["HighScore" + level] = "" + score;
		return true;
	}

	/// <summary>
	/// A level with no stored score reads as 0.
	/// </summary>
	public int GetHighScore(int level) {
		if (!Data.ContainsKey("HighScore" + level)) {
			return 0;
		}
		return int.Parse(Data["HighScore" + level]);
	}

	/// <summary>
	/// Sums the stored scores for IDs 0 to LastLevel into a long, so adding 112 int scores cannot
	/// overflow the total.
	/// </summary>
	public long GetHighScoreTotal() {
		long score = 0;
		for (int level = 0; level <= LastLevel; level++) {
			if (Data.ContainsKey("HighScore" + level))
			{
				score = score + int.Parse(Data["HighScore" + level]);
			}
			
		}
		return score;
	}

	/// <summary>
	/// Returns null both when no team key exists and when it holds an empty string, so callers
	/// treat null as an empty team.
	/// </summary>
	public GroundUnitType[] GetTeam()
    {
        if (Data.ContainsKey("Team"))
        {
            if (Data["Team"] == string.Empty)
            {
                return null;
            }

            string[] TypeStrings = Data["Team"].Split(',');
            GroundUnitType[] team = new GroundUnitType[TypeStrings.Length];

            for (int i = 0; i < TypeStrings.Length; i++)
            {
                team[i] = NameHelper.StringToGroundUnitType(TypeStrings[i]);
            }

            return team;
        }
        return null;
    }

    /// <summary>
    /// Joins the names with commas and no trailing comma. An empty array stores an empty string,
    /// which GetTeam reads back as null.
    /// </summary>
    public void SetTeam(GroundUnitType[] team)
    {
        string teamString = string.Empty;

        for (int i = 0; i < team.Length; i++)
        {
            teamString += NameHelper.GroundUnitTypeToString(team[i]);

            if (i != team.Length - 1)
            {
                teamString += ",";
            }
        }

        Data["Team"] = teamString;
    }

    public int GetTeamSize()
    {
        GroundUnitType[] team = GetTeam();

        if (team != null)
        {
            return team.Length;
        }

        return 0;
    }

    public bool TeamContainsUnit(GroundUnitType type)
    {
        GroundUnitType[] GroundUnits = GetTeam();

        if (GroundUnits == null)
        {
            return false;
        }
        for (int i = 0; i < GroundUnits.Length; i++)
        {
            if (GroundUnits[i] == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rejects a type already in the team and any add once the team has GetMaxTeamSize members.
    /// With no slot upgrades the limit is 0, so every add fails.
    /// </summary>
    public bool AddUnitToTeam(GroundUnitType type)
    {
        if (TeamContainsUnit(type))
        {
            return false;
        }

        if (GetTeamSize() >= GetMaxTeamSize())
        {
            return false;
        }

        string s = NameHelper.GroundUnitTypeToString(type);

        if (GetTeamSize() != 0)
        {
            s = "," + s;
        }
        else
        {
            // For an empty team the key is first reset to an empty string, so the += below never
            // reads a missing key, which the dictionary indexer would throw on.
            Data["Team"] = string.Empty;
        }

        Data["Team"] += s;

        return true;
    }

    public bool RemoveUnitFromTeam(GroundUnitType type)
    {
        if (!TeamContainsUnit(type))
        {
            return false;
        }
        GroundUnitType[] teamUnits = GetTeam();
        // The new array has room for exactly one removal, so the team must hold each type at most
        // once, as AddUnitToTeam ensures; otherwise the copy loop would overrun it.
        GroundUnitType[] newTeam = new GroundUnitType[teamUnits.Length - 1];

        int newIndex = 0;

        for (int i = 0; i < teamUnits.Length; i++)
        {
            if(teamUnits[i] != type)
            {
                newTeam[newIndex] = teamUnits[i];
                newIndex++;
            }
        }

        SetTeam(newTeam);
        return true;
    }

    /// <summary>
    /// Adds one slot per extra-slot upgrade held, so the limit runs from 0 to 5.
    /// </summary>
    public int GetMaxTeamSize()
    {
        int maxTeamSize = 0;
        if (HasUpgrade("Upgrade_Friend_Extra_Slot0"))
        {
            maxTeamSize++;
        }
        if (HasUpgrade("Upgrade_Friend_Extra_Slot1"))
        {
            maxTeamSize++;
        }
        if (HasUpgrade("Upgrade_Friend_Extra_Slot2"))
        {
            maxTeamSize++;
        }
        if (HasUpgrade("Upgrade_Friend_Extra_Slot3"))
        {
            maxTeamSize++;
        }
        if (HasUpgrade("Upgrade_Friend_Extra_Slot4"))
        {
            maxTeamSize++;
        }
        return maxTeamSize;
    }

    public SpecialAttackType[] GetSpecialAttacks()
    {
        if (Data.ContainsKey("SpecialAttacks"))
        {
            if (Data["SpecialAttacks"] == string.Empty)
            {
                return null;
            }

            string[] TypeStrings = Data["SpecialAttacks"].Split(',');
            SpecialAttackType[] SpecialAttacks = new SpecialAttackType[TypeStrings.Length];

            for (int i = 0; i < TypeStrings.Length; i++)
            {
               SpecialAttacks[i] = NameHelper.StringToSpecialAttackType(TypeStrings[i]);
            }

            return SpecialAttacks;
        }
        return null;
    }

    /// <summary>
    /// Stores the list in the same comma-separated form as the team, under the "SpecialAttacks"
    /// key.
    /// </summary>
    public void SetSpecialAttacks(SpecialAttackType[] SpecialAttacks)
    {
        string specialAttacksString = string.Empty;

        for (int i = 0; i < SpecialAttacks.Length; i++)
        {
            specialAttacksString += NameHelper.SpecialAttackTypeToString(SpecialAttacks[i]);

            if (i != SpecialAttacks.Length - 1)
            {
                specialAttacksString += ",";
            }
        }

        Data["SpecialAttacks"] = specialAttacksString;
    }

    public int GetSpecialAttacksSize()
    {
        SpecialAttackType[] SpecialAttacks = GetSpecialAttacks();

        if (SpecialAttacks != null)
        {
            return SpecialAttacks.Length;
        }

        return 0;
    }

    public bool SpecialAttacksContainsSpecialAttack(SpecialAttackType type)
    {
        SpecialAttackType[] SpecialAttacks = GetSpecialAttacks();

        if (SpecialAttacks == null)
        {
            return false;
        }
        for (int i = 0; i < SpecialAttacks.Length; i++)
        {
            if (SpecialAttacks[i] == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Follows the same rules as AddUnitToTeam, with the limit taken from GetMaxSpecialAttacksSize.
    /// </summary>
    public bool AddSpecialAttackToSpecialAttacks(SpecialAttackType type)
    {
        if (SpecialAttacksContainsSpecialAttack(type))
        {
            return false;
        }

        if (GetSpecialAttacksSize() >= GetMaxSpecialAttacksSize())
        {
            return false;
        }

        string s = NameHelper.SpecialAttackTypeToString(type);

        if (GetSpecialAttacksSize() != 0)
        {
            s = "," + s;
        }
        else
        {
            Data["SpecialAttacks"] = string.Empty;
        }

        Data["SpecialAttacks"] += s;

        return true;
    }

    public bool RemoveSpecialAttackFromSpecialAttacks(SpecialAttackType type)
    {
        if (!SpecialAttacksContainsSpecialAttack(type))
        {
            return false;
        }
        SpecialAttackType[] teamSpecials = GetSpecialAttacks();
        SpecialAttackType[] newTeam = new SpecialAttackType[teamSpecials.Length - 1];

        int newIndex = 0;

        for (int i = 0; i < teamSpecials.Length; i++)
        {
            if (teamSpecials[i] != type)
            {
                newTeam[newIndex] = teamSpecials[i];
                newIndex++;
            }
        }

        SetSpecialAttacks(newTeam);
        return true;
    }

    /// <summary>
    /// Counts up to three perk slot upgrades, giving a limit of 0 to 3.
    /// </summary>
    public int GetMaxSpecialAttacksSize()
    {
        int maxSpecialAttacksSize = 0;
        if (HasUpgrade("Upgrade_Perk_Extra_Slot0"))
        {
            maxSpecialAttacksSize++;
        }
        if (HasUpgrade("Upgrade_Perk_Extra_Slot1"))
        {
            maxSpecialAttacksSize++;
        }
        if (HasUpgrade("Upgrade_Perk_Extra_Slot2"))
        {
            maxSpecialAttacksSize++;
        }

        return maxSpecialAttacksSize;
    }

    /// <summary>
    /// A missing or unparsable stored count starts from 0. The amount is added as given, so a
    /// negative amount lowers the count.
    /// </summary>
    public void AddSpecialAttackCount(SpecialAttackType type, int amount)
    {
        int count = 0;
        if (Data.ContainsKey("SpecialAttackCount:" + type))
        {
            int.TryParse(Data["SpecialAttackCount:" + type], out count);
        }
        count += amount;
        Data["SpecialAttackCount:" + type] = string.Empty + count;
    }

    public int GetSpecialAttackCount(SpecialAttackType type)
    {
        if (!Data.ContainsKey("SpecialAttackCount:" + type))
        {
            return -1; //return something other than zero to be able to tell what's going on
        }
        int count = 0;
        // Stored text that does not parse reads as 0.
        int.TryParse(Data["SpecialAttackCount:" + type], out count);
        return count;
    }
}
