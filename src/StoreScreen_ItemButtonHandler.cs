/*
 * Passes a store item's code to the store screen on click, then plays a click sound.
 */
using UnityEngine;

public class StoreScreen_ItemButtonHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnClick()
    {
        StoreScreen.BuyButtonHit(ItemCode);
        AudioController.Play("Click");
    }

    public StoreScreen StoreScreen;
    public string ItemCode;
}
