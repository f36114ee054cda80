/*
 * Sends a buy request for this component's UpgradeID to UpgradeScreen, with the same popup and
 * ButtonsActive guards as the other handlers.
 */
using UnityEngine;

public class UpgradeScreen_LevelUpgradeButtonHandler : MonoBehaviour {

	public string UpgradeID;
	public UpgradeScreen UpgradeScreen;

	void Start() {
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
		// ButtonsActive is cleared before the buy call, so later clicks are ignored until
		// something sets it back to true.
		UpgradeScreen.ButtonsActive = false;
		UpgradeScreen.BuyButtonHit(UpgradeID);
		AudioController.Play("Click");
	}
}
