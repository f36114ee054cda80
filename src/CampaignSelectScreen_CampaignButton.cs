/*
 * Sets one campaign button's clickable state and its look. An unlocked button hides the lock,
 * shows the location at full color and shows the info panel at full scale. A locked button shows
 * the lock, greys the location and shrinks the info panel to zero. With animated set, an unlocked
 * button starts from the locked look and tweens to the unlocked look over one second.
 */
using UnityEngine;

public class CampaignSelectScreen_CampaignButton : MonoBehaviour {
    public UISprite LockSprite;
    public UISprite LocationSprite;

    public MenuButtonHandler ButtonHandler;

    public Transform InfoPanel;

    // Use this for initialization
    void Start () {
	
    }

    public void Initialize(bool unlocked, string campaign, bool animated) {
        // The campaign string is handed to the click handler so a press knows which campaign to
        // open.
        ButtonHandler.Campaign = campaign;

        if (!unlocked) {
            ButtonHandler.Active = false;
        } else {
            ButtonHandler.Active = true;
        }

        if (unlocked) {
            if (!animated) {
                LockSprite.alpha = 0.0f;
                LocationSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                InfoPanel.localScale = Vector3.one;
            }
            else {
                // Starts from the locked values so the fade, color tween and scale tween have a
                // visible starting point.
                LockSprite.alpha = 1.0f;
                LocationSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);

                TweenAlpha.Begin(LockSprite.gameObject, 1.0f, 0.0f);
                TweenColor.Begin(LocationSprite.gameObject, 1.0f, new Color(1.0f, 1.0f, 1.0f, 1.0f));

                iTween.ScaleTo(InfoPanel.gameObject, Vector3.one, 1.0f);
            }
        }

        else {
            LockSprite.alpha = 1.0f;
            LocationSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);

            InfoPanel.localScale = Vector3.zero;
        }
    }
}
