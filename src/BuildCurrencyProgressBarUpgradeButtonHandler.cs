/*
 * Asks the grandparent's BuildCurrencyProgressBar to upgrade, playing the fill sound even when
 * refused.
 */
using UnityEngine;

public class BuildCurrencyProgressBarUpgradeButtonHandler : MonoBehaviour {


	void OnClick() {
		bool result = transform.parent.parent.GetComponent<BuildCurrencyProgressBar>().UpgradeLevel();
		AudioController.Play("CurrencyFill");
	}
}
