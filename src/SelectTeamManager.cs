/*
 * Runs the screen where the player picks a unit team and then special attacks before a level.
 * Start loads the upgrades config and finds the SceneLoader by object name. A coroutine then loads
 * the active save and the current level's config, hands both to SelectTeamUI and shows the stored
 * loadouts. Each add or remove call changes the active save, writes it at once and redraws the
 * loadout, while the Next and Back handlers step between the team and special attack modes or load
 * another scene through the SceneLoader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectTeamManager : MonoBehaviour
{
    public SelectTeamUI selectTeamUI;

    public MenuItemAnimator ErrorPopup;

    /// <summary>
    /// Stays null when no object named "SceneLoader" exists, and scene changes are then skipped.
    /// </summary>
    private SceneLoader sceneLoader;
    private GameSaveContainer gameSaveContainer;

    private GroundUnitType[] selectedUnits;

    private SpecialAttackType[] selectedSpecialAttacks;

    private Upgrades upgrades;

    // Use this for initialization
    void Start()
    {
        GameObject upgradesObj = (GameObject)Instantiate(Resources.Load(@"Config/Upgrades/Upgrades"));
        upgrades = upgradesObj.GetComponent<Upgrades>();

        GameObject sceneLoaderObj = GameObject.Find("SceneLoader");
        if (sceneLoaderObj != null)
        {
            sceneLoader = sceneLoaderObj.GetComponent<SceneLoader>();
        }

        StartCoroutine(_Initialize());
    }

    private IEnumerator _Initialize()
    {
        // Waits one frame after Start before loading the save.
        yield return 0;

        gameSaveContainer = GameSaveContainer.Load();

        // The ID is campaign × 28 + level, and it selects the "Config/Levels/Level<ID>" prefab
        // below, e.g. Level61.
        int LevelID = gameSaveContainer.ActiveSave().GetLevelIDFromCurrentCampaignAndLevel();

        //Bit hacky here but needed to make complete the campaign continuing feature smoother
        if(LevelID>1)
        {
            // Applies from level ID 2 onward. AddUpgrade skips names already held, so repeat
            // visits leave the array unchanged, and the save is written at once.
            gameSaveContainer.ActiveSave().AddUpgrade("Upgrade_Player_Sword0");
            gameSaveContainer.ActiveSave().AddUpgrade("Upgrade_Special_Melee_Special_0");
            gameSaveContainer.Save();
        }
        GameObject levelConfigObj = (GameObject)Instantiate(Resources.Load(@"Config/Levels/Level" + LevelID));

        LevelConfig levelConfig = levelConfigObj.GetComponent<LevelConfig>();

        selectTeamUI.Initialize(gameSaveContainer, levelConfig, upgrades);

        GroundUnitType[] team = gameSaveContainer.ActiveSave().GetTeam();

        // The last team member becomes the active display. With no team, None is shown and the
        // null team is passed through.
        if (team != null && team.Length > 0)
        {
            selectTeamUI.UpdateUnitLoadout(team, team[team.Length - 1]);
            selectTeamUI.SetActiveUnitDisplay(team[team.Length - 1]);
        }
        else
        {
            selectTeamUI.UpdateUnitLoadout(team, GroundUnitType.None);
            selectTeamUI.SetActiveUnitDisplay(GroundUnitType.None);
        }

        SpecialAttackType[] special_attacks = gameSaveContainer.ActiveSave().GetSpecialAttacks();

        // Unlike the team, the first special attack is shown as the active one here.
        if (special_attacks != null && special_attacks.Length > 0)
        {
            selectTeamUI.UpdateSpecialAttacksLoadout(special_attacks, special_attacks[0]);
            selectTeamUI.SetActiveSpecialAttackDisplay(special_attacks[0]);
        }
        else
        {
            selectTeamUI.UpdateSpecialAttacksLoadout(special_attacks, SpecialAttackType.None);
            selectTeamUI.SetActiveSpecialAttackDisplay(SpecialAttackType.None);
        }

        selectTeamUI.Show(SelectTeamUIMode.TeamLoadout);

        if (sceneLoader != null)
        {
            // Waits for the number of seconds that Dismiss returns.
            yield return new WaitForSeconds(sceneLoader.Dismiss());
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// In team mode an empty team shows ErrorPopup and stays put. Otherwise the special attack step
    /// is offered only if the save has at least one perk slot and the upgrades config lists
    /// available special attacks; if not, LevelScene loads directly. From special mode, Next always
    /// loads LevelScene.
    /// </summary>
    public void NextButtonHit()
    {
        if (selectTeamUI.currentMode == SelectTeamUIMode.TeamLoadout)
        {
            if (gameSaveContainer.ActiveSave().GetTeamSize() == 0)
            {
                ErrorPopup.Show();
                return;
            }

            if ((gameSaveContainer.ActiveSave().GetMaxSpecialAttacksSize() > 0) && upgrades.GetAvailableSpecialAttacks(gameSaveContainer).Length > 0)
            {
                selectTeamUI.Show(SelectTeamUIMode.SpecialLoadout);
            }
            else
            {
                // Uses Unity's object bool test, which is false when the loader is missing or
                // destroyed, so nothing loads.
                if (sceneLoader)
                {
                    sceneLoader.LoadScene("LevelScene");
                }
            }
        }
        else
        {
            if (sceneLoader)
            {
                sceneLoader.LoadScene("LevelScene");
            }
        }
    }

    /// <summary>
    /// From special mode, Back returns to team mode; from team mode it leaves for the Menu scene
    /// with the level select screen chosen.
    /// </summary>
    public void BackButtonHit()
    {

        if (selectTeamUI.currentMode == SelectTeamUIMode.SpecialLoadout)
        {
            selectTeamUI.Show(SelectTeamUIMode.TeamLoadout);
        }
        else
        {
            MenuManager.CurrentMenu = "LevelSelectScreen";
            if (sceneLoader)
            {
                sceneLoader.LoadScene("Menu");
            }
        }
    }

    /// <summary>
    /// Sets both menu names before loading Menu, naming level select as the last menu and upgrades
    /// as the current one.
    /// </summary>
    public void UpgradesButtonHit()
    {
        MenuManager.LastMenu = "LevelSelectScreen";
        MenuManager.CurrentMenu = "UpgradeScreen";
        if (sceneLoader)
        {
            sceneLoader.LoadScene("Menu");
        }
    }

    /// <summary>
    /// Saves and redraws even when AddUnitToTeam rejected the type, and shows the requested type as
    /// active; the result is always true.
    /// </summary>
    public bool AddUnit(GroundUnitType type)
    {
        Debug.Log("Adding unit: " + type);
        bool successfulAdd = gameSaveContainer.ActiveSave().AddUnitToTeam(type);
        gameSaveContainer.Save();

        GroundUnitType[] team = gameSaveContainer.ActiveSave().GetTeam();

        selectTeamUI.UpdateUnitLoadout(team, type);
        selectTeamUI.SetActiveUnitDisplay(type);

        return true;
    }

    /// <summary>
    /// Always returns false. After the save is updated, the last remaining member, or None, becomes
    /// the active display.
    /// </summary>
    public bool RemoveUnit(GroundUnitType type)
    {
        Debug.Log("Removing unit: " + type);
        bool successfulRemove = gameSaveContainer.ActiveSave().RemoveUnitFromTeam(type);
        gameSaveContainer.Save();

        GroundUnitType[] team = gameSaveContainer.ActiveSave().GetTeam();

        if (team != null && team.Length > 0)
        {
            selectTeamUI.UpdateUnitLoadout(team, team[team.Length - 1]);
            selectTeamUI.SetActiveUnitDisplay(team[team.Length - 1]);
        }
        else
        {
            selectTeamUI.UpdateUnitLoadout(team, GroundUnitType.None);
            selectTeamUI.SetActiveUnitDisplay(GroundUnitType.None);
        }

        return false;
    }

    /// <summary>
    /// Always returns true. The requested type is shown as active whenever any special attack is
    /// equipped.
    /// </summary>
    public bool AddSpecialAttack(SpecialAttackType type)
    {
        Debug.Log("Adding special attack: " + type);
        bool successfulAdd = gameSaveContainer.ActiveSave().AddSpecialAttackToSpecialAttacks(type);
        gameSaveContainer.Save();

        SpecialAttackType[] special_attacks = gameSaveContainer.ActiveSave().GetSpecialAttacks();

        if (special_attacks != null && special_attacks.Length > 0)
        {
            selectTeamUI.UpdateSpecialAttacksLoadout(special_attacks, type);
            selectTeamUI.SetActiveSpecialAttackDisplay(type);
        }
        else
        {
            selectTeamUI.UpdateSpecialAttacksLoadout(special_attacks, SpecialAttackType.None);
            selectTeamUI.SetActiveSpecialAttackDisplay(SpecialAttackType.None);
        }

        return true;
    }

    /// <summary>
    /// Always returns false. The last remaining special attack, or None, is shown as active.
    /// </summary>
    public bool RemoveSpecialAttack(SpecialAttackType type)
    {
        Debug.Log("Removing special attack: " + type);
        bool successfulRemove = gameSaveContainer.ActiveSave().RemoveSpecialAttackFromSpecialAttacks(type);
        gameSaveContainer.Save();

        SpecialAttackType[] special_attacks = gameSaveContainer.ActiveSave().GetSpecialAttacks();

        if (special_attacks != null && special_attacks.Length > 0)
        {
            selectTeamUI.UpdateSpecialAttacksLoadout(special_attacks, special_attacks[special_attacks.Length - 1]);
            selectTeamUI.SetActiveSpecialAttackDisplay(special_attacks[special_attacks.Length - 1]);
        }
        else
        {
            selectTeamUI.UpdateSpecialAttacksLoadout(special_attacks, SpecialAttackType.None);
            selectTeamUI.SetActiveSpecialAttackDisplay(SpecialAttackType.None);
        }

        return false;
    }
}
