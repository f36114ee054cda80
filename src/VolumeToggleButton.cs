/*
 * Toggles music or SFX volume, storing the on/off state in PlayerPrefs under PlayerPrefsKey and
 * showing matching sprites.
 */
using UnityEngine;

public class VolumeToggleButton : MonoBehaviour {

public UIImageButton ImageButton;
public UISprite ButtonBackgroundSprite;

public string SpritePrefix = string.Empty;
public string SpriteSuffix_On = string.Empty;
public string SpriteSuffix_Off = string.Empty;

public string PlayerPrefsKey = string.Empty;
public string PlayerPrefsValue_On = "on";
public string PlayerPrefsValue_Off = "off";

public bool ToggleMusic = false;
public bool ToggleSFX = false;

	// Use this for initialization
	void Start () {
		// Only a stored Off value starts off; a missing key reads as an empty string, so it starts
		// on.
		if (PlayerPrefs.GetString(PlayerPrefsKey) == PlayerPrefsValue_Off)
			Toggle(false);
		else
			Toggle(true);
	}
	
	void OnClick()
	{
		// Only an exact On value turns it off; any other stored value turns it on.
		if (PlayerPrefs.GetString(PlayerPrefsKey) == PlayerPrefsValue_On)
			Toggle(false);
		else
			Toggle(true);

		Debug.Log("Got click");
	}

/// <summary>
/// Saves the state at once, sets all button sprites to prefix plus suffix and sets each enabled
/// category's volume to 100 or 0.
/// </summary>
void Toggle(bool on)
{
	if (on)
	{
		PlayerPrefs.SetString(PlayerPrefsKey, PlayerPrefsValue_On);
		PlayerPrefs.Save();
		
		ImageButton.normalSprite = SpritePrefix + SpriteSuffix_On;
		ImageButton.hoverSprite = SpritePrefix + SpriteSuffix_On;
		ImageButton.pressedSprite = SpritePrefix + SpriteSuffix_On;
		ButtonBackgroundSprite.spriteName = SpritePrefix + SpriteSuffix_On;

		if (ToggleMusic)
			AudioController.SetCategoryVolume("Music", 100);
		if (ToggleSFX)
				AudioController.SetCategoryVolume("SFX",100);
	}
	else
	{
		PlayerPrefs.SetString(PlayerPrefsKey, PlayerPrefsValue_Off);
		PlayerPrefs.Save();

		ImageButton.normalSprite = SpritePrefix + SpriteSuffix_Off;
		ImageButton.hoverSprite = SpritePrefix + SpriteSuffix_Off;
		ImageButton.pressedSprite = SpritePrefix + SpriteSuffix_Off;
		ButtonBackgroundSprite.spriteName = SpritePrefix + SpriteSuffix_Off;

		if (ToggleMusic)
			AudioController.SetCategoryVolume("Music", 0);
		if (ToggleSFX)
				AudioController.SetCategoryVolume("SFX", 0);
	}
}
	
}
