/*
 * Runs the end-of-level result screen as one long coroutine. Show caches the level's scene loader
 * and save container, then starts _FinalizeGame. That coroutine waits for any tutorial or
 * notification popups, adds bonus score, unlocks the next level and upgrades, and sets up the
 * banners, medal bar and upgrade badge. It then animates the title, the score and the counters.
 * The counters are animated by _UpdateLabels, and _FinalizeGame waits for them by polling the
 * shared LabelsAreUpdating flag. Medals first earned in this run are saved and revealed, and their
 * marble rewards join the run totals before those totals are written to the save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultScreen : MonoBehaviour
{
	public MenuItemAnimator menuItemAnimator;
	public UISprite CoreSprite;
	public UISprite PlayerSprite;
	public UISprite MedalSprite;
	public UISprite VictorySprite;
	public UILabel TitleLabel;
	public UILabel ScoreLabel;
	public Transform Buttons;
	
	/// <summary>
	/// The medal arrays and the two achievement label arrays are all read with the same index while
	/// looping over MedalSprites.Length, so each one needs at least that many entries. Reward
	/// values and types exist only for indices 0 to 2.
	/// </summary>
	[Header("Medal Bar Stuff")]
	public UISprite[] MedalSprites;
	public UISprite[] AchievementBarSprites;
	public UISprite[] AchievementRewardSprites;
	public UILabel[] AchievementLabels;
	public UILabel[] AchievementRewardLabels;
	public UIImageButton ReplayButton;
	public UIImageButton NextButton;
	public UIImageButton MenuButton;
	public Transform MedalsBar;
	public UILabel TimeLabel;
	public UILabel MarblesLabel;
	public UILabel MegaMarblesLabel;
	public UILabel BulliesLabel;
	
	// Tutorial display
	public UITutorialPopup[] TutorialPopups;
	public NotificationPopup[] NotificationPopups;
	
	
	public UILabel NewUpgradesLabel;
	public UISprite NewUpgradesNotifier;
	public UISprite NewUpgradesBanner;
	
	public UISprite Overlay;
	
	/// <summary>
	/// These references are cached by Show and read again by _ButtonHit after the result sequence,
	/// so Show must run before any button press.
	/// </summary>
	SceneLoader sceneLoader;
	GameSaveContainer gameSaveContainer;
	LevelManager levelManager;
	/// <summary>
	/// Set true when _UpdateLabels starts and false when it finishes. _FinalizeGame polls it every
	/// 0.2 seconds so that it does not move on while the counters are still rolling.
	/// </summary>
	bool LabelsAreUpdating = false;
	
	/// <summary>
	/// The fields are assigned before StartCoroutine because Unity runs the coroutine body up to
	/// its first yield inside that call, and _FinalizeGame reads the gameSaveContainer field
	/// straight away in its tutorial checks.
	/// </summary>
	public void Show(LevelManager levelManager)
	{

		this.levelManager = levelManager;
	
		TitleLabel.text = levelManager.levelConfig.Title.ToUpper();
		sceneLoader = levelManager.sceneLoader;
		gameSaveContainer = levelManager.gameSaveContainer;
        StartCoroutine(_FinalizeGame(levelManager));
	}
	
	IEnumerator _FinalizeGame(LevelManager levelManager)
	{
		// Fades the overlay to 0.6 alpha over half a second. The fade runs on its own while the
		// popups below block.
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0.6f);
		// A tutorial popup appears only for particular level and unlock states. The coroutine then
		// polls every 0.1 seconds until the popup closes, so nothing else on the screen proceeds
		// while it is open.
		if(levelManager.gameSaveContainer.ActiveSave().CurrentLevel == "0" && levelManager.gameSaveContainer.ActiveSave().LastLevelUnlocked < 1 && levelManager.LevelState == LevelState.Won)
		{
			TutorialPopups[0].Show();
			while(TutorialPopups[0].IsVisible){ yield return new WaitForSeconds(0.1f); }
		}
		else if(levelManager.gameSaveContainer.ActiveSave().CurrentLevel == "5" && levelManager.gameSaveContainer.ActiveSave().LastLevelUnlocked < 6 && levelManager.LevelState == LevelState.Lost && !gameSaveContainer.ActiveSave().TeamContainsUnit(GroundUnitType.Gunner) )
		{
			TutorialPopups[4].Show();
			while(TutorialPopups[4].IsVisible){ yield return new WaitForSeconds(0.1f); }
		}
		
		foreach(var pop in NotificationPopups)
		{
			
			// This check runs before LastLevelUnlocked is increased further down, so it compares
			// the unlock count as it was before this result. A won level shows each notification
			// whose UnlocksAfterLevel equals both the current level ID and that count, one after
			// another.
			if(levelManager.gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() == pop.UnlocksAfterLevel && levelManager.gameSaveContainer.ActiveSave().LastLevelUnlocked == pop.UnlocksAfterLevel && levelManager.LevelState == LevelState.Won)
			{
				pop.Show();
				Debug.Log("Showing");
				while(pop.IsVisible)
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
		}
		
		// Show other required elements to fill out for the result screen
		float delay = menuItemAnimator.Show();
		
		yield return new WaitForSeconds(0.25f);
		
		// Calculate scoring changes and display them
		float bonusScore = 0;
		// The time bonus applies only to a won level that finished under its target. Example:
		// target 60, duration 45, 20 marbles and 2 mega marbles give 100*15 + 10*20 + 100*2 =
		// 1900.
		if(levelManager.levelDuration < levelManager.levelConfig.TimeTarget && levelManager.LevelState == LevelState.Won)
		{
			bonusScore += 100 * (levelManager.levelConfig.TimeTarget - levelManager.levelDuration);
		}
		
		bonusScore += 10 * levelManager.marblesCollected;
		bonusScore += 100 * levelManager.megaMarblesCollected;
		
		// The float bonus is truncated to an int and added only when it is positive, so the score
		// can never be lowered here.
		if(bonusScore > 0)
		{
			levelManager.score += (int)bonusScore;	
		}
		
		Debug.Log("Bonus score is " + bonusScore);
		Debug.Log("Final score is " + levelManager.score);
		
		// Load upgrades
		GameObject go = (GameObject) Instantiate(Resources.Load("Config/Upgrades/Upgrades"));
		// The upgrade configuration prefab is loaded and instantiated here, and its Upgrades
		// component is used below both for unlocking and for counting available upgrades.
		Upgrades upgrades = go.GetComponent<Upgrades>();
		
		if(levelManager.LevelState == LevelState.Won)
		{
			VictorySprite.spriteName = "GameplayResult_VictoryBanner";
			VictorySprite.MakePixelPerfect();
			CoreSprite.spriteName = "GameplayResult_Core";
			
			
			// Unlocks the next level only when it is not yet unlocked. Example: on level ID 3 with
			// LastLevelUnlocked 3, the count becomes 4, free upgrades are unlocked and flagged as
			// new, and the save is written once. Replaying the level afterwards skips this block.
			if(gameSaveContainer.ActiveSave().LastLevelUnlocked < gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() + 1)
			{
				// Adding this in as the LastLevelUnlocked wasn't increasing for started games if they didn't complete the levels
				
				gameSaveContainer.ActiveSave().LastLevelUnlocked++;
				upgrades.UnlockFreeUpgrades(gameSaveContainer);	
				upgrades.FlagNewUpgrades(gameSaveContainer);
				gameSaveContainer.Save();
			}
			
			
			PlayerSprite.spriteName = "GameplayResult_Popup_VictoryOverlay";
			PlayerSprite.MakePixelPerfect();
			// The victory and defeat overlays use different hard-coded local positions. The z
			// value is kept so that draw depth does not change.
			PlayerSprite.transform.localPosition = new Vector3(-416.5f, 11f, PlayerSprite.transform.localPosition.z);
			
			// Calculate medal key based on earned medals
			int medals = 0;
			// Counts medals that are either already saved or earned in this run, so the rank icon
			// reflects the final state before the medals are revealed. Example: one saved medal
			// plus one newly earned medal gives medals 2 and the sprite GameplayResult_RankIcon_3.
			for(int i = 0; i < 3; i++)
			{
				if(gameSaveContainer.ActiveSave().HasMedal(levelManager.LevelID, i) || MedalEarned(i, levelManager))
				{
					medals++;
				}
			}
			MedalSprite.spriteName = "GameplayResult_RankIcon_" + (1 + medals);
		}
		else
		{
			VictorySprite.spriteName = "GameplayResult_DefeatBanner";
			VictorySprite.MakePixelPerfect();
			CoreSprite.spriteName = "GameplayResult_Core_Lose";
			PlayerSprite.spriteName = "GameplayResult_Popup_LossOverlay";
			PlayerSprite.MakePixelPerfect();
			
			PlayerSprite.transform.localPosition = new Vector3(-377.5f, 24, PlayerSprite.transform.localPosition.z);
			// On a loss the overlay sprite is swapped but hidden at zero alpha.
			PlayerSprite.alpha = 0;
			
			
			// A lost level always shows the lowest rank icon, in a boss variant when the current
			// level is a boss level.
			if(gameSaveContainer.ActiveSave().CurrentLevelIsBossLevel())
			{
				MedalSprite.spriteName = "GameplayResult_RankIcon_1_Boss";
			}
			else
			{
				MedalSprite.spriteName = "GameplayResult_RankIcon_1";
			}
		}
		
		// Get newly available upgrade information
		var numUpgrades = upgrades.GetTotalAvailableUpgrades(gameSaveContainer, true);
		var numNewUpgrades = upgrades.GetTotalNewlyAvailableUpgrades(gameSaveContainer);
		
		// The badge shows the count of available upgrades. The banner is only visible when at
		// least one of them is newly available, and all three badge parts are hidden when the
		// count is zero.
		if(numUpgrades > 0)
		{
			NewUpgradesLabel.alpha = 1;
			if(numNewUpgrades > 0)
			{
				NewUpgradesBanner.alpha = 1;
			}
			else
			{
				NewUpgradesBanner.alpha = 0;	
			}
			NewUpgradesNotifier.alpha = 1;
			NewUpgradesLabel.text = numUpgrades + string.Empty;
		}
		else
		{
			NewUpgradesLabel.alpha = 0;
			NewUpgradesBanner.alpha = 0;
			NewUpgradesNotifier.alpha = 0;
		}
		
		// When the next level is still locked, for example after a loss, the Next button is
		// restyled as the calendar button and its handler tag becomes menu, so pressing it leads
		// to level select instead of advancing.
		if(gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() + 1 > gameSaveContainer.ActiveSave().LastLevelUnlocked)
		{
			NextButton.normalSprite = "GameplayResult_BTN_Calendar";
			NextButton.hoverSprite = "GameplayResult_BTN_Calendar";
			NextButton.pressedSprite = "GameplayResult_BTN_Calendar";
			NextButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "GameplayResult_BTN_Calendar"; 
			NextButton.transform.GetComponent<ResultScreenButtonHandler>().Tag = "menu";
		}
		
		// Setup medal information
		for(int i = 0; i < MedalSprites.Length; i++)
		{
			AchievementLabels[i].text = NameHelper.AchievementTitle(i, levelManager.levelConfig);
			AchievementRewardLabels[i].text = "0";
			
			if(gameSaveContainer.ActiveSave().HasMedal(levelManager.LevelID, i))
			{
				MedalSprites[i].alpha = 1;
				AchievementBarSprites[i].spriteName = "AchievementBar" + i + "_on";
				
				if(i == 0)
				{
					// Reward labels show the configured amount whether or not the medal is owned.
					// Only the sprite variant (plain or _Off) and the colours mark ownership.
					AchievementRewardLabels[i].text = string.Empty + levelManager.levelConfig.MedalRewardValue0;
					AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType0 == MedalRewardType.Marble ? "GameplayResult_Marbles" : "GameplayResult_MegaMarbles";
				}
				else if(i == 1)
				{
					AchievementRewardLabels[i].text = string.Empty + levelManager.levelConfig.MedalRewardValue1;
					AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType1 == MedalRewardType.Marble ? "GameplayResult_Marbles" : "GameplayResult_MegaMarbles";
				}
				else if(i == 2)
				{
					AchievementRewardLabels[i].text = string.Empty + levelManager.levelConfig.MedalRewardValue2;
					AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType2 == MedalRewardType.Marble ? "GameplayResult_Marbles" : "GameplayResult_MegaMarbles";
				}
				
				// Owned medals get a darker title and a white reward label. The unowned branch
				// sets only a lighter title colour and leaves the reward label colour as it was.
				AchievementLabels[i].color = new Color(0.39f, 0.39f, 0.39f, 1);
				AchievementRewardLabels[i].color = new Color(1, 1, 1, 1);
			}
			else
			{
				MedalSprites[i].alpha = 0;
				AchievementBarSprites[i].spriteName = "AchievementBar" + i + "_off";
				
				if(i == 0)
				{
					AchievementRewardLabels[i].text = string.Empty + levelManager.levelConfig.MedalRewardValue0;
					AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType0 == MedalRewardType.Marble ? "GameplayResult_Marbles_Off" : "GameplayResult_MegaMarbles_Off";
				}
				else if(i == 1)
				{
					AchievementRewardLabels[i].text = string.Empty + levelManager.levelConfig.MedalRewardValue1;
					AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType1 == MedalRewardType.Marble ? "GameplayResult_Marbles_Off" : "GameplayResult_MegaMarbles_Off";
				}
				else if(i == 2)
				{
					AchievementRewardLabels[i].text = string.Empty + levelManager.levelConfig.MedalRewardValue2;
					AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType2 == MedalRewardType.Marble ? "GameplayResult_Marbles_Off" : "GameplayResult_MegaMarbles_Off";
				}
				
				AchievementLabels[i].color = new Color(0.7f, 0.7f, 0.7f, 1);
			}
		}
		
		// The title, score and banner start invisible at twice their scale, and each stored scale
		// becomes the tween target so they shrink back into place with a slam effect.
		TitleLabel.alpha = 0;
		Vector3 TitleLabelStartScale = TitleLabel.transform.localScale;
		TitleLabel.transform.localScale = TitleLabelStartScale * 2;
		ScoreLabel.alpha = 0;
		Vector3 ScoreLabelStartScale = ScoreLabel.transform.localScale;
		ScoreLabel.transform.localScale = ScoreLabelStartScale * 2;
		
		VictorySprite.alpha = 0;
		Vector3 VictorySpriteStartScale = VictorySprite.transform.localScale;
		VictorySprite.transform.localScale = VictorySpriteStartScale * 2;
		
		yield return new WaitForSeconds(1.5f);
		
		// The title and banner tween together. The score follows 0.4 seconds later, with one slam
		// sound for each step.
		TweenScale.Begin(TitleLabel.gameObject, 0.2f, TitleLabelStartScale);
		TweenAlpha.Begin(TitleLabel.gameObject, 0.2f, 1);
		
		
		TweenScale.Begin(VictorySprite.gameObject, 0.2f, VictorySpriteStartScale);
		TweenAlpha.Begin(VictorySprite.gameObject, 0.2f, 1);

		AudioController.Play("Slam");
		yield return new WaitForSeconds(0.4f);
		AudioController.Play("Slam");
		
		TweenScale.Begin(ScoreLabel.gameObject, 0.2f, ScoreLabelStartScale);
		TweenAlpha.Begin(ScoreLabel.gameObject, 0.2f, 1);
		
		// The score and counters roll up from their current label values. The loop below waits for
		// LabelsAreUpdating to clear before the high score is compared.
		StartCoroutine(_UpdateLabels(levelManager, true));
		
		while(LabelsAreUpdating)
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		// The comparison uses the score after the bonus was added, so the bonus counts toward the
		// stored high score.
		if(levelManager.score > gameSaveContainer.ActiveSave().GetHighScore(levelManager.LevelID))
		{
			gameSaveContainer.ActiveSave().SetHighScore(levelManager.LevelID, levelManager.score);
			gameSaveContainer.Save();
		}
		
		yield return new WaitForSeconds(0.5f);
		
		if(levelManager.LevelState == LevelState.Won)
		{	
			for(int i = 0; i < MedalSprites.Length; i++)
			{
				// Only medals that are earned now but not yet saved are revealed. Each one is
				// saved immediately, so an interrupted sequence still keeps the medals already
				// shown.
				if(!gameSaveContainer.ActiveSave().HasMedal(levelManager.LevelID, i) && MedalEarned(i, levelManager))
				{
					gameSaveContainer.ActiveSave().AddMedal(levelManager.LevelID, i);
					gameSaveContainer.Save();
					
					Vector3 medalSpriteStartScale = MedalSprites[i].transform.localScale;
					// The medal starts at eight times its size and tweens down while fading in
					// over 0.2 seconds.
					MedalSprites[i].transform.localScale = medalSpriteStartScale * 8;
					
					TweenScale.Begin(MedalSprites[i].gameObject, 0.2f, medalSpriteStartScale);
					TweenAlpha.Begin(MedalSprites[i].gameObject, 0.2f, 1);
					
					AudioController.Play("Slam");
					
					yield return new WaitForSeconds(0.3f);
					
					AudioController.Play("PartyHorn");
					
					AchievementBarSprites[i].spriteName = "AchievementBar" + i + "_on";
					AchievementLabels[i].color = new Color(0.39f, 0.39f, 0.39f, 1);
					AchievementRewardLabels[i].color = new Color(1, 1, 1, 1);
					
					// A copy of the reward label flies to the matching counter label over one
					// second and is destroyed after half a second. The reward amount is added to
					// the run totals so that the following _UpdateLabels call counts the counter
					// up to the new total.
					GameObject labelClone = (GameObject) Instantiate(AchievementRewardLabels[i].gameObject);
					
					if(i == 0)
					{
						AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType0 == MedalRewardType.Marble ? "GameplayResult_Marbles" : "GameplayResult_MegaMarbles";		
						
						if(levelManager.levelConfig.MedalRewardType0 == MedalRewardType.Marble)
						{
							iTween.MoveTo(labelClone, MarblesLabel.transform.position, 1);
							levelManager.marblesCollected += levelManager.levelConfig.MedalRewardValue0;
						}
						else if(levelManager.levelConfig.MedalRewardType0 == MedalRewardType.MegaMarble)
						{
							iTween.MoveTo(labelClone, MegaMarblesLabel.transform.position, 1);
							levelManager.megaMarblesCollected += levelManager.levelConfig.MedalRewardValue0;
						}
					}
					else if(i == 1)
					{						
						AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType1 == MedalRewardType.Marble ? "GameplayResult_Marbles" : "GameplayResult_MegaMarbles";
						
						if(levelManager.levelConfig.MedalRewardType1 == MedalRewardType.Marble)
						{
							iTween.MoveTo(labelClone, MarblesLabel.transform.position, 1);
							levelManager.marblesCollected += levelManager.levelConfig.MedalRewardValue1;
						}
						else if(levelManager.levelConfig.MedalRewardType1 == MedalRewardType.MegaMarble)
						{
							iTween.MoveTo(labelClone, MegaMarblesLabel.transform.position, 1);
							levelManager.megaMarblesCollected += levelManager.levelConfig.MedalRewardValue1;
						}
					}
					else if(i == 2)
					{
						AchievementRewardSprites[i].spriteName = levelManager.levelConfig.MedalRewardType2 == MedalRewardType.Marble ? "GameplayResult_Marbles" : "GameplayResult_MegaMarbles";
						
						if(levelManager.levelConfig.MedalRewardType2 == MedalRewardType.Marble)
						{
							iTween.MoveTo(labelClone, MarblesLabel.transform.position, 1);
							levelManager.marblesCollected += levelManager.levelConfig.MedalRewardValue2;
						}
						else if(levelManager.levelConfig.MedalRewardType2 == MedalRewardType.MegaMarble)
						{
							iTween.MoveTo(labelClone, MegaMarblesLabel.transform.position, 1);
							levelManager.megaMarblesCollected += levelManager.levelConfig.MedalRewardValue2;
						}
					}
					
					yield return new WaitForSeconds(0.5f);
					
					Destroy(labelClone);
					// With DoScore false only the counters animate, starting from the values
					// already shown. Example: a 50 marble reward on 20 collected rolls the marble
					// label from 20 to 70.
					StartCoroutine(_UpdateLabels(levelManager, false));
					
					while(LabelsAreUpdating)
					{
						yield return new WaitForSeconds(0.2f);
					}
					
					yield return new WaitForSeconds(0.75f);
				}
			}
		}
		
		// The string flag in PlayerPrefs makes this call happen at most once per device, on the
		// first won level.
		if(PlayerPrefs.GetString("AtLeastOneLevelComplete") != "true" && levelManager.LevelState == LevelState.Won)
		{
			GiftizBinding.missionComplete();
			PlayerPrefs.SetString("AtLeastOneLevelComplete", "true");
		}
		
		// The run totals, which now include any medal rewards, are added to the save's currency.
		// This happens for lost levels too.
		gameSaveContainer.ActiveSave().Marbles += levelManager.marblesCollected;
		gameSaveContainer.ActiveSave().MegaMarbles += levelManager.megaMarblesCollected;
		gameSaveContainer.Save();
		// Sets the time label to the exact duration after the counting animation.
		TimeLabel.text = NameHelper.FormatTime(levelManager.levelDuration);
		AudioController.Play("Swing");
		
		// Custom handling to support tutorial
		if(levelManager.gameSaveContainer.ActiveSave().CurrentLevel == "0" && levelManager.gameSaveContainer.ActiveSave().LastLevelUnlocked <= 1)
		{
			if(levelManager.LevelState == LevelState.Lost)
			{
				Destroy(NextButton.gameObject);
				Destroy(MenuButton.gameObject);
				TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);
				yield return new WaitForSeconds(0.5f);
				TutorialPopups[3].Show();
			}
			else
			{
				Destroy(ReplayButton.gameObject);
				Destroy(MenuButton.gameObject);
				TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);	
				yield return new WaitForSeconds(0.5f);
				TutorialPopups[1].Show();
			}
		}
		else if(levelManager.gameSaveContainer.ActiveSave().CurrentLevel == "1" && levelManager.gameSaveContainer.ActiveSave().LastLevelUnlocked <= 2 && !gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Sword0"))
		{
			if(levelManager.LevelState == LevelState.Lost)
			{
				Destroy(NextButton.gameObject);
				Destroy(MenuButton.gameObject);
				TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);	
				yield return new WaitForSeconds(0.5f);
				TutorialPopups[3].Show();
			}
			else
			{
				Destroy(NextButton.gameObject);
				Destroy(ReplayButton.gameObject);
				TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);	
				yield return new WaitForSeconds(0.5f);
				TutorialPopups[2].Show();
			}	
		}
		else if(levelManager.gameSaveContainer.ActiveSave().CurrentLevel == "4" && levelManager.gameSaveContainer.ActiveSave().LastLevelUnlocked <= 5)
		{
			if(levelManager.LevelState == LevelState.Lost)
			{
				TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				Destroy(NextButton.gameObject);
				Destroy(ReplayButton.gameObject);
				TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);
				yield return new WaitForSeconds(0.5f);
				TutorialPopups[5].Show();
			}			
		}
		else
		{
			// Normal case: slide the button row to its local origin over half a second.
			TweenPosition.Begin(Buttons.gameObject, 0.5f, Vector3.zero);	
			yield return new WaitForSeconds(0.5f);
		}	
	}
	
	public void Hide()
	{
		menuItemAnimator.Hide();
	}
	
	void Update()
	{
		
	}
	
	/// <summary>
	/// Runs the hide animation first, waits one second, and then branches on the tag. An
	/// unrecognised tag only hides the screen.
	/// </summary>
	public void ButtonHit(string Tag)
	{
		StartCoroutine(_ButtonHit(Tag));
	}
	
	IEnumerator _ButtonHit(string Tag)
	{
		Hide();
		yield return new WaitForSeconds(1.0f);
		
		if(Tag == "replay")
		{
			// Each load is guarded so that nothing is loaded when no scene loader was cached by
			// Show.
			if(sceneLoader){
				sceneLoader.LoadScene("LevelScene");
			}	
		}
		else if(Tag == "next")
		{
			// Finishing the final level with a win sends the player to credits, with landing
			// recorded as the previous menu. On a loss only LastMenu is changed before the menu
			// scene loads.
			if( levelManager.LevelID == GameSave.LastLevel)
			{
				if(levelManager.LevelState == LevelState.Won)
				{
					MenuManager.LastMenu = "LandingScreen";
					MenuManager.CurrentMenu = "CreditsScreen";
				}
				else
				{
					MenuManager.LastMenu = "LevelSelectScreen";
				}
				
				if(sceneLoader){
					sceneLoader.LoadScene("Menu");
				}	
			}
			else if(gameSaveContainer.ActiveSave().IsCurrentLevelCampaignFinalLevel())
			{
				MenuManager.CurrentMenu = "CampaignSelectScreen";
				
				if(sceneLoader){
					sceneLoader.LoadScene("Menu");
				}
			}
			else
			{
				// CurrentLevel is stored as a decimal string, so it is parsed, increased and
				// written back. For example "3" becomes "4". The save is written before the menu
				// scene loads.
				gameSaveContainer.ActiveSave().CurrentLevel = string.Empty + (int.Parse(gameSaveContainer.ActiveSave().CurrentLevel) + 1);
				gameSaveContainer.Save();
				MenuManager.CurrentMenu = "LevelSelectScreen";
				if(sceneLoader){
					sceneLoader.LoadScene("Menu");
				}	
			}
			
			// Every next path ends here, so the ad is requested after the scene load starts unless
			// the purchase flag is the string true.
			if(PlayerPrefs.GetString("DidPurchaseIAP") != "true")
			{
				AdBuddizBinding.showAd();
			}
		}
		else if(Tag == "menu")
		{
			MenuManager.CurrentMenu = "LevelSelectScreen";
			if(sceneLoader){
				sceneLoader.LoadScene("Menu");
			}	
		}
		else if(Tag == "upgrades")
		{
			MenuManager.LastMenu = "LevelSelectScreen";
			MenuManager.CurrentMenu = "UpgradeScreen";
			if(sceneLoader){
				sceneLoader.LoadScene("Menu");
			}
		}
	}

	/// <summary>
	/// Medal 0 requires a win. Medal 1 requires a duration at or under the time target. Medal 2
	/// checks the level's special achievement. Any combination not matched falls through to false.
	/// </summary>
	bool MedalEarned(int medal, LevelManager levelManager)
	{
		if(medal == 0 && levelManager.LevelState == LevelState.Won)
		{
			return true; // do not need to check anything, if you won the level
		}
		else if(medal == 1 && levelManager.levelDuration <= levelManager.levelConfig.TimeTarget)
		{
			return true;
		}
		else if(medal == 2)
		{
			// The score type compares the final score with the configured value truncated to an
			// int. Exactly needs equality, LessThan is strict and MoreThan is strict.
			if(levelManager.levelConfig.SpecialAchievement_Type == LevelSpecialAchievementType.Score)
			{
				if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.Exactly)
				{
					// Score must be exactly equal to the numerical value
					return levelManager.score == (int)levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.LessThan)
				{
					return levelManager.score < (int)levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.MoreThan)
				{
					return levelManager.score > (int)levelManager.levelConfig.SpecialAchievement_Value;
				}
			}
			else if(levelManager.levelConfig.SpecialAchievement_Type == LevelSpecialAchievementType.Lose)
			{
				// Every tracked entry counts when the conditional is Any. Otherwise only entries
				// equal to the configured unit type's enum name count. Example: entries Gunner, X,
				// Gunner with type Gunner give 2, and with MoreThan and value 2 this returns true,
				// since the count comparisons use >=.
				int count = 0;
				string[] lostUnits = levelManager.GetStatTracking(LevelStatTrackingKey.LostUnits);
				foreach(var item in lostUnits)
				{
					if(levelManager.levelConfig.SpecialAchievement_Conditional == LevelSpecialAchievementConditional.Any)
					{
						count++;	
					}
					else if(item == string.Empty + levelManager.levelConfig.SpecialAchievement_GroundUnitType)
					{
						count++;
					}
				}
				
				if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.Exactly)
				{
					return count == (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.LessThan)
				{
					return count < (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.MoreThan)
				{
					return count >= (int) levelManager.levelConfig.SpecialAchievement_Value;	
				}
			}
			else if(levelManager.levelConfig.SpecialAchievement_Type == LevelSpecialAchievementType.Defeat)
			{
				int count = 0;
				// The Defeat type counts killed enemy entries, using the same rules as the Lose
				// branch above.
				string[] killedUnits = levelManager.GetStatTracking(LevelStatTrackingKey.KilledEnemyUnits);
				foreach(var item in killedUnits)
				{
					if(levelManager.levelConfig.SpecialAchievement_Conditional == LevelSpecialAchievementConditional.Any)
					{
						count++;	
					}
					else if(item == string.Empty + levelManager.levelConfig.SpecialAchievement_GroundUnitType)
					{
						count++;
					}
				}
				
				if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.Exactly)
				{
					return count == (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.LessThan)
				{
					return count < (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.MoreThan)
				{
					return count >= (int) levelManager.levelConfig.SpecialAchievement_Value;	
				}
			}
			else if(levelManager.levelConfig.SpecialAchievement_Type == LevelSpecialAchievementType.Recruit)
			{
				int count = 0;
				// The Recruit type counts spawned unit entries, using the same rules.
				string[] spawnedUnits = levelManager.GetStatTracking(LevelStatTrackingKey.SpawnedUnits);
				foreach(var item in spawnedUnits)
				{
					if(levelManager.levelConfig.SpecialAchievement_Conditional == LevelSpecialAchievementConditional.Any)
					{
						count++;	
					}
					else if(item == string.Empty + levelManager.levelConfig.SpecialAchievement_GroundUnitType)
					{
						count++;
					}
				}
				
				if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.Exactly)
				{
					return count == (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.LessThan)
				{
					return count < (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.MoreThan)
				{
					return count >= (int) levelManager.levelConfig.SpecialAchievement_Value;	
				}
			}
			else if(levelManager.levelConfig.SpecialAchievement_Type == LevelSpecialAchievementType.UseSpecialAttacks)
			{
				int count = 0;
				string[] specialAttacksPerformed = levelManager.GetStatTracking(LevelStatTrackingKey.SpecialAttacksPerformed);
				foreach(var item in specialAttacksPerformed)
				{
					if(levelManager.levelConfig.SpecialAchievement_Conditional == LevelSpecialAchievementConditional.Any)
					{
						count++;	
					}
					else if(item == string.Empty + levelManager.levelConfig.SpecialAchievement_SpecialAttackType)
					{
						count++;
					}
				}
				
				if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.Exactly)
				{
					return count == (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.LessThan)
				{
					return count < (int) levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.MoreThan)
				{
					return count >= (int) levelManager.levelConfig.SpecialAchievement_Value;	
				}
			}
			else if(levelManager.levelConfig.SpecialAchievement_Type == LevelSpecialAchievementType.DamagePlayer)
			{
				// The player's damage total is compared as a float, without truncating the
				// configured value.
				float count = levelManager.Player.TotalDamageTaken;
				
				if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.Exactly)
				{
					return count == levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.LessThan)
				{
					return count < levelManager.levelConfig.SpecialAchievement_Value;
				}
				else if(levelManager.levelConfig.SpecialAchievement_Modifier == LevelSpecialAchievementModifier.MoreThan)
				{
					return count >= levelManager.levelConfig.SpecialAchievement_Value;	
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Animates labels in about 25 steps of 0.02 seconds each. When DoScore is true the score rolls
	/// from zero first, and the time, bullies, marbles and mega marbles counters then roll from
	/// whatever their labels currently show up to the level's totals.
	/// </summary>
	IEnumerator _UpdateLabels(LevelManager levelManager, bool DoScore)
	{
		LabelsAreUpdating = true;
		int count = 0;
		
		if(DoScore)
		{
			count = 0;
			
			int scoreTemp = 0;
			// The step is the ceiling of score/25. Example: 1900 gives 76 per step, so 25 steps. A
			// score of zero skips the loop and leaves the label unchanged.
			int scoreIncrement = (int)Mathf.Ceil((float)levelManager.score / 25);
			while(scoreTemp < levelManager.score)
			{
				count++;
				// After 150 iterations the value jumps to the target so the loop always ends.
				if(count > 150)
				{
					scoreTemp = levelManager.score;	
				}
				
				scoreTemp += scoreIncrement;
				
				// The sound plays on the first step and on every tenth step, not on every tick.
				if(count == 1 || count %10 == 0)
				{
					AudioController.Play("LootConsume");	
				}
				
				if(scoreTemp > levelManager.score)
				{
					scoreTemp = levelManager.score;
				}
				ScoreLabel.text = string.Empty + scoreTemp;
				yield return new WaitForSeconds(.02f);
			}
		}
		
		// The starting values are parsed back from the labels, so later calls only animate the
		// change. A label that fails to parse starts from 0.
		float timeTemp = NameHelper.UnformatTime(TimeLabel.text);
		int bulliesTemp = 0; 
		int.TryParse(BulliesLabel.text, out bulliesTemp);
		int marblesTemp = 0;
		int.TryParse(MarblesLabel.text, out marblesTemp);
		
		int megaMarblesTemp = 0;
		int.TryParse(MegaMarblesLabel.text, out megaMarblesTemp);
		
		// Each increment is the total divided by 25 and rounded up, so it is at least 1 whenever
		// that total is positive. Example: a 45 second duration steps by 2 seconds and 70 marbles
		// step by 3.
		float timeIncrement = Mathf.Ceil(levelManager.levelDuration / 25);
		int bulliesKilled = levelManager.GetStatTracking(LevelStatTrackingKey.KilledEnemyUnits).Length;
		int bulliesIncrement = (int)Mathf.Ceil((float)bulliesKilled / 25);
		int marblesIncrement = (int) Mathf.Ceil((float)levelManager.marblesCollected / 25);
		int megaMarblesIncrement = (int) Mathf.Ceil((float)levelManager.megaMarblesCollected / 25);
		
		Debug.Log("Bullies killed is " + bulliesKilled);
		Debug.Log("Time is " + NameHelper.FormatTime(levelManager.levelDuration));
		Debug.Log("Marbles Collected is " + levelManager.marblesCollected);
		Debug.Log("MegaMarbles collected is " + levelManager.megaMarblesCollected);
		
		count = 0;
		
		// The loop runs until all four counters have reached their totals. Each counter is clamped
		// after every step, so faster counters wait at their totals while slower ones finish.
		while(timeTemp < levelManager.levelDuration || bulliesTemp < bulliesKilled || marblesTemp < levelManager.marblesCollected || megaMarblesTemp < levelManager.megaMarblesCollected)
		{
			count++;
			// The same 150 step limit forces all counters to their totals.
			if(count > 150)
			{
				timeTemp = levelManager.levelDuration;
				bulliesTemp = bulliesKilled;
				marblesTemp = levelManager.marblesCollected;
				megaMarblesTemp = levelManager.megaMarblesCollected;
			}
			
			timeTemp += timeIncrement;
			bulliesTemp += bulliesIncrement;
			marblesTemp += marblesIncrement;
			megaMarblesTemp += megaMarblesIncrement;
			
			if(count == 1 || count % 10 == 0)
			{
				AudioController.Play("LootConsume");
			}
			
			if(timeTemp > levelManager.levelDuration)
			{
				timeTemp = levelManager.levelDuration;	
			}
			
			if(bulliesTemp > bulliesKilled)
			{
				bulliesTemp = bulliesKilled;	
			}
			
			if(marblesTemp > levelManager.marblesCollected)
			{
				marblesTemp = levelManager.marblesCollected;	
			}
			
			if(megaMarblesTemp > levelManager.megaMarblesCollected)
			{
				megaMarblesTemp = levelManager.megaMarblesCollected;	
			}
			
			TimeLabel.text = string.Empty + NameHelper.FormatTime(timeTemp);
			BulliesLabel.text = string.Empty + bulliesTemp;
			MarblesLabel.text = string.Empty + marblesTemp;
			MegaMarblesLabel.text = string.Empty + megaMarblesTemp;
			yield return new WaitForSeconds(.02f);
		}
		LabelsAreUpdating = false;
	}
}
