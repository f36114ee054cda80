/*
 * Relays a click on this child to the OnClick of the parent's Loadout_SpecialAttackButton.
 */
using UnityEngine;

public class Loadout_SpecialAttackButtonHandler : MonoBehaviour
{
	private void OnClick()
	{
		transform.parent.GetComponent<Loadout_SpecialAttackButton>().OnClick();
	}
}
