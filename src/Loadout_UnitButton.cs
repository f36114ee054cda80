/*
 * A slot showing one unit currently chosen for the loadout. Start finds its image button, unit
 * sprite and the scene's LoadoutManager. Initialize shows the unit's icon and a cancel mark, or
 * hides both for None. A click, forwarded by Loadout_UnitButtonHandler, asks the manager to remove
 * this slot's unit.
 */
using UnityEngine;

public class Loadout_UnitButton : MonoBehaviour
{
	/// <summary>
	/// Both widget fields are filled in Start from named children, so they are hidden from the
	/// inspector.
	/// </summary>
	[HideInInspector]
	public UIImageButton Button;
	[HideInInspector]
	public UISprite Sprite;
	
	public GroundUnitType GroundUnitType;
	
	LoadoutManager loadoutManager;
	
	// Use this for initialization
	void Start ()
	{
		Button = transform.Find("Image Button").GetComponent<UIImageButton>();
		Sprite = transform.Find("UnitSprite").GetComponent<UISprite>();
		
		loadoutManager = GameObject.Find("LoadoutManager").GetComponent<LoadoutManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Initialize(GroundUnitType type)
	{
		GroundUnitType = type;
		
		// None hides the icon and cancel mark through alpha only. The old spriteName stays, and
		// the slot is still clickable, so a click passes None to RemoveUnit.
		if(GroundUnitType == GroundUnitType.None)
		{
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			// CancelSprite is looked up by name on every call, not cached in Start.
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
		else if(GroundUnitType == GroundUnitType.Knight)
		{
			// Each unit branch sets the icon and then makes the icon and cancel mark fully opaque.
			// This undoes a previous None.
			Sprite.spriteName = "friend_knight_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.Gunner)
		{
			Sprite.spriteName = "friend_gunner_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.Grenadier)
		{
			Sprite.spriteName = "friend_grenadier_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.HeavyKnight)
		{
			Sprite.spriteName = "friend_heavyknight_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.HeavyCalvary)
		{
			Sprite.spriteName = "friend_heavycalvary_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.Peon)
		{
			Sprite.spriteName = "friend_peon_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.Calvary)
		{
			Sprite.spriteName = "friend_calvary_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.Pikeman)
		{
			Sprite.spriteName = "friend_pikeman_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else if(GroundUnitType == GroundUnitType.Healer)
		{
			Sprite.spriteName = "friend_healer_button";
			Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// The unit is removed by type, so with duplicates it is up to LoadoutManager which one goes.
	/// </summary>
	public void OnClick()
	{
		loadoutManager.RemoveUnit(GroundUnitType);
		
		AudioController.Play("Click");
	}
}
