/*
 * Sends the UpgradeID of the card on the parent object to UpgradeScreen.BuyButtonHit, ignoring the
 * click while a popup is open or buttons are inactive.
 */
using UnityEngine;

public class UpgradeScreen_UpgradeButtonHandler : MonoBehaviour {

	public UpgradeScreen_UpgradeButton UpgradeButton;
	public UpgradeScreen UpgradeScreen;

	void Start() {
		UpgradeButton = transform.parent.GetComponent<UpgradeScreen_UpgradeButton>();
		UpgradeScreen = GameObject.Find("UpgradeScreen").GetComponent<UpgradeScreen>();
	}

	void OnClick() {
		if (UpgradeScreen.PopupIsActive) {
			return;
		}
		if (UpgradeScreen.StorePopupIsActive) {
			return;
		}

		if (!UpgradeScreen.ButtonsActive) {
			return;
		}
		// Clearing ButtonsActive first blocks further card clicks until something sets it back to
		// true.
		UpgradeScreen.ButtonsActive = false;
		UpgradeScreen.BuyButtonHit(UpgradeButton.UpgradeID);
		AudioController.Play("Click");
	}
}
