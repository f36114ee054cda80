/*
 * Turns the game's enums into strings and, for the stored keys, back again. Keys and sprite stems
 * come from enum names through ToString or ToLower, and fixed switches supply the texts shown to
 * the player. The armor and speed ratings divide by the two constants below and pick a band.
 * FormatTime and UnformatTime convert between seconds and "m:ss". AchievementTitle builds each
 * medal's task from LevelConfig fields, using the display-name methods, Compare for the comparison
 * words and Plural for the noun. Nothing here keeps state between calls.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Names for the game's enums: keys stored in saves and upgrade IDs (the enum names), sprite-name
/// stems, display texts, and the timer and medal texts.
/// </summary>
public static class NameHelper
{
	/// <summary>
	/// The top of the armor and speed ratings; SelectTeamUI's MaxArmor and MaxSpeed sliders should
	/// use the same. 0.5 is GroundUnit.MaxArmor's default and the hero's walking pace.
	/// </summary>
	private const float MaxArmor = 0.5f;
	/// <summary>
	/// Both divisors are fixed and nonzero, so neither rating can divide by zero.
	/// </summary>
	private const float MaxSpeed = 0.5f;

	#region Keys

	/// <summary>
	/// The enum name, e.g. "HeavyKnight", as in "Units/Friend" + type.
	/// </summary>
	public static string GroundUnitTypeToString(GroundUnitType type)
	{
		// For a value that has no declared name, ToString gives its number as text, e.g. "42",
		// which StringToGroundUnitType reads back as None.
		return type.ToString();
	}

	/// <summary>
	/// Unknown names give None.
	/// </summary>
	public static GroundUnitType StringToGroundUnitType(string s)
	{
		// With a string, IsDefined matches declared names exactly, including case, so "knight" or
		// a number such as "3" gives None. Checking first also keeps Enum.Parse from throwing on
		// an unknown name. A null string makes IsDefined throw rather than return None.
		if (!Enum.IsDefined(typeof(GroundUnitType), s))
		{
			return GroundUnitType.None;
		}

		return (GroundUnitType)Enum.Parse(typeof(GroundUnitType), s);
	}

	public static string SpecialAttackTypeToString(SpecialAttackType type)
	{
		return type.ToString();
	}

	public static SpecialAttackType StringToSpecialAttackType(string s)
	{
		// Same rule as for ground units: only an exact declared name parses, and anything else
		// gives None.
		if (!Enum.IsDefined(typeof(SpecialAttackType), s))
		{
			return SpecialAttackType.None;
		}

		return (SpecialAttackType)Enum.Parse(typeof(SpecialAttackType), s);
	}

	#endregion

	#region Lists

	/// <summary>
	/// The units the player can send out, in team-screen order; not the hero, bosses or the tank.
	/// </summary>
	public static GroundUnitType[] GetFriendlyGroundUnitTypeList()
	{
		return new GroundUnitType[]
		{
			GroundUnitType.Peon,
			GroundUnitType.Knight,
			GroundUnitType.HeavyKnight,
			GroundUnitType.Pikeman,
			GroundUnitType.Grenadier,
			GroundUnitType.Gunner,
			GroundUnitType.Calvary,
			GroundUnitType.HeavyCalvary,
			GroundUnitType.Healer
		};
	}

	/// <summary>
	/// Every special attack but None, in enum order.
	/// </summary>
	public static SpecialAttackType[] GetSpecialAttackTypeList()
	{
		// The length is None's numeric value, so the list holds values 0 up to one below None. It
		// equals "every special attack but None" only while None is the last member and the
		// members before it are numbered from 0 with no gaps.
		SpecialAttackType[] list = new SpecialAttackType[(int)SpecialAttackType.None];
		for (int i = 0; i < list.Length; i++)
		{
			list[i] = (SpecialAttackType)i;
		}

		return list;
	}

	#endregion

	#region Sprites

	/// <summary>
	/// The lower-case enum name, e.g. "heavyknight" for "heavyknight_button" and
	/// "heavyknight_foe_minimap_icon"; None gives "unit_empty", the empty slot.
	/// </summary>
	public static string GroundUnitSpriteName(GroundUnitType type)
	{
		if (type == GroundUnitType.None)
		{
			return "unit_empty";
		}

		// E.g. HeavyKnight gives "heavyknight"; the enum name is used as it stands, with no other
		// mapping.
		return type.ToString().ToLower();
	}

	/// <summary>
	/// Stems for "_button" and "_select"; None gives "perk_empty", the empty slot.
	/// </summary>
	public static string SpecialAttackSpriteName(SpecialAttackType type)
	{
		// None and any type without a case here fall to the default and show the empty slot.
		switch (type)
		{
			case SpecialAttackType.Melee_Special_0: return "special_slash";
			case SpecialAttackType.Projectile_Special_0: return "special_sling";
			case SpecialAttackType.Projectile_Volley_0: return "special_arrows";
			case SpecialAttackType.Projectile_Volley_1: return "special_balloon";
			case SpecialAttackType.Currency_Fill: return "special_cash";
			case SpecialAttackType.Inspire: return "special_charge";
			case SpecialAttackType.Nuke: return "special_kill";
			case SpecialAttackType.Swarm: return "special_toddler";
			case SpecialAttackType.Castle_Heal: return "special_tower";
			default: return "perk_empty";
		}
	}

	/// <summary>
	/// Stem for "_weather_icon_small"; no weather is "clear".
	/// </summary>
	public static string LevelAtmosphereSpriteName(LevelAtmosphere atmosphere)
	{
		if (atmosphere == LevelAtmosphere.None)
		{
			return "clear";
		}

		// E.g. a member named Rain would give "rain"; only None is mapped to another name.
		return atmosphere.ToString().ToLower();
	}

	public static string LevelSettingSpriteName(LevelSetting setting)
	{
		return setting.ToString().ToLower();
	}

	#endregion

	#region Display texts

	public static string FriendGroundUnitDisplayName(GroundUnitType type)
	{
		// Covers the hero, the bosses and the tank as well as the team-screen units; any other
		// value gives an empty string.
		switch (type)
		{
			case GroundUnitType.Player: return "Hero";
			case GroundUnitType.Gunner: return "Gunner";
			case GroundUnitType.Grenadier: return "Grenadier";
			case GroundUnitType.Knight: return "Knight";
			case GroundUnitType.HeavyKnight: return "Heavy Knight";
			case GroundUnitType.Peon: return "Peon";
			case GroundUnitType.Calvary: return "Cavalry";
			case GroundUnitType.Pikeman: return "Pikeman";
			case GroundUnitType.Healer: return "Healer";
			case GroundUnitType.HeavyCalvary: return "Heavy Cavalry";
			case GroundUnitType.Boss0:
			case GroundUnitType.Boss1:
			case GroundUnitType.Boss2:
			case GroundUnitType.Boss3: return "Boss";
			case GroundUnitType.Tank: return "Tank";
			default: return string.Empty;
		}
	}

	public static string FriendGroundUnitShortDescription(GroundUnitType type)
	{
		switch (type)
		{
			case GroundUnitType.Player: return "Leads the charge";
			case GroundUnitType.Gunner: return "Shoots from a distance";
			case GroundUnitType.Grenadier: return "Lobs bombs that splash";
			case GroundUnitType.Knight: return "Fights up close";
			case GroundUnitType.HeavyKnight: return "Armored and tough";
			case GroundUnitType.Peon: return "Cheap and quick to send";
			case GroundUnitType.Calvary: return "Fast charger";
			case GroundUnitType.Pikeman: return "Long reach with a pike";
			case GroundUnitType.Healer: return "Heals friends nearby";
			case GroundUnitType.HeavyCalvary: return "Fast, armored charger";
			case GroundUnitType.Boss0:
			case GroundUnitType.Boss1:
			case GroundUnitType.Boss2:
			case GroundUnitType.Boss3: return "Leads the bullies";
			case GroundUnitType.Tank: return "A rolling fort full of bullies";
			default: return string.Empty;
		}
	}

	public static string SpecialAttackDisplayName(SpecialAttackType type)
	{
		switch (type)
		{
			case SpecialAttackType.Melee_Special_0: return "Power Slash";
			case SpecialAttackType.Projectile_Special_0: return "Slingshot";
			case SpecialAttackType.Projectile_Volley_0: return "Arrow Volley";
			case SpecialAttackType.Projectile_Volley_1: return "Water Balloons";
			case SpecialAttackType.Currency_Fill: return "Lemonade Rush";
			case SpecialAttackType.Inspire: return "Inspire";
			case SpecialAttackType.Nuke: return "Nuke";
			case SpecialAttackType.Swarm: return "Toddler Swarm";
			case SpecialAttackType.Castle_Heal: return "Treehouse Repair";
			default: return string.Empty;
		}
	}

	public static string SpecialAttackShortDescription(SpecialAttackType type)
	{
		switch (type)
		{
			case SpecialAttackType.Melee_Special_0: return "One mighty swing";
			case SpecialAttackType.Projectile_Special_0: return "A string of stinging shots";
			case SpecialAttackType.Projectile_Volley_0: return "Arrows from the sky";
			case SpecialAttackType.Projectile_Volley_1: return "Soak them all";
			case SpecialAttackType.Currency_Fill: return "Lemonade flows faster";
			case SpecialAttackType.Inspire: return "Rally your team";
			case SpecialAttackType.Nuke: return "Clear the field";
			case SpecialAttackType.Swarm: return "Here come the toddlers";
			case SpecialAttackType.Castle_Heal: return "Fix the treehouse";
			default: return string.Empty;
		}
	}

	public static string SpecialAttackLongDescription(SpecialAttackType type)
	{
		switch (type)
		{
			case SpecialAttackType.Melee_Special_0: return "The hero swings hard at the bully in front, hitting the ones beside it too.";
			case SpecialAttackType.Projectile_Special_0: return "The hero fires a string of slingshot shots that hurt and slow the first bully each one hits. Upgrades add more shots.";
			case SpecialAttackType.Projectile_Volley_0: return "Arrows rain down just ahead of the hero, hitting every bully there.";
			case SpecialAttackType.Projectile_Volley_1: return "Water balloons burst just ahead of the hero, hurting every bully there and slowing them down.";
			case SpecialAttackType.Currency_Fill: return "For 10 seconds lemonade fills twice as fast, or faster with upgrades.";
			case SpecialAttackType.Inspire: return "Every unit on your team fights harder for a minute, and shakes off being slowed.";
			case SpecialAttackType.Nuke: return "A big blast goes off next to the hero and knocks out every unit close by, friend or foe.";
			case SpecialAttackType.Swarm: return "A swarm of toddlers runs from your side and rams into bullies and the enemy fort until it is worn out.";
			case SpecialAttackType.Castle_Heal: return "Your treehouse goes straight back to full health.";
			default: return string.Empty;
		}
	}

	/// <summary>
	/// Rates armor against MaxArmor: None, Light, Medium or Heavy.
	/// </summary>
	public static string ArmorToFriendlyName(float armor)
	{
		// E.g. armor 0.2 gives a ratio of 0.4, above 1/3 and at most 2/3, so "Medium". Each upper
		// bound is inclusive: exactly 0.5/3 is "Light". Zero or negative armor is "None", and
		// anything above MaxArmor is still "Heavy".
		float ratio = armor / MaxArmor;

		if (ratio <= 0f)
		{
			return "None";
		}
		if (ratio <= 1f / 3f)
		{
			return "Light";
		}
		if (ratio <= 2f / 3f)
		{
			return "Medium";
		}
		return "Heavy";
	}

	/// <summary>
	/// Rates walking speed against MaxSpeed: Slow, Average, Fast or Very Fast.
	/// </summary>
	public static string SpeedToFriendlyName(float speed)
	{
		// E.g. speed 0.3 gives a ratio of 0.6, so "Fast"; 0.125 gives exactly 0.25, which is still
		// "Slow" because each bound is inclusive. Speeds above MaxSpeed are "Very Fast".
		float ratio = speed / MaxSpeed;

		if (ratio <= 0.25f)
		{
			return "Slow";
		}
		if (ratio <= 0.5f)
		{
			return "Average";
		}
		if (ratio <= 0.75f)
		{
			return "Fast";
		}
		return "Very Fast";
	}

	#endregion

	#region Time

	/// <summary>
	/// Whole seconds as "m:ss", e.g. 75.6 gives "1:15"; below zero counts as zero.
	/// </summary>
	public static string FormatTime(float seconds)
	{
		// Flooring first truncates toward minus infinity, so -0.5 becomes -1 and is then clamped
		// to 0. Minutes are never folded into hours: 3600 gives "60:00".
		int total = (int)Mathf.Floor(seconds);
		if (total < 0)
		{
			total = 0;
		}

		// The "00" format pads the seconds to two digits, so 65 gives "1:05".
		return (total / 60) + ":" + (total % 60).ToString("00");
	}

	/// <summary>
	/// Reads "m:ss" (or plain seconds) back; text that is neither gives 0.
	/// </summary>
	public static float UnformatTime(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0f;
		}

		// E.g. "1:15" gives 75 and "75" gives 75. Text with three parts, such as "1:15:00", or a
		// fraction, such as "1.5", gives 0. The seconds part has no range check, so "1:75" gives
		// 135.
		string[] parts = text.Split(':');
		int minutes = 0;
		int seconds = 0;

		if (parts.Length == 2 && int.TryParse(parts[0], out minutes) && int.TryParse(parts[1], out seconds))
		{
			return minutes * 60 + seconds;
		}
		if (parts.Length == 1 && int.TryParse(parts[0], out seconds))
		{
			return seconds;
		}
		return 0f;
	}

	#endregion

	#region Medals

	/// <summary>
	/// The task for medal 0 (win), 1 (finish within TimeTarget) or 2 (the level's special
	/// achievement), phrased to match how ResultScreen.MedalEarned checks it.
	/// </summary>
	public static string AchievementTitle(int index, LevelConfig levelConfig)
	{
		if (index == 0)
		{
			return "Win the level";
		}
		if (index == 1)
		{
			return "Finish within " + FormatTime(levelConfig.TimeTarget);
		}
		if (index != 2)
		{
			return string.Empty;
		}

		// Counts shown in the text drop the fraction of SpecialAchievement_Value: 12.7 reads as
		// 12. Only the DamagePlayer text prints the full value.
		LevelSpecialAchievementModifier modifier = levelConfig.SpecialAchievement_Modifier;
		int count = (int)levelConfig.SpecialAchievement_Value;
		bool any = levelConfig.SpecialAchievement_Conditional == LevelSpecialAchievementConditional.Any;
		string unitName = FriendGroundUnitDisplayName(levelConfig.SpecialAchievement_GroundUnitType);

		switch (levelConfig.SpecialAchievement_Type)
		{
			case LevelSpecialAchievementType.Score:
				// Score is the one task where MoreThan is strict.
				return "Score " + Compare(modifier, count.ToString(), "less than", "more than");
			case LevelSpecialAchievementType.Lose:
				// E.g. LessThan, value 3, unit type Knight, not Any: "Lose fewer than 3 Knight
				// units". With Any the unit name and its space are left out: "Lose fewer than 3
				// units".
				return "Lose " + Compare(modifier, count.ToString(), "fewer than", "at least") + " " + (any ? string.Empty : unitName + " ") + Plural("unit", count);
			case LevelSpecialAchievementType.Defeat:
				return "Defeat " + Compare(modifier, count.ToString(), "fewer than", "at least") + " " + (any ? string.Empty : unitName + " ") + Plural("bully", count);
			case LevelSpecialAchievementType.Recruit:
				return "Send out " + Compare(modifier, count.ToString(), "fewer than", "at least") + " " + (any ? string.Empty : unitName + " ") + Plural("unit", count);
			case LevelSpecialAchievementType.UseSpecialAttacks:
				if (any)
				{
					return "Use " + Compare(modifier, count.ToString(), "fewer than", "at least") + " " + Plural("perk", count);
				}
				// Naming one attack puts "time" after the count: MoreThan, value 2, Inspire gives
				// "Use Inspire at least 2 times".
				return "Use " + SpecialAttackDisplayName(levelConfig.SpecialAchievement_SpecialAttackType) + " " + Compare(modifier, count.ToString(), "fewer than", "at least") + " " + Plural("time", count);
			case LevelSpecialAchievementType.DamagePlayer:
				// The invariant culture always writes a point as the decimal separator, e.g. 2.5
				// stays "2.5" whatever the device's culture. No noun follows, so Plural is not
				// needed.
				return "Hero takes " + Compare(modifier, levelConfig.SpecialAchievement_Value.ToString(CultureInfo.InvariantCulture), "less than", "at least") + " damage";
			default:
				return "No bonus task";
		}
	}

	private static string Compare(LevelSpecialAchievementModifier modifier, string value, string less, string more)
	{
		// Any modifier other than these three gives the bare value, e.g. "Score 500".
		switch (modifier)
		{
			case LevelSpecialAchievementModifier.LessThan: return less + " " + value;
			case LevelSpecialAchievementModifier.MoreThan: return more + " " + value;
			case LevelSpecialAchievementModifier.Exactly: return "exactly " + value;
			default: return value;
		}
	}

	private static string Plural(string word, int count)
	{
		if (count == 1)
		{
			return word;
		}

		// Only a count of exactly 1 keeps the singular, so 0 gives "units". A final "y" becomes
		// "ies" ("bully" to "bullies"), and every other word just gains "s".
		return word.EndsWith("y") ? word.Substring(0, word.Length - 1) + "ies" : word + "s";
	}

	#endregion
}
