/*
 * Puts the reset button in the game-center button's place and shifts the game-center button 10000
 * units along x and y.
 */
using UnityEngine;

public class LandingPage_SettingsBar : MonoBehaviour {

public Transform GameCenterButton;
public Transform ResetButton;

	// Use this for initialization
	void Start () {
		ResetButton.localPosition = GameCenterButton.localPosition;
		GameCenterButton.localPosition += new Vector3 (10000f, 10000f, 0f);
			
	}
}
