using UnityEngine;

/// <summary>
/// Relays the click to the SpecialAttackButton on the parent object.
/// </summary>
public class SpecialAttackButtonHandler : MonoBehaviour
{
	private void OnClick()
	{
		transform.parent.GetComponent<SpecialAttackButton>().OnClick();
	}
}
