/*
 * Shows one upgrade card and animates it away after a purchase. Initialize fills in the texts and
 * sprites and picks a marble, mega-marble, real-money or empty price display. It also clears the
 * save's "new" flag for the card once the card is shown. PurchaseComplete runs a coroutine that
 * stamps the card, drops it off screen, tells UpgradeScreen the animation is finished and then
 * destroys the card. UpgradeScreen_UpgradeButtonHandler reads UpgradeID when the card is clicked.
 */
using UnityEngine;
using System.Collections;

public class UpgradeScreen_UpgradeButton : MonoBehaviour {
	private UpgradeScreen UpgradeScreen;
	public string UpgradeID = string.Empty;
	/// <summary>
	/// Holds the IAP id, not a price, and is set only for IAP-priced cards.
	/// </summary>
	public string IAPCost = string.Empty;
	
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;
	public UILabel DescriptionLabel;

	public UILabel CostLabel;
	public UISprite CostSprite;
	public UISprite MarbleSprite;

	public UILabel BuyLabel;
	public UILabel RecommendedLabel;
	
	public UISprite IconSprite;

	public UIImageButton ImageButton;
	public UISprite ImageButtonBackground;
	public UISprite ButtonSprite;

	public UISprite NewBannerSprite;
	public UISprite GotItSprite;

	public ParticleSystem explosionParticleSystem;
	public Vector3 explosionParticleSystemPosition;
	
	void Start() {
		UpgradeScreen = GameObject.Find("UpgradeScreen").GetComponent<UpgradeScreen>();
	}

	public void Initialize(bool isActive, int panelSprite, int iconSprite, string title, string subtitle, string description, int marbleCost, int megaMarbleCost, string IAPID, string upgradeID, bool recommended, GameSaveContainer gameSaveContainer, IAPManager iapManager, bool immediate) {
		// Inactive cards are hidden by scaling them to zero, and they keep their earlier UpgradeID
		// and labels.
		if (!isActive) {
			transform.localScale = Vector3.zero;
			return;
		} else {
			transform.localScale = Vector3.one;
		}

		TitleLabel.text = title;
		SubtitleLabel.text = subtitle;
		
		DescriptionLabel.text = description;

		ImageButton.normalSprite = "UpgradeScreen_AbilityBox_" + panelSprite;
		ImageButton.hoverSprite = "UpgradeScreen_AbilityBox_" + panelSprite;
		ImageButton.pressedSprite = "UpgradeScreen_AbilityBox_" + panelSprite;
		ImageButtonBackground.spriteName = "UpgradeScreen_AbilityBox_" + panelSprite;

		IconSprite.spriteName = "upgrade_icon_" + iconSprite;

		// Reading the flag also clears it in the active save, so the banner appears only the first
		// time the card is initialized.
		if (gameSaveContainer.ActiveSave().GetNewUpgradeCardFlag(upgradeID)) {
			NewBannerSprite.alpha = 1f;
			gameSaveContainer.ActiveSave().ClearNewUpgradeCardFlag(upgradeID);
		} else {
			NewBannerSprite.alpha = 0f;
		}

		if (recommended) {
			RecommendedLabel.alpha = 1f;
		} else {
			RecommendedLabel.alpha = 0f;
		}

		// Pricing order is a positive marbleCost, then a positive megaMarbleCost, then a non-empty
		// IAPID, and otherwise no price at all. The cost text turns red when the balance is below
		// the cost.
		if (marbleCost > 0) {

			CostLabel.text = string.Empty + marbleCost;
			BuyLabel.text = "Buy upgrade!";
			CostSprite.alpha = 1f;
			MarbleSprite.alpha = 1f;
			MarbleSprite.spriteName = "marble_icon";
			MarbleSprite.MakePixelPerfect();
			if (gameSaveContainer.ActiveSave().Marbles >= marbleCost) {
				CostLabel.color = new Color(1,1,1,1);
			} else {
				CostLabel.color = new Color(1,0,0,1);
			}
			
			ButtonSprite.spriteName = "UpgradeScreen_AbilityBox_btn_upgrade_blue";
			
		} else if (megaMarbleCost > 0) {
			
			CostLabel.text = string.Empty + megaMarbleCost;
			BuyLabel.text = "Buy upgrade!";
			CostSprite.alpha = 1f;
			MarbleSprite.alpha = 1f;
			MarbleSprite.spriteName = "megamarble_icon";
			MarbleSprite.MakePixelPerfect();
			if (gameSaveContainer.ActiveSave().MegaMarbles >= megaMarbleCost) {
				CostLabel.color = new Color(1,1,1,1);
			} else {
				CostLabel.color = new Color(1,0,0,1);
			}
			
			ButtonSprite.spriteName = "UpgradeScreen_AbilityBox_btn_upgrade_gold";
			
		} else if (IAPID != string.Empty) {
			IAPCost = IAPID;
			// While the store data is not up to date, the label shows "Buy" instead of the store's
			// price string.
			if (iapManager.IsUpToDate) {
				CostLabel.text = iapManager.GetIAPCost(IAPID);
			} else {
				CostLabel.text = "Buy";
			}
			BuyLabel.text = "Buy upgrade!";
			CostSprite.alpha = 1f;
			MarbleSprite.spriteName = "cash_icon";
			MarbleSprite.MakePixelPerfect();
			// IAP cards get the cash icon, but it stays hidden.
			MarbleSprite.alpha = 0f;
			CostLabel.color = new Color(1,1,1,1);
			
			ButtonSprite.spriteName = "UpgradeScreen_AbilityBox_btn_upgrade_gray";
		} else {
			CostLabel.text = string.Empty;
			BuyLabel.text = string.Empty;
			CostSprite.alpha = 0f;
			MarbleSprite.alpha = 0f;
		}
		
		// UpgradeID is assigned last and only for active cards.
		UpgradeID = upgradeID;
	}
	
	public void UpdateCostLabel(string text) {
		CostLabel.text = text;
	}


	/// <summary>
	/// Timeline: a 0.1-second pause, then the stamp shrinks from three times its size while fading
	/// in over 0.15 seconds. After 0.25 seconds the card slides down and rotates 45 degrees over
	/// 0.5 seconds. About 0.85 seconds after the start, UpgradeScreen is notified and the card is
	/// destroyed.
	/// </summary>
	IEnumerator _PurchaseComplete(bool delay) {
		yield return new WaitForSeconds(0.1f);
		
		IconSprite.transform.localPosition += new Vector3(0, 0, -1);

		Vector3 pos = transform.localPosition + explosionParticleSystemPosition;
				
		AudioController.Play("BuyUpgrade");
		
		GotItSprite.alpha = 0f;
		// The original scale is kept as the tween target, so the stamp shrinks back to its normal
		// size.
		Vector3 GotItSpriteScale = GotItSprite.transform.localScale;
		GotItSprite.transform.localScale = 3 * GotItSprite.transform.localScale;
		
		CostSprite.transform.localScale = Vector3.zero;
		CostLabel.transform.localScale = Vector3.zero;

		TweenAlpha.Begin(GotItSprite.gameObject, 0.15f, 1f);
		TweenScale.Begin(GotItSprite.gameObject, 0.15f, GotItSpriteScale);
		
		yield return new WaitForSeconds(0.25f);
		
		// The card drops by Screen.height in local units.
		TweenPosition.Begin(gameObject, 0.5f, transform.localPosition + new Vector3(0, -Screen.height, 0));
		TweenRotation.Begin(gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, 45)));

		yield return new WaitForSeconds(0.5f);

		// Unity's Destroy takes effect at the end of the frame, so this object still exists during
		// the PurchaseAnimationFinished call.
		UpgradeScreen.PurchaseAnimationFinished(UpgradeID);
		Destroy(gameObject);
	}
	
	public void PurchaseComplete(bool delay) {
		StartCoroutine(_PurchaseComplete(delay));
	}

	public void Flip() {
		// Squashes the card's X scale to 0 over 0.25 seconds; nothing in this class restores it.
		TweenScale.Begin(gameObject, 0.25f, new Vector3(0, 1, 1));
	}
}
