/*
 * Offers a currency pack when the player cannot afford an upgrade. Show picks the smallest marble
 * or mega-marble pack whose amount exceeds the shortfall and records that pack's lower-cased id in
 * IAPID. It also fades in the overlay and sets UpgradeScreen.StorePopupIsActive, which blocks the
 * other button handlers; Hide reverses both. When the IAP manager is not up to date, Show uses a
 * simple "OK" layout with an empty IAPID, so confirming only closes the popup.
 */
using UnityEngine;

public class UpgradeScreen_StorePopup : MonoBehaviour {

	public MenuItemAnimator menuItemAnimator;
	public UpgradeScreen UpgradeScreen;

	public UILabel TitleLabel;
	public UILabel SubTitleLabel;
	public UILabel DescriptionLabel;
	public UILabel DefaultLabel;
	
	public UILabel CostLabel;
	public UILabel ValueLabel;

	
	public UISprite IconSprite;
	public UISprite MarbleSprite;
	public UISprite PanelSprite;

	public UIImageButton ImageButton;
	public UISprite ImageButtonBackground;

	/// <summary>
	/// Pack id picked by Show; an empty value makes ButtonHit close the popup instead of buying.
	/// </summary>
	public string IAPID;
	
	public UISprite Overlay;

	void Start() {
		UpgradeScreen = GameObject.Find("UpgradeScreen").GetComponent<UpgradeScreen>();
	}

	public void Show(int marbleCost, int megaMarbleCost, GameSaveContainer gameSaveContainer, IAPManager iapManager)
	{
		// A Show call while the popup is already open is ignored.
		if (UpgradeScreen.StorePopupIsActive) {
			return;
		}
		
		// Fallback layout with no pack offer. If both costs are 0, the title and subtitle keep
		// their previous text.
		if (iapManager.IsUpToDate == false) {
			if (marbleCost > 0) {
				TitleLabel.text = "NOT ENOUGH MARBLES!";
				SubTitleLabel.text = "Get some more!";
			} else if (megaMarbleCost > 0) {
				TitleLabel.text = "NOT ENOUGH MEGA MARBLES!";
				SubTitleLabel.text = "Get some more!";
			}
			ValueLabel.text = "";
			DescriptionLabel.text = "";
			DefaultLabel.alpha = 1f;
			CostLabel.text = "OK";
			IconSprite.alpha = 0f;
			MarbleSprite.alpha = 0f;
			IAPID = "";
		} else {
			// A positive marbleCost selects marble packs; otherwise mega-marble packs are offered.
			if (marbleCost > 0) {
				MarbleSprite.spriteName = "marble_icon";
				TitleLabel.text = "NOT ENOUGH MARBLES!";
				SubTitleLabel.text = "Buy some marbles from the store?";
				// The shortfall is compared with strict less-than against the small, medium and
				// large pack amounts. For example, a cost of 120 with a balance of 50 gives a diff
				// of 70, which picks the small pack if it holds 100. If the diff is not below the
				// large pack's amount, no branch runs, and the icon, labels and IAPID keep their
				// earlier values.
				int diff = marbleCost - gameSaveContainer.ActiveSave().Marbles;
				if (diff < iapManager.GetIAP("MARBLES_SMALL").Marbles) {
					IconSprite.spriteName = "buymarbles0";
					DescriptionLabel.text = "POUCH OF MARBLES";
					ValueLabel.text = "+" + iapManager.GetIAP("MARBLES_SMALL").Marbles;
					CostLabel.text = string.Empty + iapManager.GetIAP("MARBLES_SMALL").Cost;
					IAPID = "MARBLES_SMALL";
				} else if (diff < iapManager.GetIAP("MARBLES_MEDIUM").Marbles) {
					IconSprite.spriteName = "buymarbles1";
					DescriptionLabel.text = "BIG BAG OF MARBLES";
					ValueLabel.text = "+" + iapManager.GetIAP("MARBLES_MEDIUM").Marbles;
					CostLabel.text = string.Empty + iapManager.GetIAP("MARBLES_MEDIUM").Cost;
					IAPID = "MARBLES_MEDIUM";
				} else if (diff < iapManager.GetIAP("MARBLES_LARGE").Marbles) {
					IconSprite.spriteName = "buymarbles2";
					DescriptionLabel.text = "HUGE SACK OF MARBLES";
					ValueLabel.text = "+" + iapManager.GetIAP("MARBLES_LARGE").Marbles;
					CostLabel.text = string.Empty + iapManager.GetIAP("MARBLES_LARGE").Cost;
					IAPID = "MARBLES_LARGE";
				}
				DefaultLabel.alpha = 0f;
				IconSprite.alpha = 1f;
				MarbleSprite.alpha = 1f;
			} else {
				MarbleSprite.spriteName = "megamarble_icon";
				TitleLabel.text = "NOT ENOUGH MEGA MARBLES!";
				SubTitleLabel.text = "Buy some mega marbles from the store?";
				int diff = megaMarbleCost - gameSaveContainer.ActiveSave().MegaMarbles;
				if (diff < iapManager.GetIAP("MEGAMARBLES_SMALL").MegaMarbles) {
					IconSprite.spriteName = "buymmarbles0";
					DescriptionLabel.text = "POUCH OF MEGA MARBLES";
					ValueLabel.text = "+" + iapManager.GetIAP("MEGAMARBLES_SMALL").MegaMarbles;
					CostLabel.text = string.Empty + iapManager.GetIAP("MEGAMARBLES_SMALL").Cost;
					IAPID = "MEGAMARBLES_SMALL";
				} else if (diff < iapManager.GetIAP("MEGAMARBLES_MEDIUM").MegaMarbles) {
					IconSprite.spriteName = "buymmarbles1";
					DescriptionLabel.text = "BIG BAG OF MEGA MARBLES";
					ValueLabel.text = "+" + iapManager.GetIAP("MEGAMARBLES_MEDIUM").MegaMarbles;
					CostLabel.text = string.Empty + iapManager.GetIAP("MEGAMARBLES_MEDIUM").Cost;
					IAPID = "MEGAMARBLES_MEDIUM";
				} else if (diff < iapManager.GetIAP("MEGAMARBLES_LARGE").MegaMarbles) {
					IconSprite.spriteName = "buymmarbles2";
					DescriptionLabel.text = "HUGE SACK OF MEGA MARBLES";
					ValueLabel.text = "+" + iapManager.GetIAP("MEGAMARBLES_LARGE").MegaMarbles;
					CostLabel.text = string.Empty + iapManager.GetIAP("MEGAMARBLES_LARGE").Cost;
					IAPID = "MEGAMARBLES_LARGE";
				}
				DefaultLabel.alpha = 0f;
				IconSprite.alpha = 1f;
				MarbleSprite.alpha = 1f;
			}
		}
		// The ids are looked up with upper-case names above, but they are stored and passed on
		// lower-cased, for example "marbles_small".
		IAPID = IAPID.ToLower ();
		// The overlay fades to 0.6 alpha over 0.5 seconds; Hide fades it back to 0.
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0.6f);
		IconSprite.MakePixelPerfect();
		
		UpgradeScreen.StorePopupIsActive = true;

		menuItemAnimator.Show();
	}

	public void Hide() {
		UpgradeScreen.StorePopupIsActive = false;
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0f);
		menuItemAnimator.Hide();
	}

	public void ButtonHit(string Tag) {
		if (Tag == "close") {
			Hide();
		} else {
			// An empty IAPID comes from the fallback layout, so confirming then simply closes the
			// popup.
			if (IAPID == string.Empty) {
				Hide();
			} else {
				Debug.Log ("Buying " + IAPID);
				UpgradeScreen.BuyCurrencyButtonHit(IAPID);
			}

		}
	}
}
