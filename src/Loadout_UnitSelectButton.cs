/*
 * One button in the unit picker. Start finds its image button and the scene's LoadoutManager.
 * Initialize stores a unit type and sets the button to that unit's small icon. A click, forwarded
 * by Loadout_UnitSelectButtonHandler, adds that unit through the manager and plays a click sound.
 */
using UnityEngine;

public class Loadout_UnitSelectButton : MonoBehaviour
{
	/// <summary>
	/// Button is filled in Start from the child "Image Button".
	/// </summary>
	[HideInInspector]
	public UIImageButton Button;
	
	public GroundUnitType GroundUnitType;
	
	/// <summary>
	/// This is found by the object name LoadoutManager. If that object is absent, Start throws at
	/// GetComponent.
	/// </summary>
	LoadoutManager loadoutManager;
	
	// Use this for initialization
	void Start ()
	{
		Button = transform.Find("Image Button").GetComponent<UIImageButton>();
		
		loadoutManager = GameObject.Find("LoadoutManager").GetComponent<LoadoutManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Initialize must follow Start because it uses Button. There is no branch for None or other
	/// unlisted types, so those keep the previous icon while GroundUnitType changes.
	/// </summary>
	public void Initialize(GroundUnitType type)
	{
		GroundUnitType = type;
		
		if(GroundUnitType == GroundUnitType.Knight)
		{
			// Names use the "_small" suffix, unlike the full-size names used by
			// Loadout_UnitButton. All three states share one name, and the Background child is set
			// to match.
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_knight_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_knight_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_knight_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_knight_button_small";
		}
		else if(GroundUnitType == GroundUnitType.Gunner)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_gunner_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_gunner_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_gunner_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_gunner_button_small";
		}
		else if(GroundUnitType == GroundUnitType.Grenadier)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_grenadier_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_grenadier_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_grenadier_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_grenadier_button_small";
		}
		else if(GroundUnitType == GroundUnitType.HeavyKnight)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_heavyknight_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_heavyknight_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_heavyknight_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_heavyknight_button_small";
		}
		else if(GroundUnitType == GroundUnitType.HeavyCalvary)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_heavycalvary_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_heavycalvary_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_heavycalvary_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_heavycalvary_button_small";
		}
		else if(GroundUnitType == GroundUnitType.Peon)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_peon_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_peon_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_peon_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_peon_button_small";
		}
		else if(GroundUnitType == GroundUnitType.Calvary)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_calvary_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_calvary_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_calvary_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_calvary_button_small";
		}
		else if(GroundUnitType == GroundUnitType.Pikeman)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_pikeman_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_pikeman_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_pikeman_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_pikeman_button_small";
		}
		else if(GroundUnitType == GroundUnitType.Healer)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "friend_healer_button_small";
			Button.GetComponent<UIImageButton>().normalSprite = "friend_healer_button_small";
			Button.GetComponent<UIImageButton>().pressedSprite = "friend_healer_button_small";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "friend_healer_button_small";
		}
	}
	
	/// <summary>
	/// AddUnit receives whatever type is stored, including a default value if Initialize never ran.
	/// </summary>
	public void OnClick()
	{
		loadoutManager.AddUnit(GroundUnitType);
		
		AudioController.Play("Click");
	}
}
