/*
 * Rocks a panel, forwards clicks to the manager's upgrades action, and shows a badge with the
 * number of new upgrades.
 */
using UnityEngine;

public class SelectTeamUI_UpgradesButtonhandler : MonoBehaviour {
	public SelectTeamManager manager;
	public UISprite Sprite;
	public Transform RotatingPanel;
	
	public UILabel NewUpgradesLabel;
	public UISprite NewUpgradesNotification;
	
	void Start()
	{
		// Tweens to 10 degrees on z over 2 seconds; PingPong with ease-in-out makes it swing back
		// and forth without end.
		TweenRotation tweenRotation = TweenRotation.Begin(RotatingPanel.gameObject, 2f, Quaternion.Euler(new Vector3(0, 0, 10f)));
		tweenRotation.method = UITweener.Method.EaseInOut;
		tweenRotation.style = UITweener.Style.PingPong;
	}
	
	void OnClick() {
		manager.UpgradesButtonHit();
		AudioController.Play("Click");
	}
	
	public void Initialize(int count) {
		// Zero or a negative count hides both badge and number.
		if(count <= 0)
		{
			NewUpgradesLabel.alpha = 0;
			NewUpgradesNotification.alpha = 0;
		}
		else
		{
			NewUpgradesLabel.text = string.Empty + count;
			NewUpgradesLabel.alpha = 1;
			NewUpgradesNotification.alpha = 1;
		}
	}
}
