/*
 * Drives one ground-unit spawn button: Start finds its child button, slider and label by name.
 * Each frame it shows the recharge level and colours the cost label red when unaffordable, grey
 * while recharging and white when ready. A click spawns a friendly unit of GroundUnitType through
 * LevelManager, and UpdateSprite reskins the button for that type.
 */
using UnityEngine;

public class GroundUnitButton : MonoBehaviour {

	[HideInInspector] public UIImageButton Button;
	[HideInInspector] public UISlider Slider;
	[HideInInspector] public UILabel Label;
	[HideInInspector] public UISprite SliderBackground;
	
	public GroundUnitType GroundUnitType;
	public UILabel KeyLabel;
	
	public string InputID;
	public string InputKey;
	
	private LevelManager levelManager;
	
	// Use this for initialization
	void Start () {
		// Button, Slider and Label are set only here, so UpdateSprite and the container's label
		// write depend on Start having run.
		levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
		Button = transform.Find("Image Button").GetComponent<UIImageButton>();
		Slider = transform.Find("Progress Bar").GetComponent<UISlider>();
		SliderBackground = Slider.transform.Find("Background").GetComponent<UISprite>();
		Label = Button.transform.Find("Label").GetComponent<UILabel>();
		
		KeyLabel.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		// Unaffordable: the label turns red once; the green check skips rewriting an already red
		// colour.
		if (!levelManager.CanAffordGroundUnit(this.GroundUnitType))
		{
			Slider.sliderValue = levelManager.GetGroundUnitRechargeLevel(this.GroundUnitType);
			SliderBackground.alpha = 1;
			if (Label.color.g > 0)
			{
				Label.color = new Color(1, 0, 0, 1);
			}
			return;
			
		}
				
		// Affordable: the background shows only while recharging, when sliderValue is above zero.
		Slider.sliderValue = levelManager.GetGroundUnitRechargeLevel(this.GroundUnitType);
		if (Slider.sliderValue > 0)
			SliderBackground.alpha = 1;
		else
			SliderBackground.alpha = 0;
			
		if (Slider.sliderValue > 0)
			Label.color = new Color(0.5f, 0.5f, 0.5f, 1);
		else if (Label.color.g < 1)
			Label.color = new Color(1, 1, 1, 1);
	}
	
	public void OnClick() {
		// Spawns only when both affordable and ready; failure is only logged.
		if (this.levelManager.CanAffordGroundUnit(this.GroundUnitType) && this.levelManager.GroundUnitIsReady(this.GroundUnitType)) {
				
			if (this.levelManager.SpawnGroundUnit(Team.Friend, this.GroundUnitType, 0, 0)) {
				Debug.Log ("Creating ground unit " + this.GroundUnitType);
			} else {
				Debug.Log ("Create ground unit FAILED");
			}
		} else {
			Debug.Log ("Can't afford ground unit or unit not ready");
		}
	}
	
	/// <summary>
	/// Uses the same "_button" sprite for every button state; both slider layers get the overlay
	/// sprite.
	/// </summary>
	public void UpdateSprite() {
	
		string spriteName = NameHelper.GroundUnitSpriteName(this.GroundUnitType);
		this.Button.hoverSprite = spriteName + "_button";
		this.Button.normalSprite = spriteName + "_button";
		this.Button.pressedSprite = spriteName + "_button";
		this.Button.transform.Find("Background").GetComponent<UISprite>().spriteName = spriteName + "_button";
		
		this.Slider.transform.Find("Background").GetComponent<UISprite>().spriteName = "unit_buttonoverlay";
		this.Slider.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "unit_buttonoverlay";
	}
}
