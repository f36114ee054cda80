/*
 * Forwards an NGUI click to the team manager's back action, then plays a click sound.
 */
using UnityEngine;

public class SelectTeamUI_BackButtonhandler : MonoBehaviour {
	public SelectTeamManager manager;
	
	void OnClick() {		
		manager.BackButtonHit();
		AudioController.Play("Click");
	}
}
