/*
 * Removes the clicked loadout slot's special attack through the manager, but only while the UI is
 * in special loadout mode, and plays the remove sound.
 */
using UnityEngine;

public class SelectTeamUI_SpecialAttackSelectedSpriteButton : MonoBehaviour {
	
	public SelectTeamUI_SpecialAttackSelectedSprite SpecialAttackSelectedSprite;
	public SelectTeamManager SelectTeamManager;
	
	void OnClick() {
		
		if(this.SelectTeamManager.selectTeamUI.currentMode != SelectTeamUIMode.SpecialLoadout)
			return;
		
		this.SelectTeamManager.RemoveSpecialAttack(SpecialAttackSelectedSprite.SpecialAttackType);
		AudioController.Play("Remove");
	}
}
