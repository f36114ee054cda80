/*
 * Runs a team-selection screen with two modes: choosing ground units and choosing special attacks
 * (perks). Start records where the panels rest on screen, and Show later tweens the panels back to
 * those positions, so Start must run before the first Show. Initialize stores the save, level
 * config and upgrades, then fills labels, forecast and incoming-enemy icons and both button grids,
 * and destroys selected-slot sprites beyond the save's capacity. Show swaps modes by sliding the
 * two panel pairs in opposite directions and restyling the header and navigation buttons. The
 * loadout methods redraw slots and blackouts, and the display methods briefly spawn a prefab to
 * read its stats into the info panel.
 */
using UnityEngine;
using System;
using System.Collections;

public class SelectTeamUI : MonoBehaviour {
	/// <summary>
	/// Starts at None, so the first Show call with either real mode passes the early return and
	/// also skips the empty-team guard.
	/// </summary>
	[HideInInspector] public SelectTeamUIMode currentMode = SelectTeamUIMode.None;
	
	public Transform UnitPanel;
	public Transform UnitPanelSelected;
	public Transform SpecialPanel;
	public Transform SpecialPanelSelected;
	
	public Transform TopLeftPanel;
	public Transform TopRightPanel;
	public Transform TopPanel;
	public UILabel TopLabel;
	public UILabel TopSubLabel;
	public UISprite TopSprite;
	public UILabel NextButtonLabel;
	
	public UIImageButton NextButton;
	public UISprite NextButtonSprite;
	
	public UIImageButton BackButton;
	public UISprite BackButtonSprite;
	
	public UILabel MarblesLabel;
	public UILabel MegaMarblesLabel;
	
	public SelectTeamUI_UnitButton[] UnitButtons;
	public SelectTeamUI_UnitSelectedSprite[] SelectedTeamSprites;
	public UISprite[] SelectedTeamSpriteRemoveIcons;
	
	public SelectTeamUI_SpecialAttackButton[] SpecialAttackButtons;
	public SelectTeamUI_SpecialAttackSelectedSprite[] SelectedSpecialAttacksSprites;
	public UISprite[] SelectedSpecialAttacksSpriteRemoveIcons;
	
	public Transform UnitSelectIntroLabel;
	public Transform UnitSelectIntroTitleLabel;
	
	public Transform SpecialAttackSelectIntroLabel;
	public Transform SpecialAttackSelectIntroTitleLabel;
	
	public Transform UnitDisplayPanel;
	public Transform SpecialAttackDisplayPanel;
	
	public tk2dAnimatedSprite UnitDisplay_Sprite;
	public UILabel UnitDisplay_NameLabel;
	public UILabel UnitDisplay_ShortDescriptionLabel;
	public UILabel UnitDisplay_MaxBuildLabel;
	public UILabel UnitDisplay_ArmorLabel;
	public UILabel UnitDisplay_SpeedLabel;
	public UILabel UnitDisplay_RegenerationLabel;
	public UILabel UnitDisplay_HealthLabel;
	public UILabel UnitDisplay_RechargeLabel;
	public UILabel UnitDisplay_LevelLabel;
	public UISlider UnitDisplay_HealthSlider;
	public UISlider UnitDisplay_ArmorSlider;
	public UISlider UnitDisplay_SpeedSlider;
	public UISlider UnitDisplay_AttackSlider;
	public UISlider UnitDisplay_LevelSlider;
	public UILabel UnitDisplay_AttackLabel;
	public UISprite UnitDisplay_AttackSprite;
	public UISprite DamageOrHealSprite;
	public UILabel UnitDisplay_AttackTitleLabel;
	public UILabel UnitDisplay_CostLabel;
	public UISprite[] StrongAgainstSprites;
	public UISprite[] WeakAgainstSprites;
	
	public UILabel SpecialAttackDisplay_NameLabel;
	public UILabel SpecialAttackDisplay_ShortDescriptionLabel;
	public UILabel SpecialAttackDisplay_RechargeLabel;
	public UILabel SpecialAttackDisplay_DescriptionLabel;
	public UILabel SpecialAttackDisplay_CostLabel;
	public UILabel SpecialAttackDisplay_CountLabel;
	public UILabel SpecialAttackDisplay_LevelLabel;
	public UISprite SpecialAttackDisplay_InfinitySprite;
	public UISlider SpecialAttackDisplay_LevelSlider;

	public UISprite ForecastSprite0;
	public UISprite ForecastSprite1;
	public UISprite SelectedSpecialAttackSprite;
	
	public UISprite HealthBonusSprite;
	public UISprite AttackBonusSprite;
	public UISprite ArmorBonusSprite;
	public UISprite SpeedBonusSprite;
	
	public UITutorialPopup[] TutorialPopups;
	
	public UIImageButton SelectUnitsSwapperButton;
	public UIImageButton SelectSpecialAttacksSwapperButton;
	
	public Transform TabletContainer;
	public UILabel LevelTitleLabel;
	public UILabel EnemyCountLabel;
	public UISprite EnemyCountInfinitySprite;
	public UISprite[] IncomingEnemySprites;
	/// <summary>
	/// These divide raw stats to give slider values; for example, Armor 0.5 with MaxArmor 1 gives a
	/// slider value of 0.5.
	/// </summary>
	public float MaxArmor;
	public float MaxHealth;
	public float MaxSpeed;
	public float MaxLevel;
	public float MaxDamage;
	public float MaxHealEffect;
	public float MaxSpecialAttackLevel;
	
	/// <summary>
	/// On-screen resting positions recorded in Start; Show tweens a panel back to these exact
	/// values when its mode becomes active.
	/// </summary>
	private Vector3 UnitPanelStartPosition;
	private Vector3 UnitPanelSelectedStartPosition;
	private Vector3 SpecialPanelStartPosition;
	private Vector3 SpecialPanelSelectedStartPosition;
	/// <summary>
	/// The intro labels' original scales, kept so that the display methods can restore the labels
	/// after zeroing them.
	/// </summary>
	private Vector3 UnitSelectIntroLabelStartScale;
	private Vector3 UnitSelectIntroTitleLabelStartScale;
	private Vector3 SpecialAttackSelectIntroLabelStartScale;
	private Vector3 SpecialAttackSelectIntroTitleLabelStartScale;
	
	/// <summary>
	/// The hide position is the show position mirrored across x. Show picks between the two for
	/// each swapper button.
	/// </summary>
	private Vector3 selectSpecialAttacksSwapperButtonShowPosition;
	private Vector3 selectSpecialAttacksSwapperButtonHidePosition;
	
	private Vector3 selectUnitsSwapperButtonShowPosition;
	private Vector3 selectUnitsSwapperButtonHidePosition;
	
	public GameSaveContainer gameSaveContainer;
	public Upgrades upgrades;
	public LevelConfig levelConfig;
	
	public MenuItemAnimator ErrorPopup;
	public UIImageButton upgradesButton;
	
	void Start() {
		// Captured before any panel is moved, so the stored values are the layout positions.
		this.UnitPanelStartPosition = UnitPanel.localPosition;
		this.UnitPanelSelectedStartPosition = UnitPanelSelected.localPosition;
		this.SpecialPanelStartPosition = SpecialPanel.localPosition;
		this.SpecialPanelSelectedStartPosition = SpecialPanelSelected.localPosition;
		
		// The screen opens on the unit panels, with the special panels pushed one screen width out
		// to the left and right. For example, on a 1024-pixel-wide screen, a SpecialPanel at x=0
		// starts at x=-1024.
		SpecialPanel.localPosition = SpecialPanel.localPosition + new Vector3(-Screen.width, 0, 0);
		SpecialPanelSelected.localPosition = SpecialPanelSelected.localPosition + new Vector3(Screen.width, 0, 0);
		
		this.UnitSelectIntroLabelStartScale = UnitSelectIntroLabel.localScale;
		this.UnitSelectIntroTitleLabelStartScale = UnitSelectIntroTitleLabel.localScale;
		
		this.SpecialAttackSelectIntroLabelStartScale = SpecialAttackSelectIntroLabel.localScale;
		this.SpecialAttackSelectIntroTitleLabelStartScale = SpecialAttackSelectIntroTitleLabel.localScale;
		
		this.selectSpecialAttacksSwapperButtonShowPosition = SelectSpecialAttacksSwapperButton.transform.localPosition;
		this.selectUnitsSwapperButtonShowPosition = SelectUnitsSwapperButton.transform.localPosition;
		// Only x is negated; for example, a show position of (300, -200, 0) gives a hide position
		// of (-300, -200, 0).
		this.selectSpecialAttacksSwapperButtonHidePosition = new Vector3(-this.selectSpecialAttacksSwapperButtonShowPosition.x, this.selectSpecialAttacksSwapperButtonShowPosition.y, this.selectSpecialAttacksSwapperButtonShowPosition.z);
		this.selectUnitsSwapperButtonHidePosition = new Vector3(-this.selectUnitsSwapperButtonShowPosition.x, this.selectUnitsSwapperButtonShowPosition.y, this.selectUnitsSwapperButtonShowPosition.z);
	}
	
	void Update() {
		
	}
	
	/// <summary>
	/// Other methods rely on these three stored references. A second call meets slots that were
	/// already destroyed and a swapper button that was already nulled by the first call.
	/// </summary>
	public void Initialize(GameSaveContainer gameSaveContainer, LevelConfig levelConfig, Upgrades upgrades) {
		this.gameSaveContainer = gameSaveContainer;
		this.upgrades = upgrades;
		this.levelConfig = levelConfig;
		
		// Both capacities come from the active save. Selected slots at indexes past these counts
		// are destroyed further down.
		int maxUnits = gameSaveContainer.ActiveSave().GetMaxTeamSize();
		int maxSpecials = gameSaveContainer.ActiveSave().GetMaxSpecialAttacksSize();
		
		MarblesLabel.text = "" + gameSaveContainer.ActiveSave().Marbles;
		MegaMarblesLabel.text = "" + gameSaveContainer.ActiveSave().MegaMarbles;
		

		// Scaling to zero hides the button without disabling it. With LastLevelUnlocked 1 or 2 it
		// is hidden; from 3 on its scale is left alone.
		if (gameSaveContainer.ActiveSave ().LastLevelUnlocked < 3) {
			upgradesButton.transform.localScale = Vector3.zero; 
		}

		// The count goes to the handler component on the upgrades button, which receives it
		// through its own Initialize.
		int availableUpgrades = upgrades.GetTotalAvailableUpgrades (gameSaveContainer, true);
		SelectTeamUI_UpgradesButtonhandler handler = upgradesButton.GetComponent<SelectTeamUI_UpgradesButtonhandler>();
		handler.Initialize (availableUpgrades);
		
		LevelTitleLabel.text = levelConfig.Title;
		// Looping levels show the infinity sprite instead of a number. Otherwise the count is the
		// length of levelConfig.Units, and repeated types are counted each time.
		if (levelConfig.Looping) {
			EnemyCountLabel.text = string.Empty;
			EnemyCountInfinitySprite.alpha = 1f;
		} else {
			EnemyCountLabel.text = string.Empty + levelConfig.Units.Length;
			EnemyCountInfinitySprite.alpha = 0f;
		}
		
		// Collects each distinct enemy type in order of first appearance. ArrayList.Contains
		// compares the boxed enum values by value.
		System.Collections.ArrayList unitTypes = new System.Collections.ArrayList();
		for (int i = 0; i < levelConfig.Units.Length; i++) {
			GroundUnitType type = levelConfig.Units[i].GroundUnitType;
			if (!unitTypes.Contains(type)) {
				unitTypes.Add(type);
			}
		}
		// Reversing puts the type that first appears latest at the front; for example, [Peon,
		// Knight, Peon, Pikeman] becomes [Peon, Knight, Pikeman] and then [Pikeman, Knight, Peon].
		unitTypes.Reverse();
		int j = 0;
		// j carries over between the two loops. The first loop fills sprites up to the smaller of
		// the two counts, and the second hides the rest; with 4 sprites and 3 types, sprite 3 gets
		// alpha 0.
		for (; j < IncomingEnemySprites.Length && j < unitTypes.Count; j++) {
			// The element comes out of the ArrayList as an object and is unboxed before the name
			// lookup builds the sprite name.
			IncomingEnemySprites[j].spriteName = "Incoming_" + NameHelper.GroundUnitTypeToString((GroundUnitType)(int)unitTypes[j]);
			IncomingEnemySprites[j].MakePixelPerfect();
		}
		for (; j < IncomingEnemySprites.Length; j++) {
			IncomingEnemySprites[j].alpha = 0f;
		}
		
		
		TabletContainer.localScale = Vector3.zero;
		
		// ForecastSprite1 shows the atmosphere and ForecastSprite0 shows the day or night setting.
		// An enum value not listed in either chain hides its sprite through alpha 0 and does not
		// change the name.
		if (levelConfig.Atmosphere == LevelAtmosphere.FallingLeaves) {
			ForecastSprite1.spriteName = "fallingleaves_weather_icon";
		} else if (levelConfig.Atmosphere == LevelAtmosphere.Fog) {
			ForecastSprite1.spriteName = "fog_weather_icon";
		} else if (levelConfig.Atmosphere == LevelAtmosphere.Rain) {
			ForecastSprite1.spriteName = "rain_weather_icon";
		} else if (levelConfig.Atmosphere == LevelAtmosphere.Snow) {
			ForecastSprite1.spriteName = "snow_weather_icon";
		} else if (levelConfig.Atmosphere == LevelAtmosphere.None) {
			ForecastSprite1.spriteName = "clear_weather_icon";
		} else {
			ForecastSprite1.alpha = 0f;
		}
		
		if (levelConfig.Setting == LevelSetting.Day) {
			ForecastSprite0.spriteName = "day_weather_icon";
		} else if (levelConfig.Setting == LevelSetting.Night) {
			ForecastSprite0.spriteName = "night_weather_icon";
		} else {
			ForecastSprite0.alpha = 0f;
		}
		
		// Slots at index maxUnits or higher are destroyed and nulled, and every later loop over
		// SelectedTeamSprites skips null entries. For example, maxUnits 3 with 5 slots removes
		// indexes 3 and 4.
		for (int i = 0; i < SelectedTeamSprites.Length; i++) {
			if (i >= maxUnits) {
				Destroy(SelectedTeamSprites[i].gameObject);
				SelectedTeamSprites[i] = null;
			}
		}
		
		j = 0;
		// Exactly nine buttons are filled, so UnitButtons needs at least nine entries. Available
		// units past the ninth get no button, and buttons past the available count get None.
		GroundUnitType[] units = upgrades.GetAvailableUnits(gameSaveContainer);
		for (; j < 9; j++) {
			if (j < units.Length) {
				UnitButtons[j].SetType(units[j], this);
			} else {
				UnitButtons[j].SetType(GroundUnitType.None, this);
			}
		}
		
		for (int i = 0; i < SelectedSpecialAttacksSprites.Length; i++) {
			if (i >= maxSpecials) {
				Destroy(SelectedSpecialAttacksSprites[i].gameObject);
				SelectedSpecialAttacksSprites[i] = null;
			}
		}
		
		// With no special slots or no available attacks, the swapper is hidden and the field is
		// nulled. Show checks for null before tweening it, and Show uses the same condition to
		// turn Next into a play button.
		if (maxSpecials == 0 || upgrades.GetAvailableSpecialAttacks(gameSaveContainer).Length == 0) {
			SelectSpecialAttacksSwapperButton.transform.localScale = Vector3.zero;
			SelectSpecialAttacksSwapperButton = null;
		}

		j = 0;
		SpecialAttackType[] attacks = upgrades.GetAvailableSpecialAttacks(gameSaveContainer);
		for (; j < 9; j++) {
			if (j < attacks.Length) {
				// Each button receives the save's stored count for its attack; empty buttons get
				// None and 0.
				SpecialAttackButtons[j].SetType(attacks[j], gameSaveContainer.ActiveSave().GetSpecialAttackCount(attacks[j]));
			} else {
				SpecialAttackButtons[j].SetType(SpecialAttackType.None, 0);
			}
		}

		// The team tutorial appears only when LastLevelUnlocked is 1, the current level ID is 1
		// and the save has no team yet.
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked == 1 && gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() == 1) {
			if (gameSaveContainer.ActiveSave().GetTeam() == null) {
				TutorialPopups[0].Show();
			}
		}
	}
	
	/// <summary>
	/// Asking for the mode that is already active does nothing at all: no tweens, no label changes.
	/// </summary>
	public void Show(SelectTeamUIMode mode) {
		if (currentMode == mode)
			return;
		
		// The check uses the mode being left, so leaving team selection with zero units shows the
		// error and returns before currentMode changes.
		if (currentMode == SelectTeamUIMode.TeamLoadout && gameSaveContainer.ActiveSave().GetTeamSize() == 0) {
			ErrorPopup.Show();
			return;
		}
		
		if (mode == SelectTeamUIMode.TeamLoadout) {
			// The outgoing panels go two screen widths out, which is farther than the one-width
			// offset set in Start. The incoming panels return to their recorded start positions,
			// and every panel tween takes one second.
			TweenPosition.Begin(UnitPanel.gameObject, 1f, UnitPanelStartPosition);
			TweenPosition.Begin(UnitPanelSelected.gameObject, 1f, UnitPanelSelectedStartPosition);
			TweenPosition.Begin(SpecialPanel.gameObject, 1f, new Vector3(-2f * Screen.width, SpecialPanel.localPosition.y, SpecialPanel.localPosition.z));
			TweenPosition.Begin(SpecialPanelSelected.gameObject, 1f, new Vector3(2f * Screen.width, SpecialPanelSelected.localPosition.y, SpecialPanelSelected.localPosition.z));
		
			TopLabel.text = "TEAM";
			TopSubLabel.text = "Tap a friend to add them to your team!";
			TopSprite.spriteName = "Header_Friends";
			TopSprite.MakePixelPerfect();
			
			BackButton.normalSprite = "back_button";
			BackButton.pressedSprite = "back_button";
			BackButton.hoverSprite = "back_button";
			BackButtonSprite.spriteName = "back_button";
			
			// Without a perk step the Next button shows play instead of leading to perk selection.
			// This is the same condition Initialize uses to remove the special swapper.
			if (gameSaveContainer.ActiveSave().GetMaxSpecialAttacksSize() == 0  || upgrades.GetAvailableSpecialAttacks(gameSaveContainer).Length == 0) 
			{
				NextButton.normalSprite = "play_button";
				NextButton.pressedSprite = "play_button";
				NextButton.hoverSprite = "play_button";
				NextButtonSprite.spriteName = "play_button";
			} else {
				NextButton.normalSprite = "perkselect_button";
				NextButton.pressedSprite = "perkselect_button";
				NextButton.hoverSprite = "perkselect_button";
				NextButtonSprite.spriteName = "perkselect_button";
			}
			
			// Index 1 is the perk tutorial that the other branch may show, so it is hidden on the
			// way back to the team screen.
			HideTutorials(1);
			
		} else {
			// Every mode other than TeamLoadout, None included, takes this perk-screen branch.
			TweenPosition.Begin(SpecialPanel.gameObject, 1f, SpecialPanelStartPosition);
			Debug.Log("Moving special panel to "+SpecialPanelStartPosition);
			TweenPosition.Begin(SpecialPanelSelected.gameObject, 1f, SpecialPanelSelectedStartPosition);
			TweenPosition.Begin(UnitPanel.gameObject, 1f, new Vector3(2f * Screen.width, UnitPanel.localPosition.y, UnitPanel.localPosition.z));
			TweenPosition.Begin(UnitPanelSelected.gameObject, 1f, new Vector3(-2f * Screen.width, UnitPanelSelected.localPosition.y, UnitPanelSelected.localPosition.z));
			
			TopLabel.text = "PERKS";
			TopSubLabel.text = "Tap a perk to add it!";
			TopSprite.spriteName = "Header_Perks";
			TopSprite.MakePixelPerfect();
			
			BackButton.normalSprite = "teamselect_button";
			BackButton.pressedSprite = "teamselect_button";
			BackButton.hoverSprite = "teamselect_button";
			BackButtonSprite.spriteName = "teamselect_button";
			
			NextButton.normalSprite = "play_button";
			NextButton.pressedSprite = "play_button";
			NextButton.hoverSprite = "play_button";
			NextButtonSprite.spriteName = "play_button";

			// The perk tutorial appears only when LastLevelUnlocked is 2, the current level ID is
			// 2 and the save has no special attacks yet.
			if (gameSaveContainer.ActiveSave().LastLevelUnlocked == 2 && gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() == 2) {
				if (gameSaveContainer.ActiveSave().GetSpecialAttacks() == null) {
					TutorialPopups[1].Show();
				}
			}
		}
		
		// In both modes the three top panels slide to the local x and y origin, each keeping its
		// own z.
		TweenPosition.Begin(TopLeftPanel.gameObject, 1f, new Vector3(0, 0, TopLeftPanel.localPosition.z));
		TweenPosition.Begin(TopRightPanel.gameObject, 1f, new Vector3(0, 0, TopRightPanel.localPosition.z));
		TweenPosition.Begin(TopPanel.gameObject, 1f, new Vector3(0, 0, TopPanel.localPosition.z));
		
		// The mode is recorded only after the empty-team guard has passed, so a blocked switch
		// leaves the screen in team mode.
		currentMode = mode;
		
		// The swapper for the mode now shown slides out to its mirrored hide position, and the
		// other slides in, each over half a second.
		if (currentMode == SelectTeamUIMode.TeamLoadout) {
			TweenPosition.Begin(SelectUnitsSwapperButton.gameObject, .5f, this.selectUnitsSwapperButtonHidePosition);
			if (SelectSpecialAttacksSwapperButton != null) {
				TweenPosition.Begin(SelectSpecialAttacksSwapperButton.gameObject, .5f, this.selectSpecialAttacksSwapperButtonShowPosition);
			}
		} else {
			TweenPosition.Begin(SelectUnitsSwapperButton.gameObject, .5f, this.selectUnitsSwapperButtonShowPosition);
			if (SelectSpecialAttacksSwapperButton != null) {
				TweenPosition.Begin(SelectSpecialAttacksSwapperButton.gameObject, .5f, this.selectSpecialAttacksSwapperButtonHidePosition);
			}
		}
		
		// Each surviving slot is told whether its group is the active one, so only the arrows for
		// the current mode are turned on.
		for (int i = 0; i < SelectedSpecialAttacksSprites.Length; i++) {
			if (SelectedSpecialAttacksSprites[i] != null) {
				SelectedSpecialAttacksSprites[i].RefreshSelectedArrow(currentMode == SelectTeamUIMode.SpecialLoadout);
			}
		}
		
		for (int i = 0; i < SelectedTeamSprites.Length; i++) {
			if (SelectedTeamSprites[i] != null) {
				SelectedTeamSprites[i].RefreshSelectedArrow(currentMode == SelectTeamUIMode.TeamLoadout);
			}
		}
	}
	
	/// <summary>
	/// A null team is replaced with an empty array, so every remaining slot is cleared and no
	/// button is blacked out.
	/// </summary>
	public void UpdateUnitLoadout( GroundUnitType[] team, GroundUnitType activeType)
	{
		if (team == null) {
			team = new GroundUnitType[]{};
		}

		if (team.Length == 0) {
			team = new GroundUnitType[]{};
		}

		
		// Slot i shows team[i]. Slots past the team's length get None with the remove icon hidden,
		// and destroyed slots are skipped. For example, with team [Knight, Peon], 3 slots and
		// active Peon: slot 0 is Knight (inactive), slot 1 is Peon (active), slot 2 is None.
		for (int i = 0; i < SelectedTeamSprites.Length; i++) {
			if (SelectedTeamSprites[i] != null) {
				if (i >= team.Length) {
					SelectedTeamSprites[i].SetType(GroundUnitType.None, false, this);
					// SelectedTeamSpriteRemoveIcons is indexed in parallel with
					// SelectedTeamSprites, so it must be at least as long.
					SelectedTeamSpriteRemoveIcons[i].alpha = 0;
				} else {
					SelectedTeamSprites[i].SetType(team[i], activeType == team[i], this);
					SelectedTeamSpriteRemoveIcons[i].alpha = 1;
				}
			}
		}
		
		// A button is blacked out when its type appears anywhere in the team. The inner loop keeps
		// scanning after a match, which leaves the result unchanged.
		for (int i = 0; i < UnitButtons.Length; i++) {
			bool found = false;
			foreach (GroundUnitType type in team) {
				if (type == UnitButtons[i].GroundUnitType) {
					found = true;
				}
			}
			
			UnitButtons[i].RefreshBlackoutSprite(found);
		}
	}

	
	/// <summary>
	/// Mirrors UpdateUnitLoadout for special attacks, using the special slots, their remove icons
	/// and the special buttons.
	/// </summary>
	public void UpdateSpecialAttacksLoadout( SpecialAttackType[] special_attacks, SpecialAttackType activeType)
	{
		if (special_attacks == null) {
			special_attacks = new SpecialAttackType[]{};
		}

		if (special_attacks.Length == 0) {
			special_attacks = new SpecialAttackType[]{};
		}
		
		// Slot i shows special_attacks[i] and is marked active when it equals activeType. Slots
		// past the end are set to None with the remove icon hidden.
		for (int i = 0; i < SelectedSpecialAttacksSprites.Length; i++) {
			if (SelectedSpecialAttacksSprites[i] != null) {
				if (i >= special_attacks.Length) {
					SelectedSpecialAttacksSprites[i].SetType(SpecialAttackType.None, false);
					SelectedSpecialAttacksSpriteRemoveIcons[i].alpha = 0;
				} else {
					SelectedSpecialAttacksSprites[i].SetType(special_attacks[i], activeType == special_attacks[i]);
					SelectedSpecialAttacksSpriteRemoveIcons[i].alpha = 1;
				}
			}
		}
		
		// A special button is blacked out when its attack is already in the loadout.
		for (int i = 0; i < SpecialAttackButtons.Length; i++) {
			bool found = false;
			foreach (SpecialAttackType type in special_attacks) {
				if (type == SpecialAttackButtons[i].SpecialAttackType) {
					found = true;
				}
			}
			
			SpecialAttackButtons[i].RefreshBlackoutSprite(found);
		}
		Debug.Log("Done updating");
	}
	
	/// <summary>
	/// None brings back the intro labels and hides the info panel by scaling it to zero. Any other
	/// type fills the panel from a temporary unit instance.
	/// </summary>
	public void SetActiveUnitDisplay(GroundUnitType type) {
		if (type == GroundUnitType.None) {
			UnitSelectIntroLabel.localScale = this.UnitSelectIntroLabelStartScale;
			UnitSelectIntroTitleLabel.localScale = this.UnitSelectIntroTitleLabelStartScale;
			UnitDisplayPanel.localScale = Vector3.zero;
		} else {
		// The resource path is built from the enum's name; for example, Knight loads
		// "Units/FriendKnight". The loaded prefab is instantiated and cast to GameObject.
		GameObject instantiated = (GameObject)Instantiate(Resources.Load("Units/Friend" + type));
		GroundUnit unit = instantiated.GetComponent<GroundUnit>();
		// The stats read below are the values the unit holds after InitializeDefinition runs with
		// this level's atmosphere, setting and the save.
		unit.InitializeDefinition(0, levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);
		
		UnitDisplay_ArmorLabel.text = NameHelper.ArmorToFriendlyName(unit.Armor);
		UnitDisplay_ArmorSlider.sliderValue = unit.Armor / MaxArmor;
		
		// The armor change is scaled by 100 and floored, so tiny float differences below 0.01
		// count as no change. For example, Armor 0.35 and CoreArmor 0.30 give 5, which turns the
		// label green. A negative result turns it red, and no change white.
		int armorDifference = (int)Mathf.Floor((unit.Armor - unit.CoreArmor) * 100);
		
		if (armorDifference > 0) {
			UnitDisplay_ArmorLabel.color = new Color(0f, 1f, 0f, 1f);
		} else if (armorDifference < 0) {
			UnitDisplay_ArmorLabel.color = new Color(1f, 0f, 0f, 1f);
		} else {
			UnitDisplay_ArmorLabel.color = new Color(1f, 1f, 1f, 1f);
		}
		
		// Healers show heal effect where other units show damage. The label is the core value plus
		// the truncated difference; a negative difference carries its own minus sign, and a
		// positive one gets "+". For example, CoreDamage 10 and Damage 12.5 give "10+2".
		if (unit.GroundUnitType == GroundUnitType.Healer) {
			UnitDisplay_AttackLabel.text = "" + (int)unit.CoreHealEffect;
			if (unit.HealEffect != unit.CoreHealEffect) {
				if (unit.HealEffect - unit.CoreHealEffect < 0) {
					UnitDisplay_AttackLabel.text += "" + (int)(unit.HealEffect - unit.CoreHealEffect); 
				} else {
					UnitDisplay_AttackLabel.text += "+" + (int)(unit.HealEffect - unit.CoreHealEffect); 
				}
			}
			DamageOrHealSprite.spriteName = "SelectTeamScreen_InfoCore_Heal";
			DamageOrHealSprite.MakePixelPerfect();
		} else {
			UnitDisplay_AttackLabel.text = "" + (int)unit.CoreDamage;
			if (unit.Damage != unit.CoreDamage) {
				if (unit.Damage - unit.CoreDamage < 0) {
				UnitDisplay_AttackLabel.text += "" + (int)(unit.Damage - unit.CoreDamage); 
				} else {
					UnitDisplay_AttackLabel.text += "+" + (int)(unit.Damage - unit.CoreDamage); 
				}
			}
			DamageOrHealSprite.spriteName = "SelectTeamScreen_InfoCore_Attack";
			DamageOrHealSprite.MakePixelPerfect();
			Debug.Log(unit.name + " has Damage: " + unit.Damage + " and CoreDamage: " + unit.CoreDamage);
		}
		
		// The slider uses the effective value rather than the core value, divided by the matching
		// maximum.
		UnitDisplay_AttackSlider.sliderValue = unit.GroundUnitType == GroundUnitType.Healer ? unit.HealEffect / MaxHealEffect : unit.Damage / MaxDamage;

		UnitDisplay_CostLabel.text = "" + unit.Cost;

		// For example, CoreHealth 100, Health 120 and RegenerationRate 2 give "100+20[+2]", and
		// Health 90 gives "100-10". The bracketed part appears only when regeneration is non-zero.
		UnitDisplay_HealthLabel.text = "" + (int)unit.CoreHealth + (unit.CoreHealth == unit.Health ? string.Empty : (unit.Health > unit.CoreHealth ? "+" : string.Empty) + (int)(unit.Health - unit.CoreHealth)) + (unit.RegenerationRate == 0 ? string.Empty : "[+" + (int)unit.RegenerationRate + "]");
		UnitDisplay_HealthSlider.sliderValue = unit.Health / MaxHealth;
		
		// A MaxCount of zero or less leaves the build-limit label empty.
		UnitDisplay_MaxBuildLabel.text = unit.MaxCount > 0 ? "Max " + unit.MaxCount : string.Empty;
		UnitDisplay_NameLabel.text = "" + NameHelper.FriendGroundUnitDisplayName(unit.GroundUnitType);
		UnitDisplay_ShortDescriptionLabel.text = "\"" + NameHelper.FriendGroundUnitShortDescription(unit.GroundUnitType).ToUpper() + "\"";
		UnitDisplay_SpeedLabel.text = NameHelper.SpeedToFriendlyName(unit.WalkingSpeed);
		UnitDisplay_SpeedSlider.sliderValue = unit.WalkingSpeed / MaxSpeed;
		
		// The animation reference is taken now because the instance is destroyed before the
		// display sprite uses it.
		tk2dSpriteAnimation spriteAnim = unit.sprite.anim;
			
		// Every icon is hidden first, so icons from a previously shown unit do not linger.
		for (int i = 0; i < WeakAgainstSprites.Length; i++) {
				WeakAgainstSprites[i].alpha = 0;
		}
		for (int i = 0; i < StrongAgainstSprites.Length; i++) {
				StrongAgainstSprites[i].alpha = 0;
		}

		// Both indexes are shared by the weather, setting and unit loops, so icons fill each row
		// in that order until its sprites run out. addedIcons is cleared between loops because
		// each loop removes duplicates by a different enum.
		int strongAgainstIndex = 0;
		int weakAgainstIndex = 0;
		ArrayList addedIcons = new ArrayList();
			
		for (int i = 0; i < unit.WeatherEffects.Length; i++) {
			// A bonus is shown only if it needs no upgrade or the save owns the required one;
			// penalties have no upgrade check. addedIcons is shared within a loop, so an
			// atmosphere already shown as strong is not also added as weak.
			if (unit.WeatherEffects[i].EffectType == EffectType.Bonus && strongAgainstIndex < StrongAgainstSprites.Length) {
				if (!unit.WeatherEffects[i].RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(unit.WeatherEffects[i].UpgradeRequired)) {
					if (!addedIcons.Contains(unit.WeatherEffects[i].LevelAtmosphere)) {
						StrongAgainstSprites[strongAgainstIndex].alpha = 1;
						StrongAgainstSprites[strongAgainstIndex].spriteName = NameHelper.LevelAtmosphereSpriteName(unit.WeatherEffects[i].LevelAtmosphere) + "_weather_icon_small";
						StrongAgainstSprites[strongAgainstIndex++].MakePixelPerfect();
						addedIcons.Add(unit.WeatherEffects[i].LevelAtmosphere);
					}
				}
				} else if (unit.WeatherEffects[i].EffectType == EffectType.Penalty && weakAgainstIndex < WeakAgainstSprites.Length && !addedIcons.Contains(unit.WeatherEffects[i].LevelAtmosphere)) {
					WeakAgainstSprites[weakAgainstIndex].alpha = 1;
					WeakAgainstSprites[weakAgainstIndex].spriteName = NameHelper.LevelAtmosphereSpriteName(unit.WeatherEffects[i].LevelAtmosphere) + "_weather_icon_small";
					WeakAgainstSprites[weakAgainstIndex++].MakePixelPerfect();
					addedIcons.Add(unit.WeatherEffects[i].LevelAtmosphere);
				}
			}

			addedIcons.Clear();
			// Applies the same bonus and penalty scheme to the day or night setting effects.
			for (int i = 0; i < unit.SettingEffects.Length; i++) {
				if (unit.SettingEffects[i].EffectType == EffectType.Bonus && strongAgainstIndex < StrongAgainstSprites.Length) {
					if (!unit.SettingEffects[i].RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(unit.SettingEffects[i].UpgradeRequired)) {
						if (!addedIcons.Contains(unit.SettingEffects[i].LevelSetting)) {
							StrongAgainstSprites[strongAgainstIndex].alpha = 1;
							StrongAgainstSprites[strongAgainstIndex].spriteName = NameHelper.LevelSettingSpriteName(unit.SettingEffects[i].LevelSetting) + "_weather_icon_small";
							StrongAgainstSprites[strongAgainstIndex++].MakePixelPerfect();
							addedIcons.Add(unit.SettingEffects[i].LevelSetting);
						}
					}
			} else if (unit.SettingEffects[i].EffectType == EffectType.Penalty && weakAgainstIndex < WeakAgainstSprites.Length && !addedIcons.Contains(unit.SettingEffects[i].LevelSetting)) {
				WeakAgainstSprites[weakAgainstIndex].alpha = 1;
				WeakAgainstSprites[weakAgainstIndex].spriteName = NameHelper.LevelSettingSpriteName(unit.SettingEffects[i].LevelSetting) + "_weather_icon_small";
				WeakAgainstSprites[weakAgainstIndex++].MakePixelPerfect();
				addedIcons.Add(unit.SettingEffects[i].LevelSetting);
				}
			}

			addedIcons.Clear();
			// Unit matchups use the foe minimap icon for the opposing unit type instead of a
			// weather icon.
			for (int i = 0; i < unit.UnitEffects.Length; i++) {
				if (unit.UnitEffects[i].EffectType == EffectType.Bonus && strongAgainstIndex < StrongAgainstSprites.Length) {
					if (!unit.UnitEffects[i].RequiresUpgrade || gameSaveContainer.ActiveSave().HasUpgrade(unit.UnitEffects[i].UpgradeRequired)) {
						if (!addedIcons.Contains(unit.UnitEffects[i].GroundUnitType)) {
							StrongAgainstSprites[strongAgainstIndex].alpha = 1;
							StrongAgainstSprites[strongAgainstIndex].spriteName = NameHelper.GroundUnitSpriteName(unit.UnitEffects[i].GroundUnitType) + "_foe_minimap_icon";
							StrongAgainstSprites[strongAgainstIndex].MakePixelPerfect();
							StrongAgainstSprites[strongAgainstIndex++].MakePixelPerfect();
							addedIcons.Add(unit.UnitEffects[i].GroundUnitType);
						}
					}
			} else if (unit.UnitEffects[i].EffectType == EffectType.Penalty && weakAgainstIndex < WeakAgainstSprites.Length && !addedIcons.Contains(unit.UnitEffects[i].GroundUnitType)) {
					WeakAgainstSprites[weakAgainstIndex].alpha = 1;
					WeakAgainstSprites[weakAgainstIndex].spriteName = NameHelper.GroundUnitSpriteName(unit.UnitEffects[i].GroundUnitType) + "_foe_minimap_icon";
					WeakAgainstSprites[weakAgainstIndex].MakePixelPerfect();
					WeakAgainstSprites[weakAgainstIndex++].MakePixelPerfect();
					addedIcons.Add(unit.UnitEffects[i].GroundUnitType);
				}
			}

			// For example, level 3 with MaxLevel 10 gives "3/10" and a slider value of 0.3,
			// because the division is by the float MaxLevel.
			UnitDisplay_LevelLabel.text = "" + gameSaveContainer.ActiveSave().GetGroundUnitLevel(type) + "/" + (int)MaxLevel;
			UnitDisplay_LevelSlider.sliderValue = gameSaveContainer.ActiveSave().GetGroundUnitLevel(type) / MaxLevel;
			UnitDisplay_RechargeLabel.text = unit.CoolOff + "s";
			// All stats, including CoolOff, have been read by this point, so only the copied
			// values and the animation reference outlast the instance.
			Destroy(instantiated);
			
			// The display sprite plays the "walk" clip from the destroyed unit's animation
			// library.
			UnitDisplay_Sprite.anim = spriteAnim;
			UnitDisplay_Sprite.Play("walk");
			// Each listed type gets fixed local x and y offsets, and z is kept. A type missing
			// from this chain keeps whatever position the last shown unit left.
			if (type == GroundUnitType.Peon) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-345, 155, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.Knight) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-335, 130, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.HeavyKnight) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-355, 150, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.Pikeman) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-380, 130, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.Grenadier) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-340, 145, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.Gunner) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-345, 165, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.Calvary) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-355, 160, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.HeavyCalvary) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-355, 180, UnitDisplay_Sprite.transform.localPosition.z);
			} else if (type == GroundUnitType.Healer) {
				UnitDisplay_Sprite.transform.localPosition = new Vector3(-350, 130, UnitDisplay_Sprite.transform.localPosition.z);
			}
			
			// The intro labels are hidden and the info panel is shown at full scale.
			UnitSelectIntroLabel.localScale = Vector3.zero;
			UnitSelectIntroTitleLabel.localScale = Vector3.zero;
			UnitDisplayPanel.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// None restores the intro labels, hides the panel and clears the selected-attack picture. Any
	/// other type fills the panel from a temporary prefab instance.
	/// </summary>
	public void SetActiveSpecialAttackDisplay(SpecialAttackType type) {
		if (type == SpecialAttackType.None) {
			SpecialAttackSelectIntroLabel.localScale = this.SpecialAttackSelectIntroLabelStartScale;
			SpecialAttackSelectIntroTitleLabel.localScale = this.SpecialAttackSelectIntroTitleLabelStartScale;
			SpecialAttackDisplayPanel.localScale = Vector3.zero;
			
			SelectedSpecialAttackSprite.alpha = 0f;
		} else {
		
		// The path comes from the enum name under "Config/SpecialAttacks/", and the instance is
		// initialized with this level's atmosphere, setting and the save.
		GameObject instantiated = (GameObject)Instantiate(Resources.Load("Config/SpecialAttacks/" + type));
		SpecialAttack specialAttack = instantiated.GetComponent<SpecialAttack>();
		specialAttack.InitializeDefinition(levelConfig.Atmosphere, levelConfig.Setting, gameSaveContainer);

		SpecialAttackDisplay_NameLabel.text = NameHelper.SpecialAttackDisplayName(specialAttack.SpecialAttackType).ToUpper();
		SpecialAttackDisplay_ShortDescriptionLabel.text = "\"" + NameHelper.SpecialAttackShortDescription(specialAttack.SpecialAttackType).ToUpper() + "\"";
		SpecialAttackDisplay_DescriptionLabel.text = NameHelper.SpecialAttackLongDescription(specialAttack.SpecialAttackType);
		SpecialAttackDisplay_CostLabel.text = string.Empty + specialAttack.Cost;
		SpecialAttackDisplay_RechargeLabel.text = string.Empty + specialAttack.CoolOff + "s";
		// A negative count means unlimited: the number is blanked and the infinity sprite is
		// shown. Zero and above are printed as numbers.
		if (gameSaveContainer.ActiveSave().GetSpecialAttackCount(type) >= 0) {
			SpecialAttackDisplay_CountLabel.text = string.Empty + gameSaveContainer.ActiveSave().GetSpecialAttackCount(type);
			SpecialAttackDisplay_InfinitySprite.alpha = 0;
		} else {
			SpecialAttackDisplay_CountLabel.text = string.Empty;
			SpecialAttackDisplay_InfinitySprite.alpha = 1;
		}
		
		SpecialAttackDisplay_LevelLabel.text = specialAttack.Level + "/" + specialAttack.MaxLevel;
		// Casting MaxLevel to float makes the division fractional when both values are integers;
		// for example, level 2 of 5 gives 0.4 rather than 0.
		SpecialAttackDisplay_LevelSlider.sliderValue = specialAttack.Level / (float)specialAttack.MaxLevel;
		
		Destroy(instantiated);
		
		// The enlarged picture's name is the attack's sprite name plus "_select", resized to its
		// native size and made visible.
		SelectedSpecialAttackSprite.spriteName = NameHelper.SpecialAttackSpriteName(type) + "_select";
		SelectedSpecialAttackSprite.MakePixelPerfect();
		SelectedSpecialAttackSprite.alpha = 1f;
		
		SpecialAttackSelectIntroLabel.localScale = Vector3.zero;
		SpecialAttackSelectIntroTitleLabel.localScale = Vector3.zero;
		SpecialAttackDisplayPanel.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// The popup is chosen by its position in TutorialPopups; Show passes 1 when returning to team
	/// selection.
	/// </summary>
	public void HideTutorials(int index) {
		TutorialPopups[index].Hide();
	}
}
