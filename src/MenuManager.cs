/*
 * Runs the main menu. It holds eight MenuScreen panels, switches between them by name, and leaves
 * for the level or team-selection scene through the shared scene loader. Start loads the save,
 * starts the menu music, waits for the loading overlay to dismiss, and adds a rain effect under
 * the main camera when the active campaign is "-1". It then opens the menu named by the static
 * CurrentMenu. ButtonHit receives button presses, stores campaign and level choices in the save,
 * and then opens a menu or starts a scene. Each switch hides all eight screens first, and a
 * half-second timer drops menu loads that arrive too soon after the previous one.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour
{
    public MenuScreen LandingScreen;
    public MenuScreen OverviewScreen;
    public MenuScreen CampaignSelectScreen;
	public MenuScreen LevelSelectScreen;
    public MenuScreen LevelSelectPopup;
	public MenuScreen StoreScreen;
    public MenuScreen CreditsScreen;
    public MenuScreen UpgradeScreen;

    public GameSaveContainer GameSaveContainer;

    private SceneLoader sceneLoader;

    /// <summary>
    /// Starts negative so the first _LoadMenu is not blocked. Update lowers it by the frame time
    /// every frame.
    /// </summary>
    private float loadDelay = -10.0f;

    #region State

    /// <summary>
    /// These are static, so they keep their values when the menu scene is reloaded; Start reopens
    /// whatever CurrentMenu last held.
    /// </summary>
    public static string CurrentMenu = "LandingScreen";
    public static string LastMenu = "LandingScreen";

    #endregion

    // Use this for initialization
    IEnumerator Start()
    {
        GameObject sceneLoaderGameObject = GameObject.Find("SceneLoader");
        if (sceneLoaderGameObject != null)
        {
            sceneLoader = sceneLoaderGameObject.GetComponent<SceneLoader>();
        }

        AudioController.PlayMusic("MenuTheme");
        GameSaveContainer = GameSaveContainer.Load();

        if (sceneLoader != null)
        {
            yield return new WaitForSeconds(sceneLoader.Dismiss());
        }

        var save = GameSaveContainer.ActiveSave();

		if (save.CurrentCampaign == "-1") {
            // Instantiates the rain prefab from Resources and parents it to the main camera so it
            // moves with the view.
            Transform rainTransform = ((GameObject)GameObject.Instantiate(Resources.Load("Atmosphere/" + LevelAtmosphere.Rain))).transform;
            rainTransform.parent = Camera.mainCamera.transform;
            // Shifts the effect 3.8 units along the camera's local x axis from the prefab's own
            // position.
            rainTransform.localPosition += new Vector3(3.8f, 0.0f, 0.0f);
		}



        // Opening with immediate set to true skips the wait for hides and leaves LastMenu
        // unchanged.
        StartCoroutine(_LoadMenu(CurrentMenu, true));
    }

    private void Update()
    {
        loadDelay -= Time.deltaTime;
    }

    /// <summary>
    /// Ignored while the store or upgrade screen reports IsBusy. An empty string for Campaign,
    /// Level or Menu means that value was not given. After the save is updated, the back flag wins
    /// over Menu, and Menu wins over Tag.
    /// </summary>
    public void ButtonHit(string Tag, string Menu, string Campaign, string Level, bool isBackButton)
    {
        if (StoreScreen.IsBusy)
        {
            return;
        }
        if (UpgradeScreen.IsBusy)
        {
            return;
        }

        // Set Campaign and Level.
        if (Campaign != string.Empty)
        {
            GameSaveContainer.ActiveSave().CurrentCampaign = Campaign;
            GameSaveContainer.Save();
        }
        if (Level != string.Empty)
        {
            GameSaveContainer.ActiveSave().CurrentLevel = Level;
            GameSaveContainer.Save();
        }

        if (isBackButton)
        {
            StartCoroutine(_LoadMenu(LastMenu, false));
        }
        else if (Menu != string.Empty)
        {
            StartCoroutine(_LoadMenu(Menu, false));
        }
        else if (Tag == "0") // Start Game.
        {
            // Makes the popup the target of a later back press from the menus.
            LastMenu = "LevelSelectPopup";

            // With nothing unlocked yet (0), the game goes straight to the level; otherwise it
            // goes through team selection first.
            if (GameSaveContainer.ActiveSave().LastLevelUnlocked == 0)
            {
                StartCoroutine(_LoadScene("LevelScene"));
            }
            else
            {
                bool newSpecialAttack = GameSaveContainer.ActiveSave().LastLevelUnlocked == 5 && GameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel() == 5;
                StartCoroutine(_LoadScene("SelectTeamScene"));
            }
        }
        else if (Tag == "1")
        {
			((LevelSelectScreen)this.LevelSelectScreen).EnableButtons(false);
            // Tag "1" opens the level popup over the level select screen and disables that
            // screen's buttons; tag "2" reverses both steps.
            LevelSelectPopup.Show(GameSaveContainer);
        }
        else if (Tag == "2")
        {
			((LevelSelectScreen)this.LevelSelectScreen).EnableButtons(true);
            LevelSelectPopup.Hide();
        }
    }

    public void LoadMenu(string menu, bool immediate)
    {
        StartCoroutine(_LoadMenu(menu, immediate));
    }

    /// <summary>
    /// Returns at once while loadDelay is still positive. Otherwise it hides every screen and,
    /// unless immediate is set, waits for the longest hide time, records LastMenu and shows the
    /// requested screen.
    /// </summary>
    IEnumerator _LoadMenu(string menu, bool immediate)
    {
        if (loadDelay > 0)
        {
            yield break;
        }
        // Set before any work is done, so a second request within 0.5 s, such as a double click,
        // has no effect.
        loadDelay = .5f;

        float delay = 0.0f;
        float maxDelay = 0.0f;

        // Find the maxDelay for loading the next screen.
        delay = LandingScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = OverviewScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = CampaignSelectScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = LevelSelectScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = LevelSelectPopup.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = StoreScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = CreditsScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = UpgradeScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        if (!immediate)
        {
            yield return new WaitForSeconds(maxDelay);
        }

        // Set the new ghost trail states.
        if (!immediate)
        {
            // Backing out from the store leads to the overview rather than to the screen that was
            // open before the store.
            if (CurrentMenu == "StoreScreen")
            {
                LastMenu = "OverviewScreen";
            }
            else
            {
                LastMenu = CurrentMenu;
            }
        }
        // Updated even when menu matches none of the names below; in that case no screen is shown.
        CurrentMenu = menu;

        if (menu == "LandingScreen")
        {
            LandingScreen.Show(GameSaveContainer);
        }
        else if (menu == "OverviewScreen")
        {
            OverviewScreen.Show(GameSaveContainer);
        }
        else if (menu == "CampaignSelectScreen")
        {
            CampaignSelectScreen.Show(GameSaveContainer);
        }
        else if (menu == "LevelSelectScreen")
        {
            LevelSelectScreen.Show(GameSaveContainer);
        }
        else if (menu == "CreditsScreen")
        {
            CreditsScreen.Show(GameSaveContainer);
        }
        else if (menu == "LevelSelectPopup")
        {
            // The popup is shown on top of the level select screen, whose buttons are disabled
            // while the popup is up.
            float waitTime = LevelSelectScreen.Show(GameSaveContainer);
			((LevelSelectScreen)LevelSelectScreen).EnableButtons(false);
			LevelSelectPopup.Show(GameSaveContainer);
        }
        else if (menu == "StoreScreen")
        {
            StoreScreen.Show(GameSaveContainer);
        }
        else if (menu == "UpgradeScreen")
        {
            UpgradeScreen.Show(GameSaveContainer);
        }
    }

    /// <summary>
    /// Uses the same hide-and-wait as _LoadMenu, but always waits and ignores loadDelay. When there
    /// is no scene loader, the screens end up hidden and no scene is loaded.
    /// </summary>
    private IEnumerator _LoadScene(string scene)
    {
        float delay = 0.0f;
        float maxDelay = 0.0f;

        delay = LandingScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = OverviewScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = CampaignSelectScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = LevelSelectScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = LevelSelectPopup.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = StoreScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = CreditsScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        delay = UpgradeScreen.Hide();
        if (delay > maxDelay)
        {
            maxDelay = delay;
        }

        yield return new WaitForSeconds(maxDelay);

        if (sceneLoader != null)
        {
            sceneLoader.LoadScene(scene);
        }
    }
}
