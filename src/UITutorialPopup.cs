/*
 * Shows a tutorial popup through its animator and hides it on request or on a held left mouse
 * button. Hiding is only possible once ShowDelay has passed since Show, and HasHidden is set at
 * the start of _Hide so Update and Hide start it at most once per showing; IsVisible stays true
 * until HideDelay after hiding begins.
 */
using UnityEngine;
using System.Collections;

public class UITutorialPopup : MonoBehaviour {
	public MenuItemAnimator menuItemAnimator;
	
	public float HideDelay = 0.5f;
	public float ShowDelay = 0.5f;
	
	[HideInInspector]
	public bool IsVisible = false;
	
	public bool ShouldHide = true;
	
	private bool HasHidden = false;
	private bool HasShown = false;
	
	public void Show()
	{
		StartCoroutine(_Show());
	}
	
	private IEnumerator _Show()
	{
		IsVisible	= true;
		menuItemAnimator.Show();
		
		yield return new WaitForSeconds(ShowDelay);
		
		HasShown = true;
		HasHidden = false;
	}
	
	public void Hide()
	{
		if(HasShown && !HasHidden)
		{
			StartCoroutine(_Hide());
		}
	}
	
	void Update()
	{
		if(!this.HasShown || this.HasHidden)
			return;
		
		if(ShouldHide && Input.GetMouseButton(0))
		{
			StartCoroutine(_Hide());
		}
	}
	
	private IEnumerator _Hide()
	{
		HasHidden = true;
		menuItemAnimator.Hide();

		yield return new WaitForSeconds(HideDelay);
		
		IsVisible = false;
	}
}
