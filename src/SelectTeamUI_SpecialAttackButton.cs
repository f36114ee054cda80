/*
 * Configures one button in the list of available special attacks and adds that attack to the
 * loadout when clicked. SetType must run before the other methods, since it finds the image
 * button, manager and blackout overlay lazily and only there; OnClick then passes the stored type
 * to the manager and hides tutorial 1.
 */
using UnityEngine;

public class SelectTeamUI_SpecialAttackButton : MonoBehaviour {
	 
	public SpecialAttackType SpecialAttackType;
	
	private UIImageButton ImageButton;
	private SelectTeamManager selectTeamManager;
	private UISprite BlackoutSprite;
	
	public UISprite InfinitySprite;
	
	public UILabel CountLabel;
	public UISprite CostPanel;
	
	public void RefreshBlackoutSprite(bool active)
	{
		if(active)
			BlackoutSprite.color = new Color(1,1,1,1);
		else
			BlackoutSprite.color = new Color(1,1,1,0);
	}
	
	/// <summary>
	/// A negative count means the attack has unlimited uses, so the cost panel and count text are
	/// hidden and the infinity sprite shown. Zero or more is shown as a number.
	/// </summary>
	public void SetType(SpecialAttackType type, int count)
	{
		// Destroy takes effect at the end of the frame, so the rest of this method still runs for
		// a None type.
		if(type == SpecialAttackType.None)
		{
			Debug.Log("Destroying special attack button");
			Destroy(this.gameObject);
		}
		
		if(count < 0) // Infinite count
		{
			CostPanel.alpha = 0;
			InfinitySprite.alpha = 1;
			
			
			CountLabel.text = string.Empty;
		}
		else
		{
			CostPanel.alpha = 1;
			InfinitySprite.alpha = 0;
			
			CountLabel.text = count + string.Empty;
		}
		
		if (ImageButton == null)
			ImageButton = transform.GetComponent<UIImageButton>();
		
		if (selectTeamManager == null)
			selectTeamManager = GameObject.Find("SelectTeamManager").GetComponent<SelectTeamManager>();
		
		if (BlackoutSprite == null)
			BlackoutSprite = transform.FindChild("BlackoutSprite").GetComponent<UISprite>();
				
		this.SpecialAttackType = type;
		// All three button states use the same "_button" sprite, so hover and press do not change
		// the image.
		string nameID = NameHelper.SpecialAttackSpriteName(this.SpecialAttackType);
	
		UISprite BackgroundSprite = ImageButton.transform.FindChild("Background").GetComponent<UISprite>();
		BackgroundSprite.spriteName = nameID + "_button";
		BackgroundSprite.MakePixelPerfect();
		
		ImageButton.normalSprite = nameID + "_button";
		ImageButton.hoverSprite = nameID + "_button";
		ImageButton.pressedSprite = nameID + "_button";
	}
	
	void OnClick() {
		// Does nothing until SetType has found the manager.
		if(selectTeamManager)
		{
			selectTeamManager.AddSpecialAttack(SpecialAttackType);
			selectTeamManager.selectTeamUI.HideTutorials(1);
			
			AudioController.Play("Add");
		}
	}
}
