/*
 * One button in the special-attack picker. Start finds its image button and the scene object named
 * LoadoutManager. Initialize stores an attack type and points the button's sprites at that type's
 * icon. OnClick, reached through the handler on the child image button, asks the manager to add
 * the attack and plays a click sound.
 */
using UnityEngine;

public class Loadout_SpecialAttackSelectButton : MonoBehaviour
{
	/// <summary>
	/// Button is filled in Start from the child "Image Button", so it is hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public UIImageButton Button;
	
	public SpecialAttackType SpecialAttackType;
	
	/// <summary>
	/// This is looked up by object name in Start. If no object has that name, GameObject.Find
	/// returns null and the GetComponent call throws.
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
	/// Initialize uses Button, so it must run after Start. A type with no branch below still
	/// updates SpecialAttackType but keeps the previous icon.
	/// </summary>
	public void Initialize(SpecialAttackType type)
	{
		SpecialAttackType = type;
		
		if(SpecialAttackType == SpecialAttackType.Castle_Heal)
		{
			// Hover, normal and pressed all get the same name, so the icon does not change with
			// button state. The Background child is given the same name so the displayed sprite
			// matches at once.
			Button.GetComponent<UIImageButton>().hoverSprite = "special_tower_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_tower_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_tower_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_tower_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Currency_Fill)
		{
			// Each branch repeats the same four assignments with a different icon name. A new
			// attack type needs its own branch here.
			Button.GetComponent<UIImageButton>().hoverSprite = "special_cash_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_cash_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_cash_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_cash_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Inspire)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_charge_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_charge_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_charge_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_charge_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Melee_Special_0)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_slash_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_slash_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_slash_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_slash_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Nuke)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_kill_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_kill_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_kill_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_kill_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Projectile_Special_0)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_sling_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_sling_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_sling_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_sling_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Projectile_Volley_0)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_arrows_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_arrows_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_arrows_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_arrows_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Projectile_Volley_1)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_balloon_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_balloon_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_balloon_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_balloon_button";
		}
		else if(SpecialAttackType == SpecialAttackType.Swarm)
		{
			Button.GetComponent<UIImageButton>().hoverSprite = "special_toddler_button";
			Button.GetComponent<UIImageButton>().normalSprite = "special_toddler_button";
			Button.GetComponent<UIImageButton>().pressedSprite = "special_toddler_button";
			
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_toddler_button";
		}
	}
	
	/// <summary>
	/// No check is made that Initialize ran. Before it runs, SpecialAttackType holds its inspector
	/// or default value, and that value is what gets added.
	/// </summary>
	public void OnClick()
	{
		loadoutManager.AddSpecialAttack(SpecialAttackType);
		
		AudioController.Play("Click");
	}
}
