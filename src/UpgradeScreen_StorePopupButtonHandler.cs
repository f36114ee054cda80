/*
 * Passes its Tag to the UpgradeScreen_StorePopup on its parent object and plays a click sound.
 */
using UnityEngine;

public class UpgradeScreen_StorePopupButtonHandler : MonoBehaviour {

	public string Tag;

	void OnClick() {
		UpgradeScreen_StorePopup popup = transform.parent.GetComponent<UpgradeScreen_StorePopup>();
		popup.ButtonHit(Tag);
		AudioController.Play("Click");
	}
}
