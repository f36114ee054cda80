/*
 * Shows a message box with title, subtitle, a backdrop and a unit portrait, optionally plays a
 * sound, and hides it through the animator once HangDelay has counted down to zero in Update.
 */
using UnityEngine;

public class MessagePanel : MonoBehaviour {

	public MenuItemAnimator menuItemAnimator;
	
	public float HangDelay = 0f;
	
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;
	
	public UISprite BackSprite;
	public UISprite UnitSprite;
	
	public void Show(string title, string subtitle, string unitSprite, string backSprite, float hangTime, string sound) {
		TitleLabel.text = title;
		SubtitleLabel.text = subtitle;
		HangDelay = hangTime;
		
		// Set higher strength for our bounce in
		menuItemAnimator.strength = 5;
		
		menuItemAnimator.Show();

		// Sprite names are fixed prefixes plus the caller's key, for example "Textbox_Unit_" +
		// unitSprite.
		BackSprite.spriteName = "Textbox_Back_" + backSprite;
		UnitSprite.spriteName = "Textbox_Unit_" + unitSprite;
		BackSprite.MakePixelPerfect();
		UnitSprite.MakePixelPerfect();
		
		// An empty sound key plays nothing; otherwise "MessageSound_" + sound is played.
		if (sound != string.Empty) {
			AudioController.Play("MessageSound_" + sound);
		}
	}
	
	public void Hide() {
		menuItemAnimator.Hide();
	}
	
	
	void Update () {

		if (this.HangDelay > 0f)
		{
			this.HangDelay -= Time.deltaTime;
			if (this.HangDelay <= 0f)
			{
				// Go back to normal
				menuItemAnimator.strength = 2;
				this.Hide();
			}
		}

	}
}
