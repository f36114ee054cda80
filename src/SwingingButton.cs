/*
 * A button that swings back and forth forever and shows a badge with the number of new upgrades.
 * Start begins a 2-second eased ping-pong rotation to 10 degrees on z. Initialize hides the label
 * and badge when the count is zero or less, and otherwise shows the count.
 */
using UnityEngine;

public class SwingingButton : MonoBehaviour 
{
	public Transform RotatingTransform;

    public UILabel NewUpgradesLabel;

    public UISprite NewUpgradesNotification;
	
	void Start() 
	{
		TweenRotation rotation = TweenRotation.Begin(RotatingTransform.gameObject, 2f, Quaternion.Euler(new Vector3(0, 0, 10)));
		rotation.method = UITweener.Method.EaseInOut;
		rotation.style = UITweener.Style.PingPong;
	}

    public void Initialize(int count)
    {
        if (count <= 0)
        {
            NewUpgradesLabel.alpha = 0f;
            NewUpgradesNotification.alpha = 0f;
        }
        else
        {
            // Adding the count to an empty string turns it into text.
            NewUpgradesLabel.text = string.Empty + count;
            NewUpgradesLabel.alpha = 1f;
            NewUpgradesNotification.alpha = 1f;
        }
    }
}
