using UnityEngine;

public class IntroPanel : MonoBehaviour {

	public MenuItemAnimator menuItemAnimator;
	
	public float HangDelay = 0f;
	
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;
	
	/// <summary>
	/// withSound plays the clang; hangTime above 0 hides the panel by itself later.
	/// </summary>
	public void Show(string title, string subtitle, float hangTime, bool withSound) {
		TitleLabel.text = title;
		SubtitleLabel.text = subtitle;
		HangDelay = hangTime;
		
		// Set higher strength for our bounce in
		menuItemAnimator.strength = 5;
		
		menuItemAnimator.Show();
		
		if (withSound) {
			AudioController.Play("MessageClang");
		}
	}
	
	/// <summary>
	/// Shows again without changing the text or restarting the countdown.
	/// </summary>
	public void Show() {
		// Set higher strength for our bounce in
		menuItemAnimator.strength = 10;
		menuItemAnimator.Show();
	}
	
	public void Hide() {
		menuItemAnimator.Hide();
	}
	
	
	void Update () {

		// When the countdown runs out, strength goes back to 2 before the hide animation plays.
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
