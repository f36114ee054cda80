/*
 * Forwards an NGUI click to the team manager's next action, then plays a click sound.
 */
using UnityEngine;

public class SelectTeamUI_NextButtonhandler : MonoBehaviour {
	public SelectTeamManager manager;
	
	void OnClick() {		
		manager.NextButtonHit();
		
		AudioController.Play("Click");
	}
}
