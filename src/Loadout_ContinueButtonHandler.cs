/*
 * Forwards a continue-button click to the scene's LoadoutManager and plays a click sound, then
 * ignores clicks until a coroutine turns input back on.
 */
using System.Collections;
using UnityEngine;

public class Loadout_ContinueButtonHandler : MonoBehaviour
{
	private LoadoutManager loadoutManager;
	private bool CanHandleInput = true;
	private float timeToDelayInput = 1f;

	private void Start()
	{
		loadoutManager = GameObject.Find("LoadoutManager").GetComponent<LoadoutManager>();
	}

	private void OnClick()
	{
		if (!CanHandleInput)
		{
			return;
		}
		loadoutManager.OnContinueClicked();
		CanHandleInput = false;
		// Clicks that come within timeToDelayInput seconds, which is one second by default, return
		// early at the check above.
		StartCoroutine(_EnableInput());
		AudioController.Play("Click");
	}

	private IEnumerator _EnableInput()
	{
		yield return new WaitForSeconds(timeToDelayInput);
		CanHandleInput = true;
	}
}
