/*
 * Fills a level-info popup for the active save's current level. Show starts the _Initialize
 * coroutine and then runs the shared MenuScreen item animations. The coroutine dims the overlay
 * and instantiates that level's LevelConfig prefab. After waiting one frame it writes the title,
 * unit count, difficulty, strongest unit level, the three medal rows, the level icon and
 * character, the high score, the time of day and the weather into the serialized NGUI widgets. The
 * config copy lives until the end of the coroutine and is destroyed there, and Hide fades the
 * overlay back out.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectPopup : MenuScreen
{
	public UILabel TitleLabel;
	public UILabel SubTitleLabel;
	public UILabel BulliesLabel;
	public UILabel BulliesLevelLabel;
	public UILabel HighScoreLabel;
	public UISprite InfinitySprite;
	
	public UISprite MedalSprite;
	public UISprite PlayerSprite;
	
	public UISprite Medal0;
	public UISprite Medal1;
	public UISprite Medal2;

	public UISprite AchievementMedal0;
	public UISprite AchievementMedal1;
	public UISprite AchievementMedal2;
	
	public UILabel AchievementLabel0;
	public UILabel AchievementLabel1;
	public UILabel AchievementLabel2;
	
	public UISprite AchievementBar0;
	public UISprite AchievementBar1;
	public UISprite AchievementBar2;
	
	public UILabel AchievementRewardLabel0;
	public UILabel AchievementRewardLabel1;
	public UILabel AchievementRewardLabel2;
		
	public UISprite TimeOfDaySprite;
	public UILabel TimeOfDayLabel;
	public UILabel TimeOfDayValueLabel;
	public UISprite WeatherSprite;
	public UILabel WeatherLabel;
	public UILabel WeatherValueLabel;
	
	public UISlider DifficultySlider;
	public UISprite Overlay;
		
	/// <summary>
	/// StartCoroutine runs _Initialize up to its first yield immediately, so the overlay fade and
	/// the config load happen before base.Show is called; the widget contents are written on the
	/// next frame.
	/// </summary>
	public override float Show(GameSaveContainer gameSaveContainer)
	{
		StartCoroutine(_Initialize(gameSaveContainer));
		return base.Show(gameSaveContainer);
	}
	
	private IEnumerator _Initialize(GameSaveContainer gameSaveContainer)
	{
		// Fades the overlay to 0.6 alpha over half a second; Hide fades it back to 0 over the same
		// duration.
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0.6f);
		
		string Campaign = gameSaveContainer.ActiveSave().CurrentCampaign;
		string Level = gameSaveContainer.ActiveSave().CurrentLevel;
		// The numeric level ID keys the config prefab path, the medal and high score lookups and
		// the icon choice below; ID 13 loads "Config/Levels/Level13".
		int LevelID = GameSave.GetLevelIDFromCampaignAndLevel(Campaign, Level);
		
		//Load LevelConfig
		GameObject g = Instantiate(Resources.Load("Config/Levels/Level" + LevelID)) as GameObject;
		// The instantiated copy is read for the whole coroutine and is only destroyed at its end.
		LevelConfig levelConfig = g.GetComponent<LevelConfig>();
		
		// Yields one frame, so everything below is written on the frame after Show was called.
		yield return 0;
		
		TitleLabel.text = levelConfig.Title.ToUpper();
		SubTitleLabel.text = levelConfig.SubTitle.ToUpper();
		// Fixed-length levels show their unit count and hide the infinity sprite; looping levels
		// blank the count and show the infinity sprite instead.
		if(!levelConfig.Looping)
		{
			// Counts above 99 drop the "x " prefix: 120 units shows "120", while 12 units shows "x
			// 12".
			if(levelConfig.Units.Length > 99)
			{
				BulliesLabel.text = string.Empty + levelConfig.Units.Length;
			}
			else
			{
				BulliesLabel.text = "x " + levelConfig.Units.Length;
			}
			InfinitySprite.alpha = 0.0f;
		}
		else
		{
			BulliesLabel.text = string.Empty;
			InfinitySprite.alpha = 1.0f;
		}
		
		// The slider takes the config's Difficulty value as is, with no scaling.
		DifficultySlider.sliderValue = levelConfig.Difficulty;
		
		// This loop keeps the highest unit level, starting from 0, so a level
		// with no units reads "Level 0".
		int maxUnitLevel = 0;
		foreach(LevelConfig._Unit u in levelConfig.Units)
		{ if(u.Level > maxUnitLevel) { maxUnitLevel = u.Level; } }
		BulliesLevelLabel.text = "Level " + maxUnitLevel;
		
		// All three small medals start hidden and are turned on below only for medals the save
		// holds, so a reused popup shows none left over from another level.
		Medal0.alpha = 0.0f;
		Medal1.alpha = 0.0f;
		Medal2.alpha = 0.0f;
		
		// Reward amounts are shown whether or not the medal has been earned.
		AchievementRewardLabel0.text = string.Empty + levelConfig.MedalRewardValue0;
		AchievementRewardLabel1.text = string.Empty + levelConfig.MedalRewardValue1;
		AchievementRewardLabel2.text = string.Empty + levelConfig.MedalRewardValue2;
		
		// medalCount ends between 0 and 3 and picks the level icon and character further down.
		int medalCount = 0;
		// Each medal slot follows the same pattern. An earned medal shows its small medal, the
		// full reward icon and the "_on" bar, and darkens its caption to 0.39 grey. An unearned
		// one uses the "_Off" icon, the "_off" bar and a lighter 0.7 grey. A reward type that is
		// neither Marble nor MegaMarble leaves the icon's sprite name as it was.
		if(gameSaveContainer.ActiveSave().HasMedal(LevelID, 0))
		{
			Medal0.alpha = 1.0f;
			if(levelConfig.MedalRewardType0 == MedalRewardType.Marble)
			{
				AchievementMedal0.spriteName = "LevelCalendar_Popup_Marbles";
			}
			else if(levelConfig.MedalRewardType0 == MedalRewardType.MegaMarble)
			{
				AchievementMedal0.spriteName = "LevelCalendar_Popup_MegaMarbles";
			}
			// MakePixelPerfect sizes the widget to the sprite just chosen.
			AchievementMedal0.MakePixelPerfect();
			AchievementBar0.spriteName = "AchievementBar0_on";
			AchievementLabel0.color = new Color(0.39f, 0.39f, 0.39f, 1.0f);
			medalCount++;
		}
		else
		{
			if(levelConfig.MedalRewardType0 == MedalRewardType.Marble)
			{
				AchievementMedal0.spriteName = "LevelCalendar_Popup_Marbles_Off";
			}
			else if(levelConfig.MedalRewardType0 == MedalRewardType.MegaMarble)
			{
				AchievementMedal0.spriteName = "LevelCalendar_Popup_MegaMarbles_Off";
			}
			AchievementMedal0.MakePixelPerfect();
			AchievementBar0.spriteName = "AchievementBar0_off";
			AchievementLabel0.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		}
		
		// Slot 1 uses the same earned and unearned handling as slot 0.
		if(gameSaveContainer.ActiveSave().HasMedal(LevelID, 1))
		{
			Medal1.alpha = 1.0f;
			if(levelConfig.MedalRewardType1 == MedalRewardType.Marble)
			{
				AchievementMedal1.spriteName = "LevelCalendar_Popup_Marbles";
			}
			else if(levelConfig.MedalRewardType1 == MedalRewardType.MegaMarble)
			{
				AchievementMedal1.spriteName = "LevelCalendar_Popup_MegaMarbles";
			}
			AchievementMedal1.MakePixelPerfect();
			AchievementBar1.spriteName = "AchievementBar1_on";
			AchievementLabel1.color = new Color(0.39f, 0.39f, 0.39f, 1.0f);
			medalCount++;
		}
		else
		{
			if(levelConfig.MedalRewardType1 == MedalRewardType.Marble)
			{
				AchievementMedal1.spriteName = "LevelCalendar_Popup_Marbles_Off";
			}
			else if(levelConfig.MedalRewardType1 == MedalRewardType.MegaMarble)
			{
				AchievementMedal1.spriteName = "LevelCalendar_Popup_MegaMarbles_Off";
			}
			AchievementMedal1.MakePixelPerfect();
			AchievementBar1.spriteName = "AchievementBar1_off";
			AchievementLabel1.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		}
		
		// Slot 2 uses the same earned and unearned handling as slot 0.
		if(gameSaveContainer.ActiveSave().HasMedal(LevelID, 2))
		{
			Medal2.alpha = 1.0f;
			if(levelConfig.MedalRewardType2 == MedalRewardType.Marble)
			{
				AchievementMedal2.spriteName = "LevelCalendar_Popup_Marbles";
			}
			else if(levelConfig.MedalRewardType2 == MedalRewardType.MegaMarble)
			{
				AchievementMedal2.spriteName = "LevelCalendar_Popup_MegaMarbles";
			}
			AchievementMedal2.MakePixelPerfect();
			AchievementBar2.spriteName = "AchievementBar2_on";
			AchievementLabel2.color = new Color(0.39f, 0.39f, 0.39f, 1.0f);
			medalCount++;
		}
		else
		{
			if(levelConfig.MedalRewardType2 == MedalRewardType.Marble)
			{
				AchievementMedal2.spriteName = "LevelCalendar_Popup_Marbles_Off";
			}
			else if(levelConfig.MedalRewardType2 == MedalRewardType.MegaMarble)
			{
				AchievementMedal2.spriteName = "LevelCalendar_Popup_MegaMarbles_Off";
			}
			AchievementMedal2.MakePixelPerfect();
			AchievementBar2.spriteName = "AchievementBar2_off";
			AchievementLabel2.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		}
		
		// Level IDs that leave remainder 6 when divided by 7 (6, 13, 20, ...) use the
		// "LevelIcon_0" sprites and the boss character; all others use the numbered icons and the
		// hero character.
		if(medalCount == 0)
		{
			if((LevelID % 7) == 6)
			{
				MedalSprite.spriteName = "LevelCalendar_Popup_LevelIcon_0";
				// With no medals, the character sprite is hidden on either kind of icon.
				PlayerSprite.alpha = 0;
			}
			else
			{
				MedalSprite.spriteName = "LevelCalendar_Popup_LevelIcon_1";
				PlayerSprite.alpha = 0;
			}
		}
		else
		{
			if((LevelID % 7) == 6)
			{
				MedalSprite.spriteName = "LevelCalendar_Popup_LevelIcon_0_Empty";
				PlayerSprite.spriteName = "LevelCalendar_Popup_Character_Boss2";
				PlayerSprite.MakePixelPerfect();
				
				// The position is set after MakePixelPerfect, and each character sprite has its
				// own fixed offset.
				PlayerSprite.transform.localPosition = new Vector3(-271.5f, -26f, 0.0f);
				
				PlayerSprite.alpha = 1;
			}
			else
			{
				// The icon number is medalCount + 1, so one medal gives
				// "LevelCalendar_Popup_LevelIcon_2" and three give "LevelIcon_4"; the zero-medal
				// case above uses "LevelIcon_1".
				MedalSprite.spriteName = "LevelCalendar_Popup_LevelIcon_" + (medalCount + 1);
				PlayerSprite.spriteName = "LevelCalendar_Popup_Character_Hero0";
				PlayerSprite.MakePixelPerfect();
				
				PlayerSprite.transform.localPosition = new Vector3(-297.5f, -18f, 0.0f);
				
				PlayerSprite.alpha = 1;
			}
		}
		
		// Captions come from NameHelper and are indexed 0 to 2, like the medal slots.
		AchievementLabel0.text = NameHelper.AchievementTitle(0, levelConfig);
		AchievementLabel1.text = NameHelper.AchievementTitle(1, levelConfig);
		AchievementLabel2.text = NameHelper.AchievementTitle(2, levelConfig);
		
		
		// Shows the save's high score for this level ID as a plain number.
		HighScoreLabel.text = string.Empty + gameSaveContainer.ActiveSave().GetHighScore(LevelID);
		
		if(levelConfig.Setting == LevelSetting.Day)
		{
			TimeOfDayValueLabel.text = "Day";
			TimeOfDaySprite.spriteName = "day_weather_icon";
			TimeOfDaySprite.alpha = 1;
		}
		else if(levelConfig.Setting == LevelSetting.Night)
		{
			TimeOfDayValueLabel.text = "Night";
			TimeOfDaySprite.spriteName = "night_weather_icon";
			TimeOfDaySprite.alpha = 1;
		}
		else
		{
			// For any other setting only the caption label is cleared; TimeOfDayValueLabel keeps
			// whatever text it already held.
			TimeOfDayLabel.text = string.Empty;
			TimeOfDaySprite.alpha = 0;
		}
		
		if(levelConfig.Atmosphere == LevelAtmosphere.Snow)
		{
			WeatherValueLabel.text = "Snow";
			WeatherSprite.spriteName = "snow_weather_icon";
			WeatherSprite.alpha = 1;
		}
		else if(levelConfig.Atmosphere == LevelAtmosphere.Rain)
		{
			WeatherValueLabel.text = "Rain";
			WeatherSprite.spriteName = "rain_weather_icon";
			WeatherSprite.alpha = 1;
		}
		else if(levelConfig.Atmosphere == LevelAtmosphere.Fog)
		{
			WeatherValueLabel.text = "Fog";
			WeatherSprite.spriteName = "fog_weather_icon";
			WeatherSprite.alpha = 1;
		}
		else if(levelConfig.Atmosphere == LevelAtmosphere.FallingLeaves)
		{
			WeatherValueLabel.text = "Fall";
			WeatherSprite.spriteName = "fallingleaves_weather_icon";
			WeatherSprite.alpha = 1;
		}
		else if(levelConfig.Atmosphere == LevelAtmosphere.None)
		{
			// LevelAtmosphere.None is shown as "Sunny" with the clear icon; only an atmosphere
			// outside the five listed values hides the weather row.
			WeatherValueLabel.text = "Sunny";
			WeatherSprite.spriteName = "clear_weather_icon";
			WeatherSprite.alpha = 1;
		}
		else
		{
			WeatherValueLabel.text = string.Empty;
			WeatherLabel.text = string.Empty;
			WeatherSprite.alpha = 0;
		}
		
		// Destroys the config copy instantiated at the top, now that every field has been read.
		Destroy(g);
	}

	public override float Hide()
	{
		// This fade mirrors the 0.5 s fade-in started by _Initialize.
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0.0f);
		return base.Hide();
	}
}
