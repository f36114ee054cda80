/*
 * Sets up one category button on the upgrade screen and switches its selection highlight on and
 * off. Initialize sorts the button into one of five kinds and stores the matching GroundUnitType,
 * SpecialAttackType and ItemButtonType in the public fields. UpgradeScreen_ItemButtonHandler reads
 * those fields when the button is clicked. Initialize ends by calling SetSelected(false), so a
 * caller that wants the button selected must call SetSelected(true) afterwards.
 */
using UnityEngine;

public class UpgradeScreen_ItemButton : MonoBehaviour {

	public GroundUnitType GroundUnitType;
	public SpecialAttackType SpecialAttackType;
	public UpgradeScreen_ItemButtonType ItemButtonType;

	public UIImageButton Button;
	public UISprite SelectedSprite;
	public UISprite BackgroundSprite;
	public UILabel Label, LevelLabel;
	public UISprite NewSpriteOverlay;
	/// <summary>
	/// Base sprite name chosen by Initialize; "_button" is appended to it at the end for every
	/// button state and for the background.
	/// </summary>
	string spriteName = string.Empty;

	/// <summary>
	/// The kind is chosen in a fixed order: Recruitment and Purchase come first, then a non-None
	/// GroundUnitType, then a non-None SpecialAttackType, and otherwise Tower. For example, a call
	/// with ItemButtonType Unit and both types None ends up as Tower.
	/// </summary>
	public void Initialize(GroundUnitType GroundUnitType, SpecialAttackType SpecialAttackType, UpgradeScreen_ItemButtonType ItemButtonType, string labelText, bool isActive, bool hasNew) {
		// Inactive buttons are hidden by scaling them to zero, and they keep their earlier types
		// and sprites.
		if (!isActive) {
			transform.localScale = Vector3.zero;
			return;
		} else {
			transform.localScale = Vector3.one;
		}

		if (ItemButtonType == UpgradeScreen_ItemButtonType.Recruitment) {
			this.GroundUnitType = GroundUnitType.None;
			this.SpecialAttackType = SpecialAttackType.None;
			this.ItemButtonType = UpgradeScreen_ItemButtonType.Recruitment;
			spriteName = "recruit";
			SelectedSprite.spriteName = "unit_selected_buttonoverlay";
			SelectedSprite.MakePixelPerfect();
		} else if (ItemButtonType == UpgradeScreen_ItemButtonType.Purchase) {
			this.GroundUnitType = GroundUnitType.None;
			this.SpecialAttackType = SpecialAttackType.None;
			this.ItemButtonType = UpgradeScreen_ItemButtonType.Purchase;
			spriteName = "perks";
			// The shift is added to the overlay's current position, so it adds up over repeated
			// Purchase initializations of the same button.
			SelectedSprite.transform.localPosition += new Vector3(-2, 0, 0);
			SelectedSprite.spriteName = "perks_selected_buttonoverlay";
			SelectedSprite.MakePixelPerfect();
		} else if (GroundUnitType != GroundUnitType.None) {
			this.GroundUnitType = GroundUnitType;
			this.SpecialAttackType = SpecialAttackType.None;
			this.ItemButtonType = UpgradeScreen_ItemButtonType.Unit;
			spriteName = NameHelper.GroundUnitSpriteName(this.GroundUnitType);
			// These four unit types get the elite overlay; every other unit type gets the ordinary
			// unit overlay.
			if (GroundUnitType == GroundUnitType.HeavyCalvary ||
				GroundUnitType == GroundUnitType.HeavyKnight ||
				GroundUnitType == GroundUnitType.Grenadier ||
				GroundUnitType == GroundUnitType.Healer) {
				SelectedSprite.spriteName = "eliteunit_selected_buttonoverlay";
			} else {
				SelectedSprite.spriteName = "unit_selected_buttonoverlay";
			}
			SelectedSprite.MakePixelPerfect();
		} else if (SpecialAttackType != SpecialAttackType.None) {
			this.GroundUnitType = GroundUnitType.None;
			this.SpecialAttackType = SpecialAttackType;
			this.ItemButtonType = UpgradeScreen_ItemButtonType.SpecialAttack;
			spriteName = NameHelper.SpecialAttackSpriteName(this.SpecialAttackType);
			SelectedSprite.spriteName = "perk_selected_buttonoverlay";
			SelectedSprite.MakePixelPerfect();
		} else {
			this.GroundUnitType = GroundUnitType.None;
			this.SpecialAttackType = SpecialAttackType.None;
			this.ItemButtonType = UpgradeScreen_ItemButtonType.Tower;
			spriteName = "base";
			SelectedSprite.spriteName = "base_selected_buttonoverlay";
			SelectedSprite.MakePixelPerfect();
		}

		SetSelected(false);

		Label.text = labelText;

		
		// LevelLabel is cleared only when labelText is empty; in every other case it keeps
		// whatever text it already had.
		if (labelText == string.Empty) {
			LevelLabel.text = string.Empty;
		}

		if (hasNew) {
			NewSpriteOverlay.alpha = 1f;
		} else {
			NewSpriteOverlay.alpha = 0f;
		}

		Button.normalSprite = spriteName + "_button";
		Button.hoverSprite = spriteName + "_button";
		Button.pressedSprite = spriteName + "_button";
		BackgroundSprite.spriteName = spriteName + "_button";
	}

	/// <summary>
	/// Selecting hides the "new" overlay, and deselecting does not bring it back; only a later
	/// Initialize with hasNew set shows it again.
	/// </summary>
	public void SetSelected(bool selected) {
		if (selected) {
			NewSpriteOverlay.alpha = 0f;
			SelectedSprite.alpha = 1f;
		} else {
			SelectedSprite.alpha = 0f;
		}
	}
}
