/*
 * Shows one slot of the chosen special attack loadout: its attack image or an empty placeholder, a
 * selection arrow and a remove icon. SetType finds the child sprites by name the first time it
 * runs, records the type and active flag, and sets the images; RefreshSelectedArrow then
 * re-evaluates the arrow and remove icon against an outside allowed flag, so it needs SetType to
 * have run first.
 */
using UnityEngine;

public class SelectTeamUI_SpecialAttackSelectedSprite : MonoBehaviour {
	 
	public SpecialAttackType SpecialAttackType;
	
	// Members that changes colors
	UISprite BackgroundSprite;
	UISprite FrameSprite;
	
	UISprite SelectedArrowSprite;
	
	UISprite SpecialAttackSprite;
	UIImageButton ImageButton;

	UISprite RemoveIcon;
	bool isDisabled;
	bool isActive;
	
	public void RefreshSelectedArrow(bool allowed)
	{
		// The arrow needs both this slot to be active and the caller to allow it; the remove icon
		// needs only the allowance and a filled slot.
		if(this.isActive && allowed == true)
			SelectedArrowSprite.color = new Color(1,1,1,1);
		else
			SelectedArrowSprite.color = new Color(1,1,1,0);
		

		if(allowed && this.SpecialAttackType != SpecialAttackType.None)
			RemoveIcon.alpha = 1f;
		else
			RemoveIcon.alpha = 0f;
	}
	public void SetType(SpecialAttackType type, bool isActive)
	{
		if (BackgroundSprite == null)
			BackgroundSprite = transform.FindChild("Sprite").GetComponent<UISprite>();

		if (FrameSprite == null)
			FrameSprite = transform.FindChild("Sprite_Frame").GetComponent<UISprite>();

		if (SelectedArrowSprite == null) 
			SelectedArrowSprite = transform.FindChild("SelectedArrowSprite").GetComponent<UISprite>();
		
		if (ImageButton == null)
			ImageButton  = transform.FindChild("Image Button").GetComponent<UIImageButton>();
		
		// The attack image is a child of the image button, so it is looked up only once the button
		// has been found.
		if (SpecialAttackSprite == null && ImageButton != null)
			SpecialAttackSprite = ImageButton.transform.FindChild("Background").GetComponent<UISprite>();
		
		if (RemoveIcon == null)
			RemoveIcon = transform.FindChild("RemoveSprite").GetComponent<UISprite>();
		
		this.SpecialAttackType = type;
		
		if(isActive)
			SelectedArrowSprite.color = new Color(1,1,1,1);
		else
			SelectedArrowSprite.color = new Color(1,1,1,0);
		this.isActive = isActive;
		
		if(type == SpecialAttackType.None)
		{
			// An empty slot shows the placeholder on all three button states and leaves the frame
			// color as it was.
			if(SpecialAttackSprite)
			{
				SpecialAttackSprite.spriteName = "perk_empty_button";
				ImageButton.normalSprite = "perk_empty_button";
				ImageButton.hoverSprite = "perk_empty_button";
				ImageButton.pressedSprite = "perk_empty_button";
				SpecialAttackSprite.color = new Color(1,1,1,1);
			}
		}
		else
		{
			if(SpecialAttackSprite)
			{
				SpecialAttackSprite.color = new Color(1,1,1,1);
			}

			string nameID = NameHelper.SpecialAttackSpriteName(this.SpecialAttackType);
			
			if(SpecialAttackSprite)
			{
				SpecialAttackSprite.spriteName = nameID + "_button";
				ImageButton.normalSprite = nameID + "_button";
				ImageButton.hoverSprite = nameID + "_button";
				ImageButton.pressedSprite = nameID + "_button";
				SpecialAttackSprite.color = new Color(1,1,1,1);
			}
			
			if(FrameSprite)
			{
				FrameSprite.color = new Color(1f, 1f, 1f, 1);
			}
		}
		
		SpecialAttackSprite.MakePixelPerfect();
	}
}
