using UnityEngine;

/// <summary>
/// The wipe needs two confirmations; both the modal dialog path and the Android alert path ask
/// twice before anything is deleted.
/// </summary>
public class LandingPageButtonHandler : MonoBehaviour, IModalDialogUser {

public string Tag;

// 0 - no wipe
// 1 - selected once wipe
int wipeState = 0;

public static int GameCenterMode = 0;
void IModalDialogUser.ModalSelectedButton1(string id) {
	// wipeState tracks which of the two dialogs answered, so the first Yes shows the second dialog
	// and the second Yes wipes.
	if (wipeState == 0)
	{
		// Yes to first warning dialog
		wipeState = 1;
		ModalDialog.Instance.Show("Are you COMPLETELY sure you want to reset your game?  This cannot be undone and you will lose ALL of your progress!  Last chance!", "Yes, I'm sure", "No", this, "0");
	}
	else
	{
		// Yes to second warning dialog
		wipeState = 0;	// reset for next time
		Wipe();			// finally - this does the work of wiping everything out
	}
}

/// <summary>
/// Any No resets the state, so the next reset attempt starts again from the first warning.
/// </summary>
void 	IModalDialogUser.ModalSelectedButton2(string id) {
	// No to both warning dialogs
	wipeState = 0;	// reset for next time
}

void 	IModalDialogUser.ModalSelectedButton3(string id) {
	// No to both warning dialogs
	wipeState = 0;	// reset for next time
}

bool displayDialog = false;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnClick() {
		if (Tag == "play") {
			SceneLoader sceneLoader = GameObject.Find ("SceneLoader").GetComponent<SceneLoader> ();
			sceneLoader.LoadScene ("SelectTeamScene");		
		}
		else if (Tag == "unlockall") {
			MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
			// Every level up to this count is unlocked and given medal 0.
			int levelCount = 87;
			menuManager.GameSaveContainer.ActiveSave ().LastLevelUnlocked = levelCount;
			menuManager.GameSaveContainer.ActiveSave ().Marbles = 9000;
			menuManager.GameSaveContainer.ActiveSave ().MegaMarbles = 90;
			for (int i = 0; i < levelCount; i++) {
				menuManager.GameSaveContainer.ActiveSave ().AddMedal (i, 0);
			}
			// The upgrades prefab is created only to run UnlockFreeUpgrades on the save, then
			// destroyed.
			GameObject upgrades = (GameObject)Instantiate (Resources.Load ("Config/Upgrades/Upgrades"));
			Upgrades u = upgrades.GetComponent<Upgrades> ();
			u.UnlockFreeUpgrades (menuManager.GameSaveContainer);
			Destroy (upgrades);
			menuManager.GameSaveContainer.Save();
		}
		else if (Tag == "wipeall") {
			// Each handler removes itself when called, so each alert fires its handler once and
			// handlers do not pile up across clicks.
			EtceteraAndroidManager.alertButtonClickedEvent += wipe_warn_0;
			EtceteraAndroid.showAlert("Reset your game?", "Are you sure you want to reset your game?  This will delete your saved game on this device.", "Yes, delete it!", "No");
		}
		else if (Tag == "gamecenter")
		{
		}
		else if (Tag == "giftiz") {
			GiftizBinding.buttonClicked();
		}
	}
	
	public void wipe_warn_0( string button ) {
		EtceteraAndroidManager.alertButtonClickedEvent -= wipe_warn_0;

		// Any answer other than the exact "No" label counts as Yes.
		if (button != "No")
		{
			// Yes to first warning dialog
			EtceteraAndroidManager.alertButtonClickedEvent += wipe_warn_1;
			EtceteraAndroid.showAlert("Reset your game?", "Are you COMPLETELY sure you want to reset your game?  This cannot be undone and you will lose ALL of your progress!  Last chance!", "Yes, I'm sure!", "No");
		}
	}
	public void wipe_warn_1( string button ) {
		EtceteraAndroidManager.alertButtonClickedEvent -= wipe_warn_1;

		if (button != "No")
		{
			// Yes to second warning dialog
			Wipe();		// finally - this does the work of wiping everything out
		}
	}
	
	/// <summary>
	/// Deletes the saves, then reloads the menu scene so no screen keeps showing the old progress.
	/// </summary>
	private void Wipe() {
		MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		menuManager.GameSaveContainer.DeleteSaves ();
		SceneLoader sceneLoader = GameObject.Find ("SceneLoader").GetComponent<SceneLoader> ();
		sceneLoader.LoadScene ("Menu");
	}
}
