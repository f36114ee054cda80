/*
 * Passes a click on this object to the Loadout_SpecialAttackSelectButton on its parent.
 */
using UnityEngine;

public class Loadout_SpecialAttackSelectButtonHandler : MonoBehaviour
{
	void OnClick()
	{
		transform.parent.GetComponent<Loadout_SpecialAttackSelectButton>().OnClick();
	}
}
