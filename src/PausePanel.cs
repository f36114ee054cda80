/*
 * Controls the in-level pause panel. Show updates the upgrades button and its notifier from a
 * temporary copy of the upgrades config, then animates the panel in and dims the screen, and Hide
 * reverses the animation and the fade. ButtonHit handles the panel's buttons by tag, unpausing the
 * level and loading a scene through the LevelManager it finds by name.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
	
	public MenuItemAnimator menuItem;
	public UISprite fadeSprite;
	public UIImageButton upgradesButton;
	
	public UILabel NewUpgradesLabel;
	
	public UISprite NewUpgradesNotifier;
	public UISprite NewUpgradesBanner;
	
	
	
	public void Show(GameSaveContainer gameSaveContainer)
	{
		// Below three unlocked levels the button is hidden by scale, the same as on the level
		// select screen.
		if(gameSaveContainer.ActiveSave().LastLevelUnlocked < 3)
		{
			this.upgradesButton.transform.localScale = Vector3.zero;
		}
		GameObject g = Instantiate(Resources.Load("Config/Upgrades/Upgrades")) as GameObject;
		Upgrades upgrades = g.GetComponent<Upgrades>();
		int TotalAvailableUpgrades = upgrades.GetTotalAvailableUpgrades(gameSaveContainer, true);
		int TotalNewlyAvailableUpgrades = upgrades.GetTotalNewlyAvailableUpgrades(gameSaveContainer);
		// The count label and notifier appear when any upgrade is available, and the banner only
		// when some are newly available; 3 available and 0 new gives the label "3", notifier on
		// and banner off.
		if(TotalAvailableUpgrades > 0)
		{
			this.NewUpgradesLabel.alpha = 1;
			
			if(TotalNewlyAvailableUpgrades > 0)
			{
				this.NewUpgradesBanner.alpha = 1;
			}
			else
			{
				this.NewUpgradesBanner.alpha = 0;
			}
			
			this.NewUpgradesNotifier.alpha = 1;
					
			this.NewUpgradesLabel.text = TotalAvailableUpgrades + string.Empty;
		}
		else
		{
			this.NewUpgradesLabel.alpha = 0;
			this.NewUpgradesBanner.alpha = 0;			
			this.NewUpgradesNotifier.alpha = 0;
		}
		Destroy(g);
		
		
		this.menuItem.Show();
		// Fades fadeSprite to 0.6 alpha over 0.6 s; Hide fades it to 0 over the same time.
		TweenAlpha.Begin(fadeSprite.gameObject, 0.6f, 0.6f);
	}
	
	public void Hide()
	{
		this.menuItem.Hide();
		TweenAlpha.Begin(fadeSprite.gameObject, 0.6f, 0.0f);
	}
	
	public void ButtonHit(string Tag)
	{
		LevelManager levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
		// "0" reloads the level scene, "1" returns to the menu with level select stored as the
		// last menu, and "2" opens the menu with the upgrade screen as current; other tags change
		// nothing. Pause(false) comes first in each branch, so it runs even when no scene loader
		// is set.
		if(Tag == "0")
		{
			levelManager.Pause(false);
			if (levelManager.sceneLoader)
				levelManager.sceneLoader.LoadScene("LevelScene");
		}
		else if(Tag == "1")
		{
			levelManager.Pause(false);
			MenuManager.LastMenu = "LevelSelectScreen";
			if (levelManager.sceneLoader)
				levelManager.sceneLoader.LoadScene("Menu");
		}
		else if(Tag == "2")
		{
			levelManager.Pause(false);
			MenuManager.CurrentMenu = "UpgradeScreen";
			if (levelManager.sceneLoader)
				levelManager.sceneLoader.LoadScene("Menu");
		}
	}
	
}
