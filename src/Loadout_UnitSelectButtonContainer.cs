/*
 * Start collects the children Button0 through Button(NumberOfButtons-1). Initialize assigns the
 * nine unit types in a fixed picker order and removes the tenth and eleventh buttons.
 */
using UnityEngine;

public class Loadout_UnitSelectButtonContainer : MonoBehaviour
{
	public int NumberOfButtons;
	
	private Loadout_UnitSelectButton[] buttons;
	
	// Use this for initialization
	void Start ()
	{
		buttons = new Loadout_UnitSelectButton[NumberOfButtons];
		
		for(int i = 0; i < NumberOfButtons; i++)
		{
			buttons[i] = transform.Find("Button" + i).GetComponent<Loadout_UnitSelectButton>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Initialize()
	{
		// This order, not the enum order, sets where each unit appears. It needs NumberOfButtons
		// to be at least 11.
		buttons[0].Initialize(GroundUnitType.Peon);
		buttons[1].Initialize(GroundUnitType.Knight);
		buttons[2].Initialize(GroundUnitType.Calvary);
		buttons[3].Initialize(GroundUnitType.HeavyKnight);
		buttons[4].Initialize(GroundUnitType.HeavyCalvary);
		buttons[5].Initialize(GroundUnitType.Healer);
		buttons[6].Initialize(GroundUnitType.Gunner);
		buttons[7].Initialize(GroundUnitType.Grenadier);
		buttons[8].Initialize(GroundUnitType.Pikeman);
		
		// The extra buttons are destroyed and their slots nulled. A second Initialize would then
		// fail on the null entries.
		Destroy(buttons[9].gameObject);
		buttons[9] = null;
		
		Destroy(buttons[10].gameObject);
		buttons[10] = null;
	}
}
