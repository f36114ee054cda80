/*
 * Removes the clicked team slot's unit type through the manager, only in team loadout mode, and
 * plays the remove sound.
 */
using UnityEngine;

public class SelectTeamUI_UnitSelectedSpriteButton : MonoBehaviour {
	
	public SelectTeamUI_UnitSelectedSprite UnitSelectedSprite;
	public SelectTeamManager SelectTeamManager;
	
	void OnClick() {
		
		if(this.SelectTeamManager.selectTeamUI.currentMode != SelectTeamUIMode.TeamLoadout)
			return;
		
		this.SelectTeamManager.RemoveUnit(UnitSelectedSprite.GroundUnitType);

		AudioController.Play("Remove");
	}
}
