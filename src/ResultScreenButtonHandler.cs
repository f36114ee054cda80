/*
 * On click, passes this button's Tag string to ResultScreen.ButtonHit, then plays a click sound.
 */
using UnityEngine;

public class ResultScreenButtonHandler : MonoBehaviour
{
	public ResultScreen ResultScreen;
	public string Tag;

	private void OnClick()
	{
		ResultScreen.ButtonHit(Tag);
		AudioController.Play("Click");
	}
}
