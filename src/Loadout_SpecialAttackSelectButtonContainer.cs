/*
 * Start collects the children named Button0 through Button(NumberOfButtons-1). Initialize gives
 * the first nine their fixed attack types and removes the tenth and eleventh. NumberOfButtons must
 * be at least 11, or the fixed indexes run past the array.
 */
using UnityEngine;

public class Loadout_SpecialAttackSelectButtonContainer : MonoBehaviour
{
	public int NumberOfButtons;
	
	Loadout_SpecialAttackSelectButton[] buttons;
	
	// Use this for initialization
	void Start ()
	{
		buttons = new Loadout_SpecialAttackSelectButton[NumberOfButtons];
		
		for(int i = 0; i < NumberOfButtons; i++)
		{
			buttons[i] = transform.Find("Button" + i).GetComponent<Loadout_SpecialAttackSelectButton>();
		}
	}
	
	public void Initialize()
	{
		buttons[0].Initialize(SpecialAttackType.Castle_Heal);
		buttons[1].Initialize(SpecialAttackType.Currency_Fill);
		buttons[2].Initialize(SpecialAttackType.Inspire);
		buttons[3].Initialize(SpecialAttackType.Melee_Special_0);
		buttons[4].Initialize(SpecialAttackType.Nuke);
		buttons[5].Initialize(SpecialAttackType.Projectile_Special_0);
		buttons[6].Initialize(SpecialAttackType.Projectile_Volley_0);
		buttons[7].Initialize(SpecialAttackType.Projectile_Volley_1);
		buttons[8].Initialize(SpecialAttackType.Swarm);
		
		// Each slot is nulled after Destroy so the array no longer references the object.
		// Initialize therefore works only once, because a second call reads the null slots.
		Destroy(buttons[9].gameObject);
		buttons[9] = null;
		
		Destroy(buttons[10].gameObject);
		buttons[10] = null;
	}
}
