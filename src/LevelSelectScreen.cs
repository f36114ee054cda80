/*
 * Sets up the level calendar for the active save's campaign. Each serialized level button is bound
 * to one consecutive level ID, and the background takes a season sprite. The tutorial popup, the
 * currency labels and the upgrades button are updated as well. EnableButtons later turns input on
 * or off but keeps locked levels inactive.
 */
using UnityEngine;

public class LevelSelectScreen : MenuScreen
{
	public UISprite LevelSelectBackgroundSprite;
	public MenuItemAnimator backButton;
	public MenuItemAnimator storeButton;
	public MenuItemAnimator upgradesButton;
	public LevelSelectScreen_LevelButton[] LevelButtons;
	
	public UILabel MarbleLabel;
	public UILabel MegaMarbleLabel;
	
	public Transform TutorialPopup;
	
	public override float Show(GameSaveContainer gameSaveContainer)
	{
		string Campaign = gameSaveContainer.ActiveSave().CurrentCampaign;
        int LastLevelUnlocked = gameSaveContainer.ActiveSave().LastLevelUnlocked;
		// Button i maps to level ID StartLevelID + i, counting from the campaign's level "0".
		int StartLevelID = GameSave.GetLevelIDFromCampaignAndLevel(Campaign, "0");
		
		for(int i = 0; i < LevelButtons.Length; i++)
		{
			string Level = GameSave.GetLevelFromLevelID(StartLevelID+i);
			bool Has0 = gameSaveContainer.ActiveSave().HasMedal(StartLevelID+i, 0);
			bool Has1 = gameSaveContainer.ActiveSave().HasMedal(StartLevelID+i, 1);
			bool Has2 = gameSaveContainer.ActiveSave().HasMedal(StartLevelID+i, 2);
			// A level is unlocked when its ID is at most LastLevelUnlocked. The last flag comes
			// from the button's position, so the buttons at i = 6, 13, ... get it.
			LevelButtons[i].Initialize(Campaign, Level, StartLevelID+i <= LastLevelUnlocked, Has0, Has1, Has2, (i%7) == 6);
		}
		
		// A campaign other than "0" to "3" leaves the background sprite unchanged.
		if(Campaign == "0") {
			LevelSelectBackgroundSprite.spriteName = "LevelCalendar_Calendar_Spring";
		} else if(Campaign == "1") {
			LevelSelectBackgroundSprite.spriteName = "LevelCalendar_Calendar_Summer";
		} else if(Campaign == "2") {
			LevelSelectBackgroundSprite.spriteName = "LevelCalendar_Calendar_Fall";
		} else if(Campaign == "3") {
			LevelSelectBackgroundSprite.spriteName = "LevelCalendar_Calendar_Winter";
		}
		
		// The tutorial popup appears only when nothing past level 0 is unlocked and the current
		// level is ID 0; scaling it to zero hides it.
		if(gameSaveContainer.ActiveSave().LastLevelUnlocked == 0 && gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() == 0)
		{
			TutorialPopup.localScale = Vector3.one;
		}
		else
		{
			TutorialPopup.localScale = Vector3.zero;
		}
		
		
		MarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().Marbles;
		MegaMarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().MegaMarbles;
		
		if(gameSaveContainer.ActiveSave().LastLevelUnlocked < 3)
		{
			// The button is hidden by scale rather than deactivated, so its SwingingButton is
			// still initialized below.
			this.upgradesButton.transform.localScale = Vector3.zero;
		}
		
		// The upgrades prefab is instantiated only to count the available upgrades and is
		// destroyed right after.
		GameObject g = Instantiate(Resources.Load("Config/Upgrades/Upgrades")) as GameObject;
		Upgrades upgrades = g.GetComponent<Upgrades>();
		int TotalAvailableUpgrades = upgrades.GetTotalAvailableUpgrades(gameSaveContainer, true);
		SwingingButton swingingButton = upgradesButton.GetComponent<SwingingButton>();
		swingingButton.Initialize(TotalAvailableUpgrades);
		Destroy(g);
		
		return base.Show(gameSaveContainer);
	}
	
	public void EnableButtons(bool enable)
	{
		foreach(LevelSelectScreen_LevelButton button in LevelButtons)
		{
			// Buttons for locked levels stay inactive even when enabling.
			if(button.Unlocked && enable)
			{
				button.ButtonHandler.Active = true;
			}
			else
			{
				button.ButtonHandler.Active = false;
			}
		}
		if(enable)
		{
			backButton.Show();
			storeButton.Show();
			upgradesButton.Show();
		}
		else
		{
			backButton.Hide();
			storeButton.Hide();	
			upgradesButton.Hide();
		}
	}
}
