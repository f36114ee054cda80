/*
 * Relays a click on this child to the parent GroundUnitButton.
 */
using UnityEngine;

public class GroundUnitButtonHandler : MonoBehaviour {

	void OnClick () {
		transform.parent.GetComponent<GroundUnitButton>().OnClick();
	}
}
