/*
 * Configures one button in the list of available ground units, showing its art and saved level,
 * and adds that unit to the team when clicked. SetType does the lazy lookups of the image button,
 * manager, blackout overlay and level label, so it must precede RefreshBlackoutSprite and OnClick.
 */
using UnityEngine;

public class SelectTeamUI_UnitButton : MonoBehaviour {
	public GroundUnitType GroundUnitType;
	
	UIImageButton ImageButton;
	SelectTeamManager selectTeamManager;
	UISprite BlackoutSprite;
	UILabel LevelLabel;
	
	public void RefreshBlackoutSprite(bool active)
	{
		if(active)
			BlackoutSprite.color = new Color(1,1,1,1);
		else
			BlackoutSprite.color = new Color(1,1,1,0);
	}
	
	public void SetType(GroundUnitType type, SelectTeamUI selectTeamUI)
	{
		if(type == GroundUnitType.None)
		{
			// Destroy is deferred to the end of the frame, so the method carries on for a None
			// type.
			Destroy(this.gameObject);
		}
		
		if (ImageButton == null)
			ImageButton = transform.GetComponent<UIImageButton>();
		
		if (selectTeamManager == null)
			selectTeamManager = GameObject.Find("SelectTeamManager").GetComponent<SelectTeamManager>();
		
		if (BlackoutSprite == null)
			BlackoutSprite = transform.FindChild("BlackoutSprite").GetComponent<UISprite>();
		
		if (LevelLabel == null)
			LevelLabel = transform.FindChild("LevelLabel").GetComponent<UILabel>();
		
		// This tests the type held before this call, while the level is read for the new type from
		// the active save.
		if(this.GroundUnitType != GroundUnitType.None)
		{
			int level = selectTeamUI.gameSaveContainer.ActiveSave().GetGroundUnitLevel(type);
			LevelLabel.text = string.Empty + level;
		}
		
		this.GroundUnitType = type;
		
		string nameID = NameHelper.GroundUnitSpriteName(this.GroundUnitType);
		
		UISprite BackgroundSprite = ImageButton.transform.FindChild("Background").GetComponent<UISprite>();
		BackgroundSprite.spriteName = nameID + "_button";
		BackgroundSprite.MakePixelPerfect();
		
		ImageButton.normalSprite = nameID + "_button";
		ImageButton.hoverSprite = nameID + "_button";
		ImageButton.pressedSprite = nameID + "_button";
	}
	
	void OnClick() {
		if(selectTeamManager)
		{
			selectTeamManager.AddUnit(GroundUnitType);
			selectTeamManager.selectTeamUI.HideTutorials(0);
			AudioController.Play("Add");
		}
	}
}
