/*
 * Fills in and shows the upgrade detail popup. Show chooses marble or mega-marble pricing and
 * styles the buy button according to whether the active save can afford it. It then sets
 * UpgradeScreen.PopupIsActive, which makes the other button handlers ignore clicks; Hide clears
 * that flag again. ButtonHit treats "close" as Hide and any other tag as a purchase confirmation
 * for the UpgradeID stored by Show.
 */
using UnityEngine;

public class UpgradeScreen_Popup : MonoBehaviour {

	public MenuItemAnimator menuItemAnimator;
	public UpgradeScreen UpgradeScreen;
	/// <summary>
	/// Set by Show and passed to BuyConfirmed when the player confirms.
	/// </summary>
	public string UpgradeID;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel DetailLabel0;
	public UILabel DetailLabel1;
	public UILabel DetailLabel2;

	public UILabel BuyLabel;
	public UILabel CostLabel;
	
	public UISprite IconSprite;
	public UISprite PanelSprite;
	public UISprite MarbleSprite;

	public UIImageButton ImageButton;
	public UISprite ImageButtonBackground;

	void Start() {
		UpgradeScreen = GameObject.Find("UpgradeScreen").GetComponent<UpgradeScreen>();
	}

	public void Show(string UpgradeID, string title, string description, string detail0, string detail1, string detail2, int iconSprite, int panelSprite, int marbleCost, int megaMarbleCost, GameSaveContainer gameSaveContainer)
	{
		// A Show call while the popup is already open is ignored, so the first popup's content and
		// UpgradeID are kept.
		if (UpgradeScreen.PopupIsActive) {
			return;
		}
		this.UpgradeID = UpgradeID;
		TitleLabel.text = title;
		DescriptionLabel.text = description;
		DetailLabel0.text = detail0;
		DetailLabel1.text = detail1;
		DetailLabel2.text = detail2;

		// A positive marbleCost selects marble pricing; in every other case the mega-marble price
		// is shown, whatever its value.
		if (marbleCost > 0) {
			MarbleSprite.spriteName = "marble_icon";
			CostLabel.text = string.Empty + marbleCost;
			// Affordability only changes the look of the button: blue or gold with "Buy this
			// upgrade!" when the balance covers the cost, gray with "Requires" when it does not.
			// ButtonHit still confirms either way.
			if (gameSaveContainer.ActiveSave().Marbles >= marbleCost) {
				ImageButton.normalSprite = "UpgradeScreen_PopUp_BTN_BuyBlue";
				ImageButton.hoverSprite = "UpgradeScreen_PopUp_BTN_BuyBlue";
				ImageButton.pressedSprite = "UpgradeScreen_PopUp_BTN_BuyBlue";
				ImageButtonBackground.spriteName = "UpgradeScreen_PopUp_BTN_BuyBlue";
				BuyLabel.text = "Buy this upgrade!";
			} else {
				ImageButton.normalSprite = "UpgradeScreen_PopUp_BTN_BuyGray";
				ImageButton.hoverSprite = "UpgradeScreen_PopUp_BTN_BuyGray";
				ImageButton.pressedSprite = "UpgradeScreen_PopUp_BTN_BuyGray";
				ImageButtonBackground.spriteName = "UpgradeScreen_PopUp_BTN_BuyGray";
				BuyLabel.text = "Requires";
			}
		} else {
			MarbleSprite.spriteName = "megamarble_icon";
			CostLabel.text = string.Empty + megaMarbleCost;
			if (gameSaveContainer.ActiveSave().MegaMarbles >= megaMarbleCost) {
				ImageButton.normalSprite = "UpgradeScreen_PopUp_BTN_BuyGold";
				ImageButton.hoverSprite = "UpgradeScreen_PopUp_BTN_BuyGold";
				ImageButton.pressedSprite = "UpgradeScreen_PopUp_BTN_BuyGold";
				ImageButtonBackground.spriteName = "UpgradeScreen_PopUp_BTN_BuyGold";
				BuyLabel.text = "Buy this upgrade!";
			} else {
				ImageButton.normalSprite = "UpgradeScreen_PopUp_BTN_BuyGray";
				ImageButton.hoverSprite = "UpgradeScreen_PopUp_BTN_BuyGray";
				ImageButton.pressedSprite = "UpgradeScreen_PopUp_BTN_BuyGray";
				ImageButtonBackground.spriteName = "UpgradeScreen_PopUp_BTN_BuyGray";
				BuyLabel.text = "Requires";
			}
		}

		// The sprite numbers are appended to base names; for example, iconSprite 3 gives
		// "upgrade_icon_3".
		IconSprite.spriteName = "upgrade_icon_" + iconSprite;
		PanelSprite.spriteName = "UpgradeScreen_PopUp_Core" + panelSprite;
		
		UpgradeScreen.PopupIsActive = true;

		menuItemAnimator.Show();
	}

	public void Hide() {
		UpgradeScreen.PopupIsActive = false;
		menuItemAnimator.Hide();
	}

	public void ButtonHit(string Tag) {
		if (Tag == "close") {
			Hide();
		} else {
			// Any tag other than "close" confirms the purchase.
			UpgradeScreen.BuyConfirmed(UpgradeID, null);
		}
	}
}
