/*
 * Runs the two-step loadout screen shown before a level: the player first fills up to five
 * ground-unit slots, then up to two special-attack slots. After that the choices are written into
 * the active save and the level scene is requested. Start finds the scene loader and the UI, then
 * a coroutine waits a frame, loads or creates the active save, waits for the loading overlay to
 * dismiss, reads the saved selections and initializes the four button containers. The Add and
 * Remove methods edit fixed-length arrays in place, where None marks an empty slot, and
 * re-initialize the matching slot container after each edit. Selections are stored in the save's
 * Data dictionary as comma-separated enum names and are parsed back by string comparison.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class LoadoutManager : MonoBehaviour
{
    /// <summary>
    /// Any value assigned in the Inspector is replaced in Start by a lookup of the object named
    /// "LoadoutUI".
    /// </summary>
    public LoadoutUI loadoutUI;

    /// <summary>
    /// Stays null when no object named "SceneLoader" exists; every use checks it before calling it.
    /// </summary>
    private SceneLoader sceneLoader;

    GameSaveContainer gameSaveContainer;
    /// <summary>
    /// Has five slots once _Initialize has run; RemoveUnit keeps the filled slots packed at the
    /// front in their original order.
    /// </summary>
    GroundUnitType[] selectedUnits;
    /// <summary>
    /// Has two slots once _Initialize has run, kept packed the same way as selectedUnits.
    /// </summary>
    SpecialAttackType[] selectedSpecialAttacks;

    Loadout_UnitButtonContainer unitButtonContainer;
    Loadout_UnitSelectButtonContainer unitSelectButtonContainer;
    Loadout_SpecialAttackButtonContainer specialAttackButtonContainer;
    Loadout_SpecialAttackSelectButtonContainer specialAttackSelectButtonContainer;
    /// <summary>
    /// Keeps its default value until the first Continue click; OnContinueClicked and OnBackClicked
    /// move it between UnitLoadout and SpecialAttackLoadout.
    /// </summary>
    LoadoutUIMode loadoutUIMode;

    // Use this for initialization
    void Start()
    {
        GameObject sceneLoaderGameObject = GameObject.Find("SceneLoader");
        if (sceneLoaderGameObject != null)
        {
            sceneLoader = sceneLoaderGameObject.GetComponent<SceneLoader>();
        }

        // Unlike the scene loader lookup, this one is not null-checked, so the scene must contain
        // an object named "LoadoutUI" with a LoadoutUI component.
        loadoutUI = GameObject.Find("LoadoutUI").GetComponent<LoadoutUI>();

        StartCoroutine(_Initialize());
    }

    IEnumerator _Initialize()
    {   
        // Waiting one frame lets the Start methods of the other objects in the scene run before
        // their containers are looked up and initialized here.
        yield return 0;

        gameSaveContainer = GameSaveContainer.Load();
        // The load and save helpers call ActiveSave() without a null check, so a save named
        // "default" is added when none is active.
        if (gameSaveContainer.ActiveSave() == null)
        {
            gameSaveContainer.AddNewGameSave("default", 0, true);
        }

        if (sceneLoader != null)
        {
            // Dismiss returns the length of the overlay's reveal animation, or 0 when the overlay
            // is not covering the scene, so the screen is built only after the reveal ends.
            yield return new WaitForSeconds(sceneLoader.Dismiss());
        }

        // The arguments are the slot counts, five units and two special attacks.
        selectedUnits = LoadSelectedUnits(5);
        selectedSpecialAttacks = LoadSelectedSpecialAttacks(2);

        unitSelectButtonContainer = GameObject.Find("UnitSelectButtonContainer").GetComponent<Loadout_UnitSelectButtonContainer>();
        unitButtonContainer = GameObject.Find("UnitButtonContainer").GetComponent<Loadout_UnitButtonContainer>();
        specialAttackSelectButtonContainer = GameObject.Find("SpecialAttackSelectButtonContainer").GetComponent<Loadout_SpecialAttackSelectButtonContainer>();
        specialAttackButtonContainer = GameObject.Find("SpecialAttackButtonContainer").GetComponent<Loadout_SpecialAttackButtonContainer>();

        // The select containers take no arguments, while the slot containers receive the selection
        // arrays that the Add and Remove methods later edit.
        unitSelectButtonContainer.Initialize();
        unitButtonContainer.Initialize(selectedUnits);
        specialAttackSelectButtonContainer.Initialize();
        specialAttackButtonContainer.Initialize(selectedSpecialAttacks);

        loadoutUI.Show(loadoutUIMode);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// From the unit step, Continue swaps to the special-attack panel; from any other mode it saves
    /// the selections and starts loading the level.
    /// </summary>
    public void OnContinueClicked()
    {
        if (loadoutUIMode == LoadoutUIMode.UnitLoadout)
        {
            loadoutUI.Hide(loadoutUIMode);
            loadoutUIMode = LoadoutUIMode.SpecialAttackLoadout;
            loadoutUI.Show(loadoutUIMode);
        }
        else
        {
            StartCoroutine(_LoadGame());
        }
    }

    /// <summary>
    /// Back does something only on the special-attack step, where it returns to the unit panel; on
    /// the unit step it is ignored.
    /// </summary>
    public void OnBackClicked()
    {
        if (loadoutUIMode == LoadoutUIMode.SpecialAttackLoadout)
        {
            loadoutUI.Hide(loadoutUIMode);
            loadoutUIMode = LoadoutUIMode.UnitLoadout;
            loadoutUI.Show(loadoutUIMode);
        }
    }

    /// <summary>
    /// First blanks every slot equal to type, then packs the array. Example: [Peon, Knight, Gunner,
    /// None, None] with Knight removed becomes [Peon, None, Gunner, None, None], and the packing
    /// pass turns it into [Peon, Gunner, None, None, None].
    /// </summary>
    public void RemoveUnit(GroundUnitType type)
    {
        for (int i = 0; i < selectedUnits.Length; i++)
        {
            if (selectedUnits[i] == type)
            {
                selectedUnits[i] = GroundUnitType.None;
            }
        }

        // For each empty slot, this swaps in the nearest later filled slot. The order of the
        // remaining units is preserved, and all gaps end up at the back.
        for (int i = 0; i < selectedUnits.Length; i++)
        {
            if (selectedUnits[i] == GroundUnitType.None)
            {
                for (int j = i + 1; j < selectedUnits.Length; j++)
                {
                    if (selectedUnits[j] != GroundUnitType.None)
                    {
                        GroundUnitType swap = selectedUnits[i];
                        selectedUnits[i] = selectedUnits[j];
                        selectedUnits[j] = swap;
                        break;
                    }
                }
            }
        }

        // The slot buttons are rebuilt from the edited array so the display matches the selection.
        unitButtonContainer.Initialize(selectedUnits);
    }

    /// <summary>
    /// Returns early if type is already in a slot, so there are no duplicates. Otherwise type goes
    /// into the first None slot. When all five slots are full, nothing changes, but the container
    /// is still re-initialized.
    /// </summary>
    public void AddUnit(GroundUnitType type)
    {
        for (int i = 0; i < selectedUnits.Length; i++)
        {
            if (selectedUnits[i] == type)
            {
                return;
            }
        }

        for (int i = 0; i < selectedUnits.Length; i++)
        {
            if (selectedUnits[i] == GroundUnitType.None)
            {
                selectedUnits[i] = type;
                break;
            }
        }

        unitButtonContainer.Initialize(selectedUnits);
    }

    /// <summary>
    /// Mirrors RemoveUnit for the two special-attack slots. Example: [Nuke, Swarm] with Nuke
    /// removed becomes [None, Swarm], and then [Swarm, None] after packing.
    /// </summary>
    public void RemoveSpecialAttack(SpecialAttackType type)
    {
        for (int i = 0; i < selectedSpecialAttacks.Length; i++)
        {
            if (selectedSpecialAttacks[i] == type)
            {
                selectedSpecialAttacks[i] = SpecialAttackType.None;
            }
        }

        for (int i = 0; i < selectedSpecialAttacks.Length; i++)
        {
            if (selectedSpecialAttacks[i] == SpecialAttackType.None)
            {
                for (int j = i + 1; j < selectedSpecialAttacks.Length; j++)
                {
                    if (selectedSpecialAttacks[j] != SpecialAttackType.None)
                    {
                        SpecialAttackType swap = selectedSpecialAttacks[i];
                        selectedSpecialAttacks[i] = selectedSpecialAttacks[j];
                        selectedSpecialAttacks[j] = swap;
                        break;
                    }
                }
            }
        }

        specialAttackButtonContainer.Initialize(selectedSpecialAttacks);
    }

    /// <summary>
    /// Mirrors AddUnit: duplicates are ignored, type fills the first None slot, and a full pair is
    /// left unchanged.
    /// </summary>
    public void AddSpecialAttack(SpecialAttackType type)
    {
        for (int i = 0; i < selectedSpecialAttacks.Length; i++)
        {
            if (selectedSpecialAttacks[i] == type)
            {
                return;
            }
        }

        for (int i = 0; i < selectedSpecialAttacks.Length; i++)
        {
            if (selectedSpecialAttacks[i] == SpecialAttackType.None)
            {
                selectedSpecialAttacks[i] = type;
                break;
            }
        }

        specialAttackButtonContainer.Initialize(selectedSpecialAttacks);
    }

    /// <summary>
    /// Both selections are copied into the active save's Data before Save runs, so they are
    /// persisted. The coroutine then waits for the duration returned by loadoutUI.Hide before
    /// asking the scene loader for the level.
    /// </summary>
    IEnumerator _LoadGame()
    {
        SaveSelectedUnits();
        SaveSelectedSpecialAttacks();
        gameSaveContainer.Save();

        yield return new WaitForSeconds(loadoutUI.Hide(loadoutUIMode));

        // Uses the Unity object-to-bool conversion. Without a scene loader, the selections are
        // saved and the panel is hidden, but no scene is loaded.
        if (sceneLoader)
        {
            sceneLoader.LoadScene("LevelScene");
        }
    }

    /// <summary>
    /// Starts with NumberOfUnits None slots and returns them as they are if the save has no
    /// "SelectedUnits" key. Otherwise each comma-separated entry takes the next slot, in order.
    /// Example: "Knight,Gunner" gives [Knight, Gunner, None, None, None]. A name not listed below
    /// still uses a slot, as None, so "Foo,Knight" gives [None, Knight, None, None, None].
    /// </summary>
    GroundUnitType[] LoadSelectedUnits(int NumberOfUnits)
    {
        GroundUnitType[] result = new GroundUnitType[NumberOfUnits];
        for (int i = 0; i < NumberOfUnits; i++)
        {
            result[i] = GroundUnitType.None;
        }
        if (!gameSaveContainer.ActiveSave().Data.ContainsKey("SelectedUnits"))
        {
            return result;
        }
        // The names compared below must match what SaveSelectedUnits writes, which is the enum
        // member names.
        string[] savedSelectedUnits = gameSaveContainer.ActiveSave().Data["SelectedUnits"].Split(',');
        int index = 0;
        foreach (string savedType in savedSelectedUnits)
        {
            if (savedType == "Peon")
            {
                result[index++] = GroundUnitType.Peon;
            }
            else if (savedType == "Knight")
            {
                result[index++] = GroundUnitType.Knight;
            }
            else if (savedType == "HeavyKnight")
            {
                result[index++] = GroundUnitType.HeavyKnight;
            }
            else if (savedType == "Calvary")
            {
                result[index++] = GroundUnitType.Calvary;
            }
            else if (savedType == "HeavyCalvary")
            {
                result[index++] = GroundUnitType.HeavyCalvary;
            }
            else if (savedType == "Healer")
            {
                result[index++] = GroundUnitType.Healer;
            }
            else if (savedType == "Pikeman")
            {
                result[index++] = GroundUnitType.Pikeman;
            }
            else if (savedType == "Gunner")
            {
                result[index++] = GroundUnitType.Gunner;
            }
            else if (savedType == "Grenadier")
            {
                result[index++] = GroundUnitType.Grenadier;
            }
            else
            {
                result[index++] = GroundUnitType.None;
            }

            // Stops once every slot is filled, so a saved list longer than NumberOfUnits cannot
            // index past the array.
            if (index >= result.Length)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Joins the filled slots with commas, skipping None, and overwrites "SelectedUnits" in the
    /// active save's Data. Example: [Peon, None, Knight, None, None] is stored as "Peon,Knight".
    /// </summary>
    void SaveSelectedUnits()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < selectedUnits.Length; i++)
        {
            if (selectedUnits[i] != GroundUnitType.None)
            {
                // A comma is added only before the second and later entries, so there is no
                // leading or trailing comma.
                if (builder.Length > 0)
                {
                    builder.Append(',');
                }

                // Appending an enum writes its member name, which is the text LoadSelectedUnits
                // compares against.
                builder.Append(selectedUnits[i]);
            }
        }
        gameSaveContainer.ActiveSave().Data["SelectedUnits"] = builder.ToString();
    }

    /// <summary>
    /// Same parsing as LoadSelectedUnits, over the special-attack names, for NumberOfSpecialAttacks
    /// slots. Example with two slots: "Nuke,Swarm,Inspire" gives [Nuke, Swarm], and the third entry
    /// is dropped by the early break.
    /// </summary>
    SpecialAttackType[] LoadSelectedSpecialAttacks(int NumberOfSpecialAttacks)
    {
        SpecialAttackType[] result = new SpecialAttackType[NumberOfSpecialAttacks];
        for (int i = 0; i < NumberOfSpecialAttacks; i++)
        {
            result[i] = SpecialAttackType.None;
        }
        if (!gameSaveContainer.ActiveSave().Data.ContainsKey("SelectedSpecialAttacks"))
        {
            return result;
        }
        string[] savedSelectedSpecialAttacks = gameSaveContainer.ActiveSave().Data["SelectedSpecialAttacks"].Split(',');
        int index = 0;
        foreach (string savedType in savedSelectedSpecialAttacks)
        {
            if (savedType == "Castle_Heal")
            {
                result[index++] = SpecialAttackType.Castle_Heal;
            }
            else if (savedType == "Currency_Fill")
            {
                result[index++] = SpecialAttackType.Currency_Fill;
            }
            else if (savedType == "Inspire")
            {
                result[index++] = SpecialAttackType.Inspire;
            }
            else if (savedType == "Melee_Special_0")
            {
                result[index++] = SpecialAttackType.Melee_Special_0;
            }
            else if (savedType == "Nuke")
            {
                result[index++] = SpecialAttackType.Nuke;
            }
            else if (savedType == "Projectile_Special_0")
            {
                result[index++] = SpecialAttackType.Projectile_Special_0;
            }
            else if (savedType == "Projectile_Volley_0")
            {
                result[index++] = SpecialAttackType.Projectile_Volley_0;
            }
            else if (savedType == "Projectile_Volley_1")
            {
                result[index++] = SpecialAttackType.Projectile_Volley_1;
            }
            else if (savedType == "Swarm")
            {
                result[index++] = SpecialAttackType.Swarm;
            }
            else
            {
                result[index++] = SpecialAttackType.None;
            }

            if (index >= result.Length)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Same format as SaveSelectedUnits, written to the "SelectedSpecialAttacks" key. Example:
    /// [Swarm, None] is stored as "Swarm".
    /// </summary>
    void SaveSelectedSpecialAttacks()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < selectedSpecialAttacks.Length; i++)
        {
            if (selectedSpecialAttacks[i] != SpecialAttackType.None)
            {
                if (builder.Length > 0)
                {
                    builder.Append(',');
                }

                builder.Append(selectedSpecialAttacks[i]);
            }
        }
        gameSaveContainer.ActiveSave().Data["SelectedSpecialAttacks"] = builder.ToString();
    }
}
