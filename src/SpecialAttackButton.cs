/*
 * In-level button for one special attack. Each frame, a slider shows whether the attack is
 * affordable and how far it has recharged. A click fires the attack through LevelManager only when
 * it is both affordable and ready. Update and UpdateSprite use the widgets and the LevelManager
 * that Start looks up.
 */
using System;
using UnityEngine;

public class SpecialAttackButton : MonoBehaviour
{
	private LevelManager levelManager;
	[HideInInspector]
	public UIImageButton Button;
	[HideInInspector]
	public UISlider Slider;
	[HideInInspector]
	public UILabel Label;
	[HideInInspector]
	public UISprite CostSprite;
	[HideInInspector]
	public UISprite SliderBackground;
	public SpecialAttackType SpecialAttackType;
	public UILabel KeyLabel;
	public string InputID;
	public string InputKey;

	private void Start()
	{
		levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
		Button = transform.Find("Image Button").GetComponent<UIImageButton>();
		Slider = transform.Find("Progress Bar").GetComponent<UISlider>();
		SliderBackground = Slider.transform.Find("Background").GetComponent<UISprite>();
		Label = Button.transform.Find("Label").GetComponent<UILabel>();
		CostSprite = Button.transform.Find("CostSprite").GetComponent<UISprite>();
		KeyLabel.text = string.Empty;
	}

	private void Update()
	{
		
			// An unaffordable attack shows a full slider with an opaque background. Otherwise the
			// slider follows the recharge level, and the background is hidden only when that level
			// is 0.
			if (!levelManager.CanAffordSpecialAttack(SpecialAttackType))
			{
				Slider.sliderValue = 1f;
				SliderBackground.alpha = 1f;
			}
			else
			{
				Slider.sliderValue = levelManager.GetSpecialAttackRechargeLevel(SpecialAttackType);
				if (Slider.sliderValue > 0f)
				{
					SliderBackground.alpha = 1f;
				}
				else
				{
					SliderBackground.alpha = 0f;
				}
			}
		
	}

	public void OnClick()
	{
		// Both conditions are checked again here rather than read from the slider. DoSpecialAttack
		// can still return false, and that result is only logged.
		if (levelManager.CanAffordSpecialAttack(SpecialAttackType) && levelManager.SpecialAttackIsReady(SpecialAttackType))
		{
			if (levelManager.DoSpecialAttack(SpecialAttackType))
			{
				Debug.Log("Doing special attack " + SpecialAttackType);
			}
			else
			{
				Debug.Log("special attack FAILED");
			}
		}
		else
		{
			Debug.Log("Can't afford special attack or special attack not ready");
		}
	}

	public void UpdateSprite()
	{
		// Adds the _button suffix to NameHelper's sprite name for every button state. The slider's
		// background and foreground use a fixed overlay sprite.
		string nameID = NameHelper.SpecialAttackSpriteName(SpecialAttackType);
		Button.hoverSprite = nameID + "_button";
		Button.normalSprite = nameID + "_button";
		Button.pressedSprite = nameID + "_button";
		Button.transform.Find("Background").GetComponent<UISprite>().spriteName = nameID + "_button";
		Slider.transform.Find("Background").GetComponent<UISprite>().spriteName = "perk_buttonoverlay";
		Slider.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "perk_buttonoverlay";
	}
}
