/*
 * Switches the team UI to this button's mode on click and plays a click sound.
 */
using UnityEngine;

public class SelectTeamUI_SwapButton : MonoBehaviour {
	
	public SelectTeamUI SelectTeamUI;	
	public SelectTeamUIMode Mode;
	
	void OnClick() {
		this.SelectTeamUI.Show(Mode);		
		AudioController.Play("Click");
	}
}
