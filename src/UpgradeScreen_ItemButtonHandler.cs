/*
 * Forwards a click on a category button to the UpgradeScreen found by name, but ignores the click
 * while either popup is open or buttons are inactive.
 */
using UnityEngine;

public class UpgradeScreen_ItemButtonHandler : MonoBehaviour {

	public UpgradeScreen UpgradeScreen;
	public UpgradeScreen_ItemButton ItemButton;

	void Start() {
		UpgradeScreen = GameObject.Find("UpgradeScreen").GetComponent<UpgradeScreen>();
		// The button data lives on the parent object, not on this handler's own object.
		ItemButton = transform.parent.GetComponent<UpgradeScreen_ItemButton>();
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
		// Only ButtonsActiveLong is cleared here; unlike the buy handlers, this handler leaves
		// ButtonsActive unchanged.
		UpgradeScreen.ButtonsActiveLong = false;
		UpgradeScreen.ItemButtonHit(ItemButton.GroundUnitType, ItemButton.SpecialAttackType, ItemButton.ItemButtonType, false);
		AudioController.Play("Click");
	}
}
