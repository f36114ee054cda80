/*
 * Drives the player's health slider and portrait. Until a Player is found it looks up the object
 * named "Player" each frame. After that, each frame it sets the slider to the clamped health
 * fraction and picks a fill sprite by band. It also swaps the head sprite on death or on damage,
 * with a fading damage overlay and a timed return to the normal head.
 */
using UnityEngine;

public class PlayerHealthBar : MonoBehaviour {
    Player Player;
    UISlider healthBar;

    public UIFilledSprite filledSprite;
    public UISprite playerSprite;
    public UISprite playerDamageSprite;

    public float SpriteFlipDelay = 1f;
    float spriteFlipDelay = 0f;

    /// <summary>
    /// Starts at full, so a player first seen below full health triggers the hit reaction on the
    /// first frame.
    /// </summary>
    float lastHealth = 1f;

	// Use this for initialization
	void Start () {
        healthBar = transform.GetComponent<UISlider>(); 
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Player != null)
        {
            // update health status
            float newValue = Player.Health / Player.MaxHealth;
            // Clamped to 0 to 1 so overhealth or negative health cannot push the slider out of
            // range.
            if (newValue < 0f) newValue = 0f;
            if (newValue > 1f) newValue = 1f;
            healthBar.sliderValue = newValue;

            // Example: a fraction of 0.6 is not above 0.7 but is above 0.5, so the second fill
            // sprite is used.
            if (newValue > 0.7f)
            {
                filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Player0";
            }
            else if (newValue > 0.5f)
            {
                filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Player1";
            }
            else if (newValue > 0.3f)
            {
                filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Player2";
            }
            else
            {
                filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Player3";
            }

            // change head

            if (newValue == 0f)
            {
                // Sprite - if player is dead
                playerSprite.spriteName = "Gameplay_UI_Hero2";
            }
            else if (newValue < lastHealth - 0.001f)
            {
                // A drop of more than 0.001 from last frame counts as a hit, for example 0.80 to
                // 0.75; each new hit restarts the flip timer.
                playerDamageSprite.alpha = 1f;
                spriteFlipDelay = SpriteFlipDelay;
                
                // Sprite - if player got hit
                playerSprite.spriteName = "Gameplay_UI_Hero1";
            }

            if (playerDamageSprite.alpha > 0f)
            {
                // The overlay fades by one alpha unit per second, so a full overlay is gone after
                // about one second.
                playerDamageSprite.alpha -= Time.deltaTime;
                if (playerDamageSprite.alpha < 0f)
                {
                    playerDamageSprite.alpha = 0f;
                }
            }

            // When the timer crosses zero the normal head comes back only if the player is still
            // alive, so the dead head stays.
            if (spriteFlipDelay > 0)
            {
                spriteFlipDelay -= Time.deltaTime;
                if (spriteFlipDelay < 0f)
                {
                    if (Player.Health > 0f)
                    {
                        // flip back to normal
                        playerSprite.spriteName = "Gameplay_UI_Hero0";
                    }
                }
            }

            // save last frame values
            lastHealth = newValue;

        }
        else
        {
            // player wasn't set on start
            GameObject go = GameObject.Find("Player");
            // The lookup by name repeats every frame until an object named "Player" exists.
            if (go != null)
            {
                Player = go.GetComponent<Player>();
            }
        }
	}
}
