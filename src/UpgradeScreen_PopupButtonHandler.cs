/*
 * Passes its Tag to the UpgradeScreen_Popup on its parent object and plays a click sound.
 */
using UnityEngine;

public class UpgradeScreen_PopupButtonHandler : MonoBehaviour {

	public string Tag;

	void OnClick() {
		UpgradeScreen_Popup popup = transform.parent.GetComponent<UpgradeScreen_Popup>();
		popup.ButtonHit(Tag);
		AudioController.Play("Click");
	}
}
