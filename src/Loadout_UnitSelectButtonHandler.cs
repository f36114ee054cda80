using UnityEngine;

/// <summary>
/// Passes NGUI clicks on the child button up to Loadout_UnitSelectButton on the parent.
/// </summary>
public class Loadout_UnitSelectButtonHandler : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnClick()
	{
		transform.parent.GetComponent<Loadout_UnitSelectButton>().OnClick();
	}
}
