/*
 * Start collects the children Button0 through Button(NumberOfButtons-1). Initialize fills the
 * slots from the selected-unit array in order and destroys the slots past its end.
 */
using UnityEngine;

public class Loadout_UnitButtonContainer : MonoBehaviour
{
	public int NumberOfButtons;
	
	private Loadout_UnitButton[] buttons;
	
	// Use this for initialization
	void Start ()
	{
		buttons = new Loadout_UnitButton[NumberOfButtons];
		
		for(int i = 0; i < NumberOfButtons; i++)
		{
			buttons[i] = transform.Find("Button" + i).GetComponent<Loadout_UnitButton>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Initialize(GroundUnitType[] selectedUnits)
	{
		for(int i = 0; i < NumberOfButtons; i++)
		{
			// Slots past the array's end are destroyed and nulled, and the null check lets this
			// part run again. For example, 6 slots with 4 units removes slots 4 and 5. A destroyed
			// slot is never recreated, so a later, longer array would reach a null slot.
			if(i >= selectedUnits.Length)
			{
				if(buttons[i] != null)
				{
					Destroy(buttons[i].gameObject);
					buttons[i] = null;
				}
			}
			else
			{
				// None entries keep their slot and show it empty, as Loadout_UnitButton handles
				// None.
				if(selectedUnits[i] == GroundUnitType.None)
				{
					buttons[i].Initialize(selectedUnits[i]);
				}
				else
				{
					buttons[i].Initialize(selectedUnits[i]);
				}
			}
		}
	}
}
