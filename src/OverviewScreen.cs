/*
 * Shows the save's marble and mega marble totals plus the amounts the upgrades config reports as
 * spent, read from a temporary copy of the upgrades prefab that is destroyed afterwards. The
 * ResearchTower item is shown only once LastLevelUnlocked reaches 3, and Hide always hides it
 * before the shared item animations run.
 */
using UnityEngine;

public class OverviewScreen : MenuScreen
{
	public UILabel MarbleLabel;
	public UILabel MegaMarbleLabel;
	
	public UILabel MarbleSpentLabel;
	public UILabel MegaMarbleSpentLabel;
	
	public MenuItemAnimator ResearchTower;
	
	public override float Show(GameSaveContainer gameSaveContainer)
	{
		MarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().Marbles;
		MegaMarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().MegaMarbles;
		
		GameObject g = Instantiate(Resources.Load("Config/Upgrades/Upgrades")) as GameObject;
		Upgrades upgrades = g.GetComponent<Upgrades>();
	
		MarbleSpentLabel.text = "Marbles spent: " + upgrades.GetMarblesSpent(gameSaveContainer);
		MegaMarbleSpentLabel.text = "Mega Marbles spent: " + upgrades.GetMegaMarblesSpent(gameSaveContainer);
		Destroy(g);
		
		if(gameSaveContainer.ActiveSave().LastLevelUnlocked >= 3)
		{
			this.ResearchTower.Show();
		}
		
		return base.Show(gameSaveContainer);
	}
	
	public override float Hide()
	{
		this.ResearchTower.Hide();
		return base.Hide();
	}
}
