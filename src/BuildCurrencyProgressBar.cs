/*
 * Drives the lemonade currency meter: Start reads the save's upgrade tier, pushes the matching
 * maximum and rate into LevelManager and picks sprites. Update mirrors LevelManager.BuildCurrency
 * on two sliders and shows the upgrade banner and button when the next level is affordable.
 * UpgradeLevel, called from the button handler, spends the currency and moves to the next level.
 * Each lookup in MaxCurrency, CurrencyRate and UpgradeCost uses the index 3*currentUpgradeLevel +
 * currentLevel, so the arrays hold three entries per tier.
 */
using UnityEngine;

public class BuildCurrencyProgressBar : MonoBehaviour {

	public int MaxLevel;
	
	public int[] MaxCurrency;
	public int[] UpgradeCost;
	public float[] CurrencyRate;
	
	public UILabel valueLabel;
	public UILabel upgradeLabel;
	
	public Transform upgradeBanner;
	
	public UISlider Slider0;
	public UISlider Slider1;
	public UISprite BackgroundSprite0;
	public UISprite ForegroundSprite0;
	
	public UISprite BackgroundSprite1;
	public UISprite ForegroundSprite1;
	
	public UISprite FruitSprite;
	public UISprite Icon;
	
	public Transform Button;
	public UISprite BoostSprite;
	
	private LevelManager levelManager;
	private int currentLevel;

	/// <summary>
	/// Upgrade tier from the save: 0 with no lemonade upgrade, 1 for Pink, 2 for Blue.
	/// </summary>
	private int currentUpgradeLevel;

	// Use this for initialization
	void Start () {
		levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
		upgradeBanner.transform.localScale = Vector3.zero;
		Button.localScale = Vector3.zero;
		currentLevel = 0;

		GameSaveContainer save = GameSaveContainer.Load();

		if (save.ActiveSave().HasUpgrade("Upgrade_Lemonade_Pink"))
		{
			currentUpgradeLevel = 1;
		}

		// Checked after Pink, so a save with both upgrades ends on tier 2.
		if (save.ActiveSave().HasUpgrade ("Upgrade_Lemonade_Blue"))
		{
			currentUpgradeLevel = 2;
		}

		// Index example: tier 2 at level 1 reads entry 3*2 + 1 = 7.
		levelManager.BuildCurrencyMax = this.MaxCurrency[3*currentUpgradeLevel + currentLevel];
		levelManager.BuildCurrencyRate = this.CurrencyRate[3*currentUpgradeLevel + currentLevel];
		BackgroundSprite0.spriteName = "lemonadeIcon_Back" + currentLevel;
		ForegroundSprite0.spriteName = "lemonadeIcon_Fill" + currentLevel + "_" + currentUpgradeLevel;
		BackgroundSprite0.MakePixelPerfect();
		ForegroundSprite0.MakePixelPerfect();

		BackgroundSprite1.spriteName = "lembar_bg_" + currentLevel;
		ForegroundSprite1.spriteName = "lembar_" + currentUpgradeLevel + "_" + currentLevel;
		BackgroundSprite1.MakePixelPerfect();
		ForegroundSprite1.MakePixelPerfect();
		
		Icon.spriteName = "lemonadeIcon" + currentLevel;
		FruitSprite.spriteName = "lemonadeIcon_Fruit" + currentUpgradeLevel;
		Icon.MakePixelPerfect();
		FruitSprite.MakePixelPerfect();

		// With an empty team the bar is moved a million units along x instead of being disabled.
		if (save.ActiveSave().GetTeamSize() == 0)
			transform.localPosition = new Vector3(-1000000,0,0);
	}
	
	// Update is called once per frame
	void Update () {
		valueLabel.text = string.Empty + levelManager.BuildCurrency;
		
		// Both sliders show the same fill; for example 30 of a maximum of 120 gives 0.25.
		Slider0.sliderValue = (float) levelManager.BuildCurrency / (float) levelManager.BuildCurrencyMax;
		Slider1.sliderValue = (float) levelManager.BuildCurrency / (float) levelManager.BuildCurrencyMax;
		
		upgradeLabel.text = "LVL" + (currentLevel + 1);
		
		// Banner and button have zero scale until the currency reaches this level's cost.
		if (this.levelManager.BuildCurrency >= UpgradeCost[3*currentUpgradeLevel + currentLevel])
		{
			upgradeBanner.localScale = Vector3.one;
			Button.localScale = Vector3.one;
		}
		else
		{
			upgradeBanner.localScale = Vector3.zero;
			Button.localScale = Vector3.zero;
		}
		
		if (this.levelManager.CurrencyBoostTimer > 0)
			this.BoostSprite.alpha = 1;
		else
			this.BoostSprite.alpha = 0;
	}
	
	public bool UpgradeLevel()
	{
		// Refuses at MaxLevel or when the cost is not met; the button handler ignores the result.
		if (this.currentLevel >= this.MaxLevel)
			return false;
			
		if (this.levelManager.BuildCurrency < UpgradeCost[3*currentUpgradeLevel + currentLevel])
			return false;
			
		// All currency is cleared, not just the cost, before the level rises.
		this.levelManager.BuildCurrency = 0;
		this.currentLevel++;
		
		// Same refresh as in Start, now with the new level.
		levelManager.BuildCurrencyMax = this.MaxCurrency[3*currentUpgradeLevel + currentLevel];
		levelManager.BuildCurrencyRate = this.CurrencyRate[3*currentUpgradeLevel + currentLevel];
		BackgroundSprite0.spriteName = "lemonadeIcon_Back" + currentLevel;
		ForegroundSprite0.spriteName = "lemonadeIcon_Fill" + currentLevel + "_" + currentUpgradeLevel;
		BackgroundSprite0.MakePixelPerfect();
		ForegroundSprite0.MakePixelPerfect();
		
		BackgroundSprite1.spriteName = "lembar_bg_" + currentLevel;
		ForegroundSprite1.spriteName = "lembar_" + currentUpgradeLevel + "_" + currentLevel;
		BackgroundSprite1.MakePixelPerfect();
		ForegroundSprite1.MakePixelPerfect();
		
		Icon.spriteName = "lemonadeIcon" + currentLevel;
		FruitSprite.spriteName = "lemonadeIcon_Fruit" + currentUpgradeLevel;
		Icon.MakePixelPerfect();
		FruitSprite.MakePixelPerfect();

		return true;
	}
}
