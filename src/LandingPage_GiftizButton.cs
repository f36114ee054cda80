/*
 * Chooses the Giftiz button artwork from GiftizBinding's state once at Start, setting the same
 * sprite for every button state and the background.
 */
using UnityEngine;

public class LandingPage_GiftizButton : MonoBehaviour {

public UIImageButton imageButton;
public UISprite imageButtonBackground;

	// Use this for initialization
	void Start () {
		// Giftz is optional
		if (GiftizBinding.giftizButtonState == GiftizBinding.GiftizButtonState.Optional){
		}
		// Points
		else if (GiftizBinding.giftizButtonState == GiftizBinding.GiftizButtonState.Redeemable) {
			// Redeemable shows the badge logo.
			imageButton.hoverSprite = "giftiz_logo_badge";
			imageButton.normalSprite = "giftiz_logo_badge";
			imageButton.pressedSprite = "giftiz_logo_badge";
			imageButtonBackground.spriteName = "giftiz_logo_badge";
		}
		// Plus points
		else if (GiftizBinding.giftizButtonState == GiftizBinding.GiftizButtonState.OptionalEarning) {
			// OptionalEarning shows the plain logo.
			imageButton.hoverSprite = "giftiz_logo";
			imageButton.normalSprite = "giftiz_logo";
			imageButton.pressedSprite = "giftiz_logo";
			imageButtonBackground.spriteName = "giftiz_logo";
		}
		// Exclamation points
		else if (GiftizBinding.giftizButtonState == GiftizBinding.GiftizButtonState.Required) {
			// Required shows the warning logo.
			imageButton.hoverSprite = "giftiz_logo_warning";
			imageButton.normalSprite = "giftiz_logo_warning";
			imageButton.pressedSprite = "giftiz_logo_warning";
			imageButtonBackground.spriteName = "giftiz_logo_warning";
		}
	}
}
