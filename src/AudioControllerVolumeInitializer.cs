/*
 * Reads the saved SFX and Music settings at Start and sets each AudioController category volume to
 * 0 when the stored string equals the configured Off value, and to 100 otherwise.
 */
using UnityEngine;

public class AudioControllerVolumeInitializer : MonoBehaviour {

	public string PlayerPrefsKey_SFX = string.Empty;
	public string PlayerPrefsKey_Music = string.Empty;
	public string PlayerPrefsValue_Music_On = string.Empty;
	public string PlayerPrefsValue_Music_Off = string.Empty;
	public string PlayerPrefsValue_SFX_On = string.Empty;
	public string PlayerPrefsValue_SFX_Off = string.Empty;

	
	// Use this for initialization
	void Start () {
		
		// Only an exact match with the Off value mutes; the On values are never compared.
		if (PlayerPrefs.GetString(PlayerPrefsKey_SFX) == PlayerPrefsValue_SFX_Off) {
			AudioController.SetCategoryVolume("SFX", 0f);
		} else {
			AudioController.SetCategoryVolume("SFX", 100f);
		}
		if (PlayerPrefs.GetString(PlayerPrefsKey_Music) == PlayerPrefsValue_Music_Off) {
			AudioController.SetCategoryVolume("Music", 0f);
		} else {
			AudioController.SetCategoryVolume("Music", 100f);
		}
	}
}
