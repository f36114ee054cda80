/*
 * Shows the friendly castle's health on a slider, switches the fill sprite by health band and
 * flashes a damage sprite whenever health drops.
 */
using UnityEngine;
using System.Collections;

public class CastleHealthBar : MonoBehaviour {

	 private Castle Castle;
	 private UISlider healthBar;
	 public UIFilledSprite filledSprite;
	 public UISprite towerDamageSprite;
	 private float lastHealth = 1.0f;

	
		// Use this for initialization
		IEnumerator Start () {


			// FriendCastle may not exist yet, so Start polls every 0.1 s; Update does nothing
			// until Castle is set.
			while( GameObject.Find ("FriendCastle") == null) {
				yield return new WaitForSeconds(0.1f);
			}

			Castle = GameObject.Find ("FriendCastle").GetComponent<Castle>();
	
			healthBar = transform.GetComponent<UISlider>();
		}
		
		// Update is called once per frame
		void Update () {
				
				if (Castle != null) {
						float barValue = Castle.Health / Castle.MaxHealth;
						
						if (barValue < 0)
							barValue = 0;
						if (barValue > 1)
							barValue = 1;
						
						healthBar.sliderValue = barValue;
						
						// Badass countdown bar
				if (barValue > 0.7f)
				{	filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Base0";	}
				else if (barValue > 0.5f)
				{	filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Base1";	}
				else if (barValue > 0.3f)
				{	filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Base2";	}
				else
				{	filledSprite.spriteName = "Gameplay_UI_HealthBar_Fill_Base3";	}
				
				// A drop over 0.001 since the last frame resets the flash to full; it then fades
				// by one alpha per second.
				if (barValue < lastHealth - 0.001f) {
					towerDamageSprite.alpha = 1;
				}
				if (towerDamageSprite.alpha > 0) {
					towerDamageSprite.alpha -= Time.deltaTime;
					if (towerDamageSprite.alpha < 0) {
						towerDamageSprite.alpha = 0;
					}
				}
				lastHealth = barValue;
				}
		}
}
