/*
 * Forwards clicks to the scene's MenuManager with this button's settings and plays a click sound,
 * skipping both while Active is false.
 */
using UnityEngine;

public class MenuButtonHandler : MonoBehaviour 
{ 
	public string Tag;
	public string Menu;
	public string Campaign;
	public string Level;
	public bool IsBackButton;
	private MenuManager MenuManager;
	public bool Active = true;

	private void Start()
	{
		// Requires an object named MenuManager in the scene when Start runs.
		MenuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	private void OnClick() 
	{
		if(!Active) return;
		MenuManager.ButtonHit(Tag, Menu, Campaign, Level, IsBackButton);
		AudioController.Play("Click", 1f, 0, 0);
	}
}
