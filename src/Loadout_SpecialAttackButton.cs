/*
 * Shows one selected special attack on the loadout screen and asks the LoadoutManager to remove it
 * when clicked. Initialize maps each SpecialAttackType to one sprite name for the image button and
 * its Background, and it shows the CancelSprite only for a real attack. Button and the manager are
 * looked up in Start, so Initialize must not run before Start.
 */
using UnityEngine;

public class Loadout_SpecialAttackButton : MonoBehaviour
{
	private LoadoutManager loadoutManager;
	[HideInInspector]
	public UIImageButton Button;
	public SpecialAttackType SpecialAttackType;

	private void Start()
	{
		Button = transform.Find("Image Button").GetComponent<UIImageButton>();
		loadoutManager = GameObject.Find("LoadoutManager").GetComponent<LoadoutManager>();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Every branch sets the hover, normal and pressed sprites to the same name, so the button's
	/// look does not change on hover or press. A type with no branch here keeps the sprites and
	/// cancel-mark alpha left by the previous call.
	/// </summary>
	public void Initialize(SpecialAttackType type)
	{
		SpecialAttackType = type;
		// None marks an empty slot: a plain unit frame, with the cancel mark fully transparent
		// (alpha 0).
		if (SpecialAttackType == SpecialAttackType.None)
		{
			Button.hoverSprite = "unitFrame";
			Button.normalSprite = "unitFrame";
			Button.pressedSprite = "unitFrame";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "unitFrame";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
		}
		else if (SpecialAttackType == SpecialAttackType.Castle_Heal)
		{
			// Every real attack makes the cancel mark opaque (alpha 1), so an occupied slot shows
			// the mark and an empty slot does not.
			Button.hoverSprite = "special_tower_button";
			Button.normalSprite = "special_tower_button";
			Button.pressedSprite = "special_tower_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_tower_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Currency_Fill)
		{
			Button.hoverSprite = "special_cash_button";
			Button.normalSprite = "special_cash_button";
			Button.pressedSprite = "special_cash_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_cash_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Inspire)
		{
			Button.hoverSprite = "special_charge_button";
			Button.normalSprite = "special_charge_button";
			Button.pressedSprite = "special_charge_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_charge_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Melee_Special_0)
		{
			Button.hoverSprite = "special_slash_button";
			Button.normalSprite = "special_slash_button";
			Button.pressedSprite = "special_slash_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_slash_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Nuke)
		{
			Button.hoverSprite = "special_kill_button";
			Button.normalSprite = "special_kill_button";
			Button.pressedSprite = "special_kill_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_kill_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Projectile_Special_0)
		{
			Button.hoverSprite = "special_sling_button";
			Button.normalSprite = "special_sling_button";
			Button.pressedSprite = "special_sling_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_sling_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Projectile_Volley_0)
		{
			Button.hoverSprite = "special_arrows_button";
			Button.normalSprite = "special_arrows_button";
			Button.pressedSprite = "special_arrows_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_arrows_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Projectile_Volley_1)
		{
			Button.hoverSprite = "special_balloon_button";
			Button.normalSprite = "special_balloon_button";
			Button.pressedSprite = "special_balloon_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_balloon_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
		else if (SpecialAttackType == SpecialAttackType.Swarm)
		{
			Button.hoverSprite = "special_toddler_button";
			Button.normalSprite = "special_toddler_button";
			Button.pressedSprite = "special_toddler_button";
			Button.transform.Find("Background").GetComponent<UISprite>().spriteName = "special_toddler_button";
			transform.Find("CancelSprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Also runs for empty slots, in which case it passes None to RemoveSpecialAttack. The click
	/// sound plays only after the manager call returns.
	/// </summary>
	public void OnClick()
	{
		loadoutManager.RemoveSpecialAttack(SpecialAttackType);
		AudioController.Play("Click");
	}
}
