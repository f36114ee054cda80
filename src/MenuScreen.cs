/*
 * Base class for menu screens: Show and Hide animate every item in menuItems and return how long
 * to wait, which is the longest item delay plus one second.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour
{
	public MenuManager MenuManager;
	public MenuItemAnimator[] menuItems;
	public bool IsBusy;
	
	public virtual void Start()
	{
		// Requires a scene object named "MenuManager".
		MenuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	public virtual float Show(GameSaveContainer gameSaveContainer)
	{
		float delay = 0.0f;
		float longestDelay = 0.0f;
		foreach(MenuItemAnimator menuItem in menuItems)
		{
			delay = menuItem.Show();
			if(delay > longestDelay)
			{	longestDelay = delay;	}
		
		}
		
		// Delays of 0.2 and 0.5 return 1.5; an empty array returns 1.0.
		return longestDelay + 1.0f;
	}
	
	public virtual float Hide()
	{
		float delay = 0.0f;
		float longestDelay = 0.0f;
		foreach(MenuItemAnimator menuItem in menuItems)
		{
			delay = menuItem.Hide();
			if(delay > longestDelay)
			{	longestDelay = delay;	}
		
		}
		
		return longestDelay + 1.0f;
	}
}
