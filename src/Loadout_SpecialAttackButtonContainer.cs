/*
 * Collects child buttons named Button0 to Button(NumberOfButtons-1) in Start, then fills them from
 * an array of selected special attacks and destroys any slot the array does not reach.
 */
using System;
using UnityEngine;

public class Loadout_SpecialAttackButtonContainer : MonoBehaviour
{
	public int NumberOfButtons;
	private Loadout_SpecialAttackButton[] buttons;

	private void Start()
	{
		buttons = new Loadout_SpecialAttackButton[NumberOfButtons];
		for (int i = 0; i < NumberOfButtons; i++)
		{
			buttons[i] = transform.Find("Button" + i).GetComponent<Loadout_SpecialAttackButton>();
		}
	}

	private void Update()
	{
	}

	public void Initialize(SpecialAttackType[] selectedSpecialAttacks)
	{
		for (int i = 0; i < NumberOfButtons; i++)
		{
			// For example, with NumberOfButtons 4 and two selections, Button2 and Button3 are
			// destroyed and nulled. The null check lets a repeat call skip them.
			if (i >= selectedSpecialAttacks.Length)
			{
					if(buttons[i] != null)
					{
						UnityEngine.Object.Destroy(buttons[i].gameObject);
						buttons[i] = null;
					}
			}
			else if (selectedSpecialAttacks[i] == SpecialAttackType.None)
			{
				buttons[i].Initialize(selectedSpecialAttacks[i]);
			}
			else
			{
				buttons[i].Initialize(selectedSpecialAttacks[i]);
			}
		}
	}
}
