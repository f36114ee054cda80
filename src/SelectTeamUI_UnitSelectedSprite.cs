/*
 * Shows one slot of the chosen team: the unit's image or an empty placeholder, its cost, a
 * selection arrow and a remove icon. SetType finds the child widgets by name on first use, picks
 * the elite or normal arrow overlay, computes the cost from a temporary unit instance, and sets
 * the images; RefreshSelectedArrow later shows the arrow only for an active slot the caller
 * allows, and the remove icon for any filled slot it allows. SetCostLabel lets a caller replace
 * the cost text directly.
 */
using UnityEngine;

public class SelectTeamUI_UnitSelectedSprite : MonoBehaviour {
	 
	public GroundUnitType GroundUnitType;
	
	// Members that changes colors
	UISprite BackgroundSprite;
	UISprite FrameSprite;
	
	UISprite SelectedArrowSprite;
	
	UISprite UnitSprite;
	UIImageButton ImageButton;
	UILabel CostLabel;
	
	UISprite RemoveIcon;
	
	bool isDisabled;
	bool isActive;
	
	public void RefreshSelectedArrow(bool allowed)
	{
		if(this.isActive && allowed == true)
			SelectedArrowSprite.color = new Color(1,1,1,1);
		else
			SelectedArrowSprite.color = new Color(1,1,1,0);
		
		if(allowed && this.GroundUnitType != GroundUnitType.None)
			RemoveIcon.alpha = 1f;
		else
			RemoveIcon.alpha = 0f;
	}
	
	public void SetCostLabel(string cost)
	{
		if(CostLabel == null)
			CostLabel = transform.FindChild("CostLabel").GetComponent<UILabel>();
		
		CostLabel.text = cost;
	}
	
	public void SetType(GroundUnitType type, bool isActive, SelectTeamUI selectTeamUI)
	{
		if (BackgroundSprite == null)
			BackgroundSprite = transform.FindChild("Sprite").GetComponent<UISprite>();
		
		if (FrameSprite == null)
			FrameSprite = transform.FindChild("Sprite_Frame").GetComponent<UISprite>();
		
		if (SelectedArrowSprite == null)
			SelectedArrowSprite = transform.FindChild("SelectedArrowSprite").GetComponent<UISprite>();
		
		if (ImageButton == null)
			ImageButton  = transform.FindChild("Image Button").GetComponent<UIImageButton>();
		
		if (UnitSprite == null && ImageButton != null)
			UnitSprite = ImageButton.transform.FindChild("Background").GetComponent<UISprite>();
		
		if (CostLabel == null)
			CostLabel = transform.FindChild("CostLabel").GetComponent<UILabel>();
		
		if (RemoveIcon == null)
			RemoveIcon = transform.FindChild("RemoveSprite").GetComponent<UISprite>();
	
		// Cleared first so an empty slot shows no cost.
		CostLabel.text = string.Empty;

		if(SelectedArrowSprite != null)
		{
			// These four types use the elite overlay; every other type, None included, uses the
			// normal one.
			if(type == GroundUnitType.HeavyCalvary || type == GroundUnitType.HeavyKnight || type == GroundUnitType.Grenadier || type == GroundUnitType.Healer)
			{
				SelectedArrowSprite.spriteName = "eliteunit_selected_buttonoverlay";
			}
			else
			{
				SelectedArrowSprite.spriteName = "unit_selected_buttonoverlay";
			}
		}
		
		if (type != GroundUnitType.None)
		{
			// The cost comes from a throwaway instance: the prefab path is built from the enum
			// name, so Grenadier loads "Units/FriendGrenadier"; the unit is initialized with the
			// level's atmosphere, setting and save data, its Cost is read, and the instance is
			// destroyed at the end of the frame.
			GameObject tmpExample = (GameObject) GameObject.Instantiate(Resources.Load("Units/Friend" + type));
			GroundUnit groundUnit = tmpExample.GetComponent<GroundUnit>();
			
			groundUnit.InitializeDefinition(0, selectTeamUI.levelConfig.Atmosphere, selectTeamUI.levelConfig.Setting, selectTeamUI.gameSaveContainer);
			
			CostLabel.text = groundUnit.Cost + string.Empty;
			
			Destroy (groundUnit.gameObject);
		}
		
		this.GroundUnitType = type;
		
		if(isActive)
			SelectedArrowSprite.color = new Color(1,1,1,1);
		else
			SelectedArrowSprite.color = new Color(1,1,1,0);
		this.isActive = isActive;
		
		
		// An empty slot gets the placeholder image on every button state; the frame color is left
		// untouched.
		if(type == GroundUnitType.None)
		{
			if(UnitSprite)
			{
				UnitSprite.spriteName = "unit_empty_button";
				ImageButton.normalSprite = "unit_empty_button";
				ImageButton.hoverSprite = "unit_empty_button";
				ImageButton.pressedSprite = "unit_empty_button";
				UnitSprite.color = new Color(1,1,1,1);
			}
		}
		else
		{
			if(UnitSprite)
			{
				UnitSprite.color = new Color(1,1,1,1);
			}
			
			string nameID = NameHelper.GroundUnitSpriteName(this.GroundUnitType);
			
			if(UnitSprite)
			{
				UnitSprite.spriteName = nameID + "_button";
				ImageButton.normalSprite = nameID + "_button";
				ImageButton.hoverSprite = nameID + "_button";
				ImageButton.pressedSprite = nameID + "_button";
				UnitSprite.color = new Color(1,1,1,1);
			}
			
			if(FrameSprite)
			{
				FrameSprite.color = new Color(1f, 1f, 1f, 1);
			}
		}
	}
}
