/*
 * Builds in code the object tree that each named scene starts with, and registers one builder per
 * name with the engine. Each builder makes game objects with Obj and Add, puts further components
 * on an existing object with Plus, and fills the public fields that link components to one
 * another. It also sets the few numbers and strings that an inspector would hold. Every component
 * made here passes through Serialized, which turns null public string fields into empty strings;
 * Commands.Press calls the same method for the buttons it builds. Children get exact names such as
 * "Image Button", because later lookups like transform.Find depend on them.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene table: what the game's scene files would hold, built in code. Each scene gets the
/// objects the game's classes find by name or hold in fields, and only the inspector values a scene
/// file would carry. Art the code only writes to (labels, sprites, transforms, ...) is left to the
/// engine's wiring, which fills those fields with blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>The scene the program starts in.</summary>
    public const string First = "PreRoot";

    /// <summary>Every scene of the table, in registration order.</summary>
    public static readonly string[] Names =
    {
        First, "RootScene", "Empty", "Menu", "SelectTeamScene", "LevelScene", "LoadoutScene", "StoryScene"
    };

    /// <summary>Registers every scene with the engine.</summary>
    public static void Register()
    {
        // Registering only stores each builder; no object is made until a builder is called. The
        // names here must match Names, since Program.Main accepts a scene argument only when it
        // appears in that array.
        EngineRuntime.RegisterScene(First, () => Add<PreRootObject>("PreRootObject"));
        EngineRuntime.RegisterScene("RootScene", RootScene);
        // This scene holds a single root object carrying a SceneForwarder and nothing else.
        EngineRuntime.RegisterScene("Empty", () => Add<SceneForwarder>("SceneForwarder"));
        EngineRuntime.RegisterScene("Menu", Menu);
        EngineRuntime.RegisterScene("SelectTeamScene", SelectTeamScene);
        EngineRuntime.RegisterScene("LevelScene", LevelScene);
        EngineRuntime.RegisterScene("LoadoutScene", LoadoutScene);
        EngineRuntime.RegisterScene("StoryScene", StoryScene);
    }

    /// <summary>The loading overlay; everything it hides sits under BG so it goes when BG shrinks.</summary>
    static void RootScene()
    {
        // The loader is a root object, and all the art below hangs from it through BG.
        SceneLoader loader = Add<SceneLoader>("SceneLoader");
        loader.Hints = new[]
        {
            "Tap a friend's button to send them into battle.",
            "Lemonade builds up over time: spend it on friends.",
            "Win medals to earn marbles for upgrades.",
            "Perks can turn a battle around."
        };
        // BG is a child of the loader's object. Spinner, both logo sprites and HintContainer are
        // then made under BG, not under the loader.
        loader.BG = Obj("BG", loader).transform;
        loader.Spinner = Obj("Spinner", loader.BG).transform;
        loader.LogoSprite = Add<UISprite>("LogoSprite", loader.BG);
        // This is the same object as LogoSprite, stored a second time as its transform.
        loader.LogoSpriteTransform = loader.LogoSprite.transform;
        // Only the transform of this UISprite object is kept. The sprite component itself has no
        // field pointing to it.
        loader.LogoTextSprite = Add<UISprite>("LogoTextSprite", loader.BG).transform;
        loader.HintContainer = Obj("HintContainer", loader.BG).transform;
        // The label is two levels below BG (BG/HintContainer/HintLabel), so it also sits under
        // whatever is done to BG.
        loader.HintLabel = Add<UILabel>("HintLabel", loader.HintContainer);
    }

    /// <summary>
    /// Builds the main menu: two cameras, the volume initializer, the MenuManager and eight
    /// screens, each made through Screen&lt;T&gt;. All eight are linked into the manager at the
    /// end.
    /// </summary>
    static void Menu()
    {
        // One object named "Main Camera" carries both the Camera and the MenuCamera.
        Add<Camera>("Main Camera").Plus<MenuCamera>();
        // The NGUI root and its camera, which the hero looks up when the upgrade screen shows it.
        Add<Camera>("Camera", Obj("UI Root (2D)"));
        // Its keys "Music" and "SFX" are the same strings that the two VolumeToggle calls below
        // pass as PlayerPrefsKey. Its on and off values are the strings "on" and "off".
        AudioControllerVolumeInitializer volume = Add<AudioControllerVolumeInitializer>("AudioControllerVolumeInitializer");
        volume.PlayerPrefsKey_Music = "Music";
        volume.PlayerPrefsKey_SFX = "SFX";
        // The chained assignment gives the music and SFX "on" fields the same string. The next
        // line does the same for "off".
        volume.PlayerPrefsValue_Music_On = volume.PlayerPrefsValue_SFX_On = "on";
        volume.PlayerPrefsValue_Music_Off = volume.PlayerPrefsValue_SFX_Off = "off";

        // The manager is made before the screens, but its screen fields are only filled once every
        // screen exists.
        MenuManager manager = Add<MenuManager>("MenuManager");

        LandingScreen landing = Screen<LandingScreen>("LandingScreen");
        // With music true the toggle gets ToggleMusic true and ToggleSFX false. The SFX button
        // below gets the reverse.
        VolumeToggle(landing, "MusicButton", "Music", true);
        VolumeToggle(landing, "SFXButton", "SFX", false);
        // The Giftiz button keeps its background sprite, image button and handler on one object.
        // Its handler is told apart by the tag "giftiz".
        LandingPage_GiftizButton giftiz = Add<LandingPage_GiftizButton>("GiftizButton", landing);
        giftiz.imageButtonBackground = giftiz.Plus<UISprite>();
        giftiz.imageButton = giftiz.Plus<UIImageButton>();
        giftiz.imageButtonBackground.spriteName = "giftiz_logo";
        giftiz.Plus<LandingPageButtonHandler>().Tag = "giftiz";
        // Play goes straight to team select; reset asks twice, then wipes the save.
        Add<LandingPageButtonHandler>("PlayButton", landing).Tag = "play";
        // Landing buttons without a menu handler are told apart only by their Tag strings: "play",
        // "wipeall" and "giftiz".
        Add<LandingPageButtonHandler>("ResetButton", landing).Tag = "wipeall";
        // Each Menu value is the exact object name that Screen<T> gives one of the screens built
        // below.
        MenuHandler(landing, "OverviewButton", menu: "OverviewScreen");
        MenuHandler(landing, "CampaignsButton", menu: "CampaignSelectScreen");
        MenuHandler(landing, "StoreButton", menu: "StoreScreen");
        MenuHandler(landing, "CreditsButton", menu: "CreditsScreen");

        OverviewScreen overview = Screen<OverviewScreen>("OverviewScreen");
        // The research tower is a child animator of the overview, not one of the screen's
        // menuItems.
        overview.ResearchTower = Add<MenuItemAnimator>("ResearchTower", overview);
        // The overview's playground props: the treehouse, the fat kid, a patrolling unit, the tank.
        OverviewScreen_Treehouse treehouse = Add<OverviewScreen_Treehouse>("Treehouse", overview);
        treehouse.InsideSprite = Add<UISprite>("InsideSprite", treehouse);
        treehouse.InsideSprite.spriteName = "MainPlayground_TreeHouse_Inside0";
        // The chained assignment sets both the hero hide time and the hero show time to 4.
        // Likewise, 440 sets both spark on and off times to 0.1.
        treehouse.HeroHideTime = treehouse.HeroShowTime = 4f;
        treehouse.SparkHideTime = 3f;
        treehouse.SparkOnTime = treehouse.SparkOffTime = 0.1f;
        treehouse.SparkLoopDelayTime = 0.5f;
        treehouse.SparkCount = 3;
        treehouse.SparkLoops = 2;
        Add<OverviewScreen_FatKid>("FatKid", overview);
        OverviewScreen_PatrolUnit patrol = Add<OverviewScreen_PatrolUnit>("PatrolUnit", overview);
        // The patrol unit's two steps are x -0.5, y 0.05 and x 0.5, y 0.1.
        patrol.Step1_X = -0.5f;
        patrol.Step1_Y = 0.05f;
        patrol.Step2_X = 0.5f;
        patrol.Step2_Y = 0.1f;
        Add<OverviewScreen_Tank>("Tank", overview);
        // A back button keeps Menu at the default empty string and sets IsBackButton instead.
        MenuHandler(overview, "BackButton", back: true);

        CampaignSelectScreen campaigns = Screen<CampaignSelectScreen>("CampaignSelectScreen");
        // The chain is DragPanel, then DragGrid under it, with UICenterOnChild on the grid's own
        // object.
        campaigns.DragPanel = Add<UIDraggablePanel>("DragPanel", campaigns);
        campaigns.DragGrid = Add<UIGrid>("DragGrid", campaigns.DragPanel);
        campaigns.DragGridCenter = campaigns.DragGrid.Plus<UICenterOnChild>();
        // Row makes CampaignButton0 to CampaignButton3 under the grid. The loop below fills each
        // of the four, which is why InfoPanels is sized 4 to match.
        campaigns.CampaignButtons = Row<CampaignSelectScreen_CampaignButton>("CampaignButton", 4, campaigns.DragGrid);
        campaigns.InfoPanels = new CampaignSelectScreen_CampaignButton_InfoPanel[4];
        for (int i = 0; i < 4; i++)
        {
            CampaignSelectScreen_CampaignButton button = campaigns.CampaignButtons[i];
            // Each campaign button's handler is a child named "Button", and every one of them
            // opens LevelSelectScreen.
            button.ButtonHandler = MenuHandler(button, "Button", menu: "LevelSelectScreen");
            button.LockSprite = Add<UISprite>("LockSprite", button);
            button.LocationSprite = Add<UISprite>("LocationSprite", button);
            // Each info panel is a child of its campaign button but is also kept in the screen's
            // InfoPanels array at the same index.
            campaigns.InfoPanels[i] = Add<CampaignSelectScreen_CampaignButton_InfoPanel>("InfoPanel", button);
            // Concatenating with an empty string gives the campaign indices as text: "0" for the
            // first button and "3" for the last.
            campaigns.InfoPanels[i].Campaign = "" + i;
            campaigns.InfoPanels[i].DaysLabel = Add<UILabel>("DaysLabel", campaigns.InfoPanels[i]);
            campaigns.InfoPanels[i].MedalsLabel = Add<UILabel>("MedalsLabel", campaigns.InfoPanels[i]);
            // button.InfoPanel is the transform of the same panel object stored in
            // campaigns.InfoPanels[i].
            button.InfoPanel = campaigns.InfoPanels[i].transform;
        }
        // Back to landing by name: a LastMenu back would return to the calendar once that was opened.
        MenuHandler(campaigns, "BackButton", menu: "LandingScreen");

        LevelSelectScreen levels = Screen<LevelSelectScreen>("LevelSelectScreen");
        // Twenty-eight buttons, LevelButton0 to LevelButton27, sit directly under the screen, with
        // no panel or grid between them.
        levels.LevelButtons = Row<LevelSelectScreen_LevelButton>("LevelButton", 28, levels);
        foreach (LevelSelectScreen_LevelButton button in levels.LevelButtons)
        {
            button.ImageButton = Add<UIImageButton>("Image Button", button);
            // The handler shares the "Image Button" object. The Background sprite is a child of
            // that object.
            button.ButtonHandler = button.ImageButton.Plus<MenuButtonHandler>();
            // Every level button carries the same tag, "1".
            button.ButtonHandler.Tag = "1";
            button.ImageButtonBackground = Add<UISprite>("Background", button.ImageButton);
            button.PlayerSprite = Add<UISprite>("PlayerSprite", button);
            // Field index and child number run in opposite directions: Medal2 is the object named
            // Marble0, and Medal0 is Marble2.
            button.Medal2 = Add<UISprite>("Marble0", button);
            button.Medal1 = Add<UISprite>("Marble1", button);
            button.Medal0 = Add<UISprite>("Marble2", button);
        }
        // These slide in and out (the code scales the upgrades button to zero before level 3).
        levels.backButton = SlideIn(MenuHandler(levels, "BackButton", back: true));
        // Like the back button, the store and upgrades buttons carry their handler and their
        // sliding animator on the same object.
        levels.storeButton = SlideIn(MenuHandler(levels, "StoreButton", menu: "StoreScreen"));
        levels.upgradesButton = SlideIn(MenuHandler(levels, "UpgradesButton", menu: "UpgradeScreen"));
        // The swinging component shares the upgrades button's object, so it is scaled along with
        // that button.
        levels.upgradesButton.Plus<SwingingButton>();
        // Element 0 is the screen's own animator from Screen<T>, so this line must come after that
        // call and after the three SlideIn calls. The result is four animators.
        levels.menuItems = new[] { levels.menuItems[0], levels.backButton, levels.storeButton, levels.upgradesButton };

        LevelSelectPopup popup = Screen<LevelSelectPopup>("LevelSelectPopup");
        popup.PlayerSprite = Add<UISprite>("PlayerSprite", popup);
        // Play starts the day (the level itself while nothing is unlocked); Close hides the popup.
        MenuHandler(popup, "PlayButton").Tag = "0";
        // The popup's two buttons have no Menu; they are told apart by Tag, "0" for play and "2"
        // for close.
        MenuHandler(popup, "CloseButton").Tag = "2";

        StoreScreen store = Screen<StoreScreen>("StoreScreen");
        store.DragPanel = Add<UIDraggablePanel>("DragPanel", store);
        store.DragGrid = Add<UIGrid>("DragGrid", store.DragPanel);
        // Six store items, ItemButton0 to ItemButton5, go under the store's drag grid.
        store.ItemButtons = Row<StoreScreen_ItemButton>("ItemButton", 6, store.DragGrid);
        foreach (StoreScreen_ItemButton item in store.ItemButtons)
        {
            // Each item's handler is a child named "Button" that holds a direct reference back to
            // the store screen.
            item.ButtonHandler = Add<StoreScreen_ItemButtonHandler>("Button", item);
            item.ButtonHandler.StoreScreen = store;
        }
        store.BusyPopup = Add<MenuItemAnimator>("BusyPopup", store);
        // The busy popup's sprite sits on the animator's own object.
        store.BusyPopup.Plus<UISprite>().spriteName = "StoreScreen_Popup_Busy";
        store.Salesman = Add<StoreScreen_Salesman>("Salesman", store);
        MenuHandler(store, "BackButton", back: true);

        CreditsScreen credits = Screen<CreditsScreen>("CreditsScreen");
        // The credits get a maxY of 2000 and a crawlSpeed of 40 as inspector values.
        credits.maxY = 2000f;
        credits.crawlSpeed = 40f;
        MenuHandler(credits, "BackButton", back: true);

        UpgradeScreen upgrades = Screen<UpgradeScreen>("UpgradeScreen");
        upgrades.GenericInfoPanel = Add<UpgradeScreen_InfoPanel_Generic>("GenericInfoPanel", upgrades);
        upgrades.UnitInfoPanel = Add<UpgradeScreen_InfoPanel_Unit>("UnitInfoPanel", upgrades);
        // The unit info panel has two arrow sprites (ArrowSprite0 and ArrowSprite1). The castle
        // panel below has only one.
        upgrades.UnitInfoPanel.ArrowSprites = Row<UISprite>("ArrowSprite", 2, upgrades.UnitInfoPanel);
        upgrades.UnitInfoPanel.ImageButton = Add<UIImageButton>("ImageButton", upgrades.UnitInfoPanel);
        upgrades.UnitInfoPanel.ImageButtonBackground = Add<UISprite>("Background", upgrades.UnitInfoPanel.ImageButton);
        // The level-upgrade handler shares the ImageButton's object. So does the castle panel's
        // handler, five lines below.
        upgrades.UnitInfoPanel.ButtonHandler = upgrades.UnitInfoPanel.ImageButton.Plus<UpgradeScreen_LevelUpgradeButtonHandler>();
        upgrades.CastleInfoPanel = Add<UpgradeScreen_InfoPanel_Castle>("CastleInfoPanel", upgrades);
        upgrades.CastleInfoPanel.ArrowSprites = Row<UISprite>("ArrowSprite", 1, upgrades.CastleInfoPanel);
        upgrades.CastleInfoPanel.ImageButton = Add<UIImageButton>("ImageButton", upgrades.CastleInfoPanel);
        upgrades.CastleInfoPanel.ImageButtonBackground = Add<UISprite>("Background", upgrades.CastleInfoPanel.ImageButton);
        upgrades.CastleInfoPanel.ButtonHandler = upgrades.CastleInfoPanel.ImageButton.Plus<UpgradeScreen_LevelUpgradeButtonHandler>();
        // These are empty arrays rather than null. The scene itself holds no item or upgrade
        // buttons; those are the prefab templates further down.
        upgrades.ItemButtons = new UpgradeScreen_ItemButton[0];
        upgrades.UpgradeButtons = new UpgradeScreen_UpgradeButton[0];
        upgrades.ItemButtonPanel = Add<UIDraggablePanel>("ItemButtonPanel", upgrades);
        upgrades.ItemButtonGrid = Add<UIGrid>("ItemButtonGrid", upgrades.ItemButtonPanel);
        // Cell widths are 120 for the item grid and 250 for the upgrade grid.
        upgrades.ItemButtonGrid.cellWidth = 120f;
        upgrades.UpgradeButtonPanel = Add<UIDraggablePanel>("UpgradeButtonPanel", upgrades);
        upgrades.UpgradeButtonGrid = Add<UIGrid>("UpgradeButtonGrid", upgrades.UpgradeButtonPanel);
        upgrades.UpgradeButtonGrid.cellWidth = 250f;

        // Prefab assets: a disabled holder keeps the templates out of play; their copies are live.
        GameObject prefabs = Obj("Prefabs");
        // Because the holder is inactive, every template below has activeInHierarchy false.
        // Commands.Find and Commands.Screen skip such objects, so the templates are never shown or
        // found by name.
        prefabs.active = false;
        upgrades.ItemButtonPrefab = Add<UpgradeScreen_ItemButton>("ItemButton", prefabs);
        upgrades.ItemButtonPrefab.Button = Add<UIImageButton>("Button", upgrades.ItemButtonPrefab);
        // The item template's handler sits on its "Button" object, and the Background sprite is a
        // child of that object.
        upgrades.ItemButtonPrefab.Button.Plus<UpgradeScreen_ItemButtonHandler>();
        upgrades.ItemButtonPrefab.BackgroundSprite = Add<UISprite>("Background", upgrades.ItemButtonPrefab.Button);
        upgrades.UpgradeButtonPrefab = Add<UpgradeScreen_UpgradeButton>("UpgradeButton", prefabs);
        upgrades.UpgradeButtonPrefab.ImageButton = Add<UIImageButton>("Button", upgrades.UpgradeButtonPrefab);
        // The upgrade template has the same shape: the handler is on its "Button" child, with
        // Background under it.
        upgrades.UpgradeButtonPrefab.ImageButton.Plus<UpgradeScreen_UpgradeButtonHandler>();
        upgrades.UpgradeButtonPrefab.ImageButtonBackground = Add<UISprite>("Background", upgrades.UpgradeButtonPrefab.ImageButton);

        upgrades.Popup = Add<UpgradeScreen_Popup>("Popup", upgrades);
        upgrades.Popup.menuItemAnimator = upgrades.Popup.Plus<MenuItemAnimator>();
        upgrades.Popup.ImageButton = Add<UIImageButton>("BuyButton", upgrades.Popup);
        upgrades.Popup.ImageButtonBackground = Add<UISprite>("Background", upgrades.Popup.ImageButton);
        // The buy handler shares the BuyButton object with tag "buy". The close handler is its own
        // child object tagged "close".
        upgrades.Popup.ImageButton.Plus<UpgradeScreen_PopupButtonHandler>().Tag = "buy";
        Add<UpgradeScreen_PopupButtonHandler>("CloseButton", upgrades.Popup).Tag = "close";
        upgrades.StorePopup = Add<UpgradeScreen_StorePopup>("StorePopup", upgrades);
        upgrades.StorePopup.menuItemAnimator = upgrades.StorePopup.Plus<MenuItemAnimator>();
        upgrades.StorePopup.ImageButton = Add<UIImageButton>("BuyButton", upgrades.StorePopup);
        upgrades.StorePopup.ImageButtonBackground = Add<UISprite>("Background", upgrades.StorePopup.ImageButton);
        // The store popup repeats the upgrade popup's layout, but with the store popup's handler
        // type.
        upgrades.StorePopup.ImageButton.Plus<UpgradeScreen_StorePopupButtonHandler>().Tag = "buy";
        Add<UpgradeScreen_StorePopupButtonHandler>("CloseButton", upgrades.StorePopup).Tag = "close";
        upgrades.BusyPopup = Add<MenuItemAnimator>("BusyPopup", upgrades);
        upgrades.BusyPopup.Plus<UISprite>().spriteName = "UpgradeScreen_PopUp_Busy";
        // BackButton and StoreButton hold the animators added to the handlers' objects, not the
        // handlers themselves.
        upgrades.BackButton = MenuHandler(upgrades, "BackButton", back: true).Plus<MenuItemAnimator>();
        upgrades.StoreButton = MenuHandler(upgrades, "StoreButton", menu: "StoreScreen").Plus<MenuItemAnimator>();

        // All eight screens exist by this point, so each manager field gets a built object.
        manager.LandingScreen = landing;
        manager.OverviewScreen = overview;
        manager.CampaignSelectScreen = campaigns;
        manager.LevelSelectScreen = levels;
        manager.LevelSelectPopup = popup;
        manager.StoreScreen = store;
        manager.CreditsScreen = credits;
        manager.UpgradeScreen = upgrades;
    }

    /// <summary>
    /// Builds team selection as two root objects, the manager and the UI, which hold references to
    /// each other's parts.
    /// </summary>
    static void SelectTeamScene()
    {
        SelectTeamManager manager = Add<SelectTeamManager>("SelectTeamManager");
        SelectTeamUI ui = Add<SelectTeamUI>("SelectTeamUI");
        manager.selectTeamUI = ui;
        // One ErrorPopup object is stored in both the manager and the UI, through the chained
        // assignment.
        manager.ErrorPopup = ui.ErrorPopup = Add<MenuItemAnimator>("ErrorPopup", ui);
        ui.ErrorPopup.Plus<UISprite>().spriteName = "SelectTeam_Popup_EmptyTeam";
        // Nothing in the code hides the error popup: it hides itself after a while.
        ui.ErrorPopup.autoHide = true;
        ui.ErrorPopup.autoHideDelay = 2f;
        // The stat maxima are plain inspector numbers: 1, 500, 1, 10, 100, 50 and 5.
        ui.MaxArmor = 1f;
        ui.MaxHealth = 500f;
        ui.MaxSpeed = 1f;
        ui.MaxLevel = 10f;
        ui.MaxDamage = 100f;
        ui.MaxHealEffect = 50f;
        ui.MaxSpecialAttackLevel = 5f;

        ui.UnitPanel = Obj("UnitPanel", ui).transform;
        // Nine unit buttons, UnitButton0 to UnitButton8. Each carries a UIImageButton on itself
        // and has Background, BlackoutSprite and LevelLabel as children.
        ui.UnitButtons = Row<SelectTeamUI_UnitButton>("UnitButton", 9, ui.UnitPanel);
        foreach (SelectTeamUI_UnitButton button in ui.UnitButtons)
        {
            button.Plus<UIImageButton>();
            Add<UISprite>("Background", button);
            Add<UISprite>("BlackoutSprite", button);
            Add<UILabel>("LevelLabel", button);
        }
        ui.UnitPanelSelected = Obj("UnitPanelSelected", ui).transform;
        // There are five selected slots, so the remove-icon array is sized 5 to match.
        ui.SelectedTeamSprites = Row<SelectTeamUI_UnitSelectedSprite>("SelectedTeamSprite", 5, ui.UnitPanelSelected);
        ui.SelectedTeamSpriteRemoveIcons = new UISprite[5];
        for (int i = 0; i < 5; i++)
        {
            // Slot must run first: it creates the "Image Button" child that transform.Find looks
            // up two lines below. Without it, Find returns null and Plus then fails on that null.
            ui.SelectedTeamSpriteRemoveIcons[i] = Slot(ui.SelectedTeamSprites[i]);
            Add<UILabel>("CostLabel", ui.SelectedTeamSprites[i]);
            // The remove handler sits on the slot's "Image Button" object and is given its slot
            // and the manager.
            SelectTeamUI_UnitSelectedSpriteButton remove = ui.SelectedTeamSprites[i].transform.Find("Image Button").Plus<SelectTeamUI_UnitSelectedSpriteButton>();
            remove.UnitSelectedSprite = ui.SelectedTeamSprites[i];
            remove.SelectTeamManager = manager;
        }

        ui.SpecialPanel = Obj("SpecialPanel", ui).transform;
        // Nine special-attack buttons are built as the unit buttons are, but with no level label.
        ui.SpecialAttackButtons = Row<SelectTeamUI_SpecialAttackButton>("SpecialAttackButton", 9, ui.SpecialPanel);
        foreach (SelectTeamUI_SpecialAttackButton button in ui.SpecialAttackButtons)
        {
            button.Plus<UIImageButton>();
            Add<UISprite>("Background", button);
            Add<UISprite>("BlackoutSprite", button);
        }
        ui.SpecialPanelSelected = Obj("SpecialPanelSelected", ui).transform;
        // Three selected perk slots, filled by the same Slot helper as the five team slots.
        ui.SelectedSpecialAttacksSprites = Row<SelectTeamUI_SpecialAttackSelectedSprite>("SelectedSpecialAttackSprite", 3, ui.SpecialPanelSelected);
        ui.SelectedSpecialAttacksSpriteRemoveIcons = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            ui.SelectedSpecialAttacksSpriteRemoveIcons[i] = Slot(ui.SelectedSpecialAttacksSprites[i]);
            SelectTeamUI_SpecialAttackSelectedSpriteButton remove = ui.SelectedSpecialAttacksSprites[i].transform.Find("Image Button").Plus<SelectTeamUI_SpecialAttackSelectedSpriteButton>();
            remove.SpecialAttackSelectedSprite = ui.SelectedSpecialAttacksSprites[i];
            remove.SelectTeamManager = manager;
        }

        // The UI gets rows of 3, 3, 4 and 2 objects here, all direct children of the UI object.
        ui.StrongAgainstSprites = Row<UISprite>("StrongAgainstSprite", 3, ui);
        ui.WeakAgainstSprites = Row<UISprite>("WeakAgainstSprite", 3, ui);
        ui.IncomingEnemySprites = Row<UISprite>("IncomingEnemySprite", 4, ui);
        // Each tutorial popup keeps its animator on its own object.
        ui.TutorialPopups = Row<UITutorialPopup>("TutorialPopup", 2, ui);
        foreach (UITutorialPopup tutorial in ui.TutorialPopups)
        {
            tutorial.menuItemAnimator = tutorial.Plus<MenuItemAnimator>();
        }
        // The stat panels hold what they show, so it goes when the code shrinks them (nothing picked).
        ui.UnitDisplayPanel = Obj("UnitDisplayPanel", ui).transform;
        // Each word gives a label named like "UnitDisplay_NameLabel" or "UnitDisplay_CostLabel":
        // ten labels in all, under the unit panel.
        foreach (string label in new[] { "Name", "ShortDescription", "MaxBuild", "Armor", "Speed", "Health", "Recharge", "Level", "Attack", "Cost" })
        {
            Add<UILabel>("UnitDisplay_" + label + "Label", ui.UnitDisplayPanel);
        }
        // This sprite is also under the unit panel, so it hides along with the labels.
        ui.DamageOrHealSprite = Add<UISprite>("DamageOrHealSprite", ui.UnitDisplayPanel);
        ui.SpecialAttackDisplayPanel = Obj("SpecialAttackDisplayPanel", ui).transform;
        foreach (string label in new[] { "Name", "ShortDescription", "Recharge", "Description", "Cost", "Count", "Level" })
        {
            // Seven labels named like "SpecialAttackDisplay_DescriptionLabel" go under the
            // special-attack panel.
            Add<UILabel>("SpecialAttackDisplay_" + label + "Label", ui.SpecialAttackDisplayPanel);
        }

        ui.NextButtonSprite = Add<UISprite>("NextButton", ui);
        // The NextButton sprite, its UIImageButton and its handler all share one object. The back
        // button below has the same layout.
        ui.NextButton = ui.NextButtonSprite.Plus<UIImageButton>();
        ui.NextButton.Plus<SelectTeamUI_NextButtonhandler>().manager = manager;
        ui.BackButtonSprite = Add<UISprite>("BackButton", ui);
        ui.BackButton = ui.BackButtonSprite.Plus<UIImageButton>();
        ui.BackButton.Plus<SelectTeamUI_BackButtonhandler>().manager = manager;
        ui.upgradesButton = Add<UIImageButton>("UpgradesButton", ui);
        SelectTeamUI_UpgradesButtonhandler upgradesHandler = ui.upgradesButton.Plus<SelectTeamUI_UpgradesButtonhandler>();
        upgradesHandler.manager = manager;
        // The upgrades handler's Sprite is a child of the upgrades button, not the button's own
        // object.
        upgradesHandler.Sprite = Add<UISprite>("Sprite", ui.upgradesButton);
        ui.SelectUnitsSwapperButton = Add<UIImageButton>("SelectUnitsSwapperButton", ui);
        // The two swap buttons differ only in Mode: TeamLoadout for units and SpecialLoadout for
        // special attacks.
        ui.SelectUnitsSwapperButton.Plus<SelectTeamUI_SwapButton>().Mode = SelectTeamUIMode.TeamLoadout;
        ui.SelectSpecialAttacksSwapperButton = Add<UIImageButton>("SelectSpecialAttacksSwapperButton", ui);
        ui.SelectSpecialAttacksSwapperButton.Plus<SelectTeamUI_SwapButton>().Mode = SelectTeamUIMode.SpecialLoadout;
    }

    /// <summary>
    /// Builds the level: a following camera, the LevelManager and a UI root. Under that root go the
    /// HUD panels, pause panel, popups and result screen, all referenced from the manager.
    /// </summary>
    static void LevelScene()
    {
        Camera camera = Add<Camera>("Main Camera");
        // The level hands the camera its player; until then it points at itself (and does not follow),
        // so that no placeholder named "Player" is made for it.
        camera.Plus<PlayerFollowCamera>().Player = camera.transform;

        LevelManager manager = Add<LevelManager>("LevelManager");
        // The UI root is a root object; everything made under it below inherits its layer.
        Transform ui = Obj("UI Root (2D)").transform;
        // The layer must be set before any child is made, because Obj copies a parent's layer only
        // when it creates the child. A later change would not reach children that already exist.
        ui.gameObject.layer = LayerMask.NameToLayer("UILayer");
        Add<Camera>("Camera", ui);

        // The top panel's animator is the panel object itself. The minimap, both health bars and
        // the pause button go under it.
        MenuItemAnimator top = Add<MenuItemAnimator>("TopPanel", ui);
        manager.MinimapBar = Add<MinimapBar>("MinimapBar", top);
        manager.MinimapBar.LevelManager = manager;
        // The unit span is -5 to 5 and the map span is -150 to 150.
        manager.MinimapBar.LeftmostUnitPosition = -5f;
        manager.MinimapBar.RightmostUnitPosition = 5f;
        manager.MinimapBar.LeftmostUnitMapPosition = -150f;
        manager.MinimapBar.RightmostUnitMapPosition = 150f;
        manager.MinimapBar.TankCam = Add<MinimapSecurityCam>("TankCam", manager.MinimapBar);
        manager.MinimapBar.CastleCam = Add<MinimapSecurityCam>("CastleCam", manager.MinimapBar);
        // Each health bar keeps its slider and its bar component on the same object.
        Add<UISlider>("PlayerHealthBar", top).Plus<PlayerHealthBar>();
        Add<UISlider>("CastleHealthBar", top).Plus<CastleHealthBar>();

        MenuItemAnimator bottom = Add<MenuItemAnimator>("BottomPanel", ui);
        GroundUnitButtonContainer units = Add<GroundUnitButtonContainer>("GroundUnitButtonContainer", bottom);
        // NumberOfButtons must equal the Row count of 5. The same holds for the special-attack row
        // of 3 below.
        units.NumberOfButtons = 5;
        foreach (GroundUnitButton button in Row<GroundUnitButton>("Button", 5, units))
        {
            // The HUD button's handler goes on the "Image Button" that HudButton returns, not on
            // the button's own object.
            HudButton(button).Plus<GroundUnitButtonHandler>();
        }
        SpecialAttackButtonContainer specials = Add<SpecialAttackButtonContainer>("SpecialAttackButtonContainer", bottom);
        specials.NumberOfButtons = 3;
        foreach (SpecialAttackButton button in Row<SpecialAttackButton>("Button", 3, specials))
        {
            UIImageButton image = HudButton(button);
            // Perk buttons get an extra CostSprite under their image button.
            Add<UISprite>("CostSprite", image);
            image.Plus<SpecialAttackButtonHandler>();
        }
        BuildCurrencyProgressBar bar = Add<BuildCurrencyProgressBar>("BuildCurrencyProgressBar", bottom);
        bar.MaxLevel = 2;
        // MaxCurrency, UpgradeCost and CurrencyRate each hold nine entries in the same order.
        // MaxCurrency and UpgradeCost have equal values.
        bar.MaxCurrency = new[] { 20, 40, 60, 30, 50, 70, 40, 60, 80 };
        bar.UpgradeCost = new[] { 20, 40, 60, 30, 50, 70, 40, 60, 80 };
        bar.CurrencyRate = new[] { 1f, 0.8f, 0.6f, 0.9f, 0.7f, 0.5f, 0.8f, 0.6f, 0.4f };
        bar.Button = Obj("Button", bar).transform;
        // The upgrade handler is its own object, "Image Button", under the bar's Button child.
        Add<BuildCurrencyProgressBarUpgradeButtonHandler>("Image Button", bar.Button);
        // Only the top and bottom panels are listed. The other panels are reached through their
        // own fields.
        manager.UIPanels = new[] { top, bottom };

        manager.IntroPanel = Add<IntroPanel>("IntroPanel", ui);
        manager.IntroPanel.menuItemAnimator = manager.IntroPanel.Plus<MenuItemAnimator>();
        manager.MessagePanelLeft = Add<MessagePanel>("MessagePanelLeft", ui);
        manager.MessagePanelLeft.menuItemAnimator = manager.MessagePanelLeft.Plus<MenuItemAnimator>();
        manager.MessagePanelRight = Add<MessagePanel>("MessagePanelRight", ui);
        manager.MessagePanelRight.menuItemAnimator = manager.MessagePanelRight.Plus<MenuItemAnimator>();
        manager.AchievementPanel = Add<AchievementPanel>("AchievementPanel", ui);
        manager.AchievementPanel.menuItemAnimator = manager.AchievementPanel.Plus<MenuItemAnimator>();
        manager.AchievementPanel.AchievementLabels = Row<UILabel>("AchievementLabel", 3, manager.AchievementPanel);
        manager.AchievementPanel.MedalSprites = Row<UISprite>("MedalSprite", 3, manager.AchievementPanel);

        manager.PausePanel = Add<PausePanel>("PausePanel", ui);
        // The pause panel's animator goes into a field named menuItem, unlike the other panels'
        // menuItemAnimator.
        manager.PausePanel.menuItem = manager.PausePanel.Plus<MenuItemAnimator>();
        // Pause in the HUD; resume, restart ("0") and leave ("1") on the pause panel.
        Add<UIImageButton>("PauseButton", top).Plus<PauseButtonHandler>();
        // The resume button uses the same handler type as the HUD pause button; only ShouldPause
        // false sets it apart.
        Add<UIImageButton>("ResumeButton", manager.PausePanel).Plus<PauseButtonHandler>().ShouldPause = false;
        // Each tuple gives a button name and its handler's tag. Both handlers are given the pause
        // panel.
        foreach ((string name, string tag) in new[] { ("RestartButton", "0"), ("LeaveButton", "1") })
        {
            PauseMenuButtonHandler handler = Add<UIImageButton>(name, manager.PausePanel).Plus<PauseMenuButtonHandler>();
            handler.Tag = tag;
            handler.PausePanel = manager.PausePanel;
        }
        manager.PausePanel.upgradesButton = Add<UIImageButton>("UpgradesButton", manager.PausePanel);
        PauseMenuButtonHandler upgradesHandler = manager.PausePanel.upgradesButton.Plus<PauseMenuButtonHandler>();
        // The pause panel's upgrades handler uses tag "2", after restart "0" and leave "1".
        upgradesHandler.Tag = "2";
        upgradesHandler.PausePanel = manager.PausePanel;
        // Badge puts the three badge objects under the upgrades button and writes them straight
        // into the panel's fields through out.
        Badge(manager.PausePanel.upgradesButton, out manager.PausePanel.NewUpgradesLabel,
            out manager.PausePanel.NewUpgradesNotifier, out manager.PausePanel.NewUpgradesBanner);

        // The chained assignment stores the one result screen in both result and the manager's
        // field.
        ResultScreen result = manager.ResultScreen = Add<ResultScreen>("ResultScreen", ui);
        result.menuItemAnimator = result.Plus<MenuItemAnimator>();
        result.MedalSprites = Row<UISprite>("MedalSprite", 3, result);
        result.ScoreLabel = Add<UILabel>("ScoreLabel", result);
        // The score label starts as "0" instead of the empty string Serialized would leave.
        result.ScoreLabel.text = "0";
        result.AchievementBarSprites = Row<UISprite>("AchievementBarSprite", 3, result);
        result.AchievementRewardSprites = Row<UISprite>("AchievementRewardSprite", 3, result);
        result.AchievementLabels = Row<UILabel>("AchievementLabel", 3, result);
        result.AchievementRewardLabels = Row<UILabel>("AchievementRewardLabel", 3, result);
        result.TutorialPopups = Row<UITutorialPopup>("TutorialPopup", 6, ui); // over the result screen, shown before it
        for (int i = 0; i < 3; i++)
        {
            // Medal sprites are named "GameplayResult_Medal0" to "GameplayResult_Medal2". The loop
            // bound matches the row of 3.
            result.MedalSprites[i].spriteName = "GameplayResult_Medal" + i;
        }
        for (int i = 0; i < 6; i++)
        {
            result.TutorialPopups[i].menuItemAnimator = result.TutorialPopups[i].Plus<MenuItemAnimator>();
            // Each of the six popups gets a child sprite named "GameplayResult_Tutorial0" to
            // "GameplayResult_Tutorial5".
            Add<UISprite>("Popup", result.TutorialPopups[i]).spriteName = "GameplayResult_Tutorial" + i;
        }
        // Two popups: one for a friend, with Peon unlocking after level 0, and one for a perk,
        // with Melee_Special_0 unlocking after level 1.
        result.NotificationPopups = new[]
        {
            Notification(ui, "NewFriendPopup", GroundUnitType.Peon, SpecialAttackType.None, 0),
            Notification(ui, "NewPerkPopup", GroundUnitType.None, SpecialAttackType.Melee_Special_0, 1)
        };
        // All four result buttons are made under this Buttons object, since ResultButton parents
        // them to result.Buttons.
        result.Buttons = Obj("Buttons", result).transform;
        result.ReplayButton = ResultButton(result, "ReplayButton", "replay", "GameplayResult_BTN_Replay");
        result.NextButton = ResultButton(result, "NextButton", "next", "GameplayResult_BTN_Next");
        result.MenuButton = ResultButton(result, "MenuButton", "menu", "GameplayResult_BTN_Calendar");
        // The badge goes under the upgrades result button. That button is passed directly to Badge
        // and not stored on the result screen.
        Badge(ResultButton(result, "UpgradesButton", "upgrades", "GameplayResult_BTN_Upgrades"), out result.NewUpgradesLabel,
            out result.NewUpgradesNotifier, out result.NewUpgradesBanner);
    }

    /// <summary>
    /// Builds the loadout screens: the manager and a UI object, with four corner anchors each
    /// holding a units panel and a special-attacks panel, and the button containers placed in four
    /// of those panels.
    /// </summary>
    static void LoadoutScene()
    {
        Add<LoadoutManager>("LoadoutManager");
        LoadoutUI ui = Add<LoadoutUI>("LoadoutUI");
        foreach (string corner in new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" })
        {
            Transform anchor = Obj(corner + "Anchor", ui).transform;
            foreach (string page in new[] { "_Units", "_SpecialAttacks" })
            {
                SlidingUIPanel panel = Add<SlidingUIPanel>(corner + "Panel" + page, anchor);
                // Panels in the left corners slide by -600 on x; those in the right corners slide
                // by 600.
                panel.SlideDistance = new Vector3(corner.EndsWith("Left") ? -600f : 600f, 0f, 0f);
                panel.SlideTime = 0.5f;
            }
        }
        // These lookups use the names built in the loop above, such as "BottomLeftAnchor" and
        // "BottomLeftPanel_Units". If a name differs, Find returns null, and Add with a null
        // parent makes the container a root object instead.
        Transform unitPanel = ui.transform.Find("BottomLeftAnchor").Find("BottomLeftPanel_Units");
        Transform teamPanel = ui.transform.Find("BottomRightAnchor").Find("BottomRightPanel_Units");
        Transform perkPanel = ui.transform.Find("BottomLeftAnchor").Find("BottomLeftPanel_SpecialAttacks");
        Transform chosenPerkPanel = ui.transform.Find("BottomRightAnchor").Find("BottomRightPanel_SpecialAttacks");

        Loadout_UnitSelectButtonContainer unitSelect = Add<Loadout_UnitSelectButtonContainer>("UnitSelectButtonContainer", unitPanel);
        // Each NumberOfButtons equals the Row count that follows: 11, 5, 11 and 2.
        unitSelect.NumberOfButtons = 11;
        foreach (Loadout_UnitSelectButton button in Row<Loadout_UnitSelectButton>("Button", 11, unitSelect))
        {
            LoadoutButton(button).Plus<Loadout_UnitSelectButtonHandler>();
        }
        Loadout_UnitButtonContainer team = Add<Loadout_UnitButtonContainer>("UnitButtonContainer", teamPanel);
        team.NumberOfButtons = 5;
        foreach (Loadout_UnitButton button in Row<Loadout_UnitButton>("Button", 5, team))
        {
            // Team buttons also get UnitSprite and CancelSprite children beside their image
            // button.
            LoadoutButton(button).Plus<Loadout_UnitButtonHandler>();
            Add<UISprite>("UnitSprite", button);
            Add<UISprite>("CancelSprite", button);
        }
        Loadout_SpecialAttackSelectButtonContainer perkSelect = Add<Loadout_SpecialAttackSelectButtonContainer>("SpecialAttackSelectButtonContainer", perkPanel);
        perkSelect.NumberOfButtons = 11;
        foreach (Loadout_SpecialAttackSelectButton button in Row<Loadout_SpecialAttackSelectButton>("Button", 11, perkSelect))
        {
            LoadoutButton(button).Plus<Loadout_SpecialAttackSelectButtonHandler>();
        }
        Loadout_SpecialAttackButtonContainer perks = Add<Loadout_SpecialAttackButtonContainer>("SpecialAttackButtonContainer", chosenPerkPanel);
        perks.NumberOfButtons = 2;
        foreach (Loadout_SpecialAttackButton button in Row<Loadout_SpecialAttackButton>("Button", 2, perks))
        {
            LoadoutButton(button).Plus<Loadout_SpecialAttackButtonHandler>();
            Add<UISprite>("CancelSprite", button);
        }
        // The continue and back handlers are each their own object directly under the UI.
        Add<Loadout_ContinueButtonHandler>("ContinueButton", ui);
        Add<Loadout_BackButtonHandler>("BackButton", ui);
    }

    static void StoryScene()
    {
        StoryManager manager = Add<StoryManager>("StoryManager");
        // Three panels, StoryPanel0 to StoryPanel2, each a child of the manager's object.
        manager.Panels = Row<StoryPanel>("StoryPanel", 3, manager);
        foreach (StoryPanel panel in manager.Panels)
        {
            panel.PanelMoveTime = 1f;
            panel.ShowTime = 3f;
            panel.HideTime = 1f;
        }
    }

    /// <summary>A menu screen whose own animator (in menuItems) shows and hides all of it.</summary>
    static T Screen<T>(string name) where T : MenuScreen
    {
        T screen = Add<T>(name);
        // Screen<T> gives a menuItems array with one element: the animator added to the screen's
        // own object.
        screen.menuItems = new[] { screen.Plus<MenuItemAnimator>() };
        return screen;
    }

    /// <summary>An item that slides in from below instead of growing.</summary>
    static MenuItemAnimator SlideIn(Component item)
    {
        // The animator is added to the item's own object. It turns on position animation, turns
        // off scaling and starts 300 units below.
        MenuItemAnimator animator = item.Plus<MenuItemAnimator>();
        animator.animatePosition = true;
        animator.animateScale = false;
        animator.posFrom = new Vector3(0f, -300f, 0f);
        return animator;
    }

    /// <summary>
    /// The toggle's background sprite and image button share its object. The key serves both as its
    /// PlayerPrefs key and as its sprite prefix.
    /// </summary>
    static void VolumeToggle(Component parent, string name, string key, bool music)
    {
        VolumeToggleButton toggle = Add<VolumeToggleButton>(name, parent);
        toggle.ButtonBackgroundSprite = toggle.Plus<UISprite>();
        toggle.ImageButton = toggle.Plus<UIImageButton>();
        toggle.SpritePrefix = key;
        toggle.SpriteSuffix_On = "_on";
        toggle.SpriteSuffix_Off = "_off";
        toggle.PlayerPrefsKey = key;
        toggle.ToggleMusic = music;
        toggle.ToggleSFX = !music;
    }

    /// <summary>
    /// If neither menu nor back is given, the handler keeps Menu empty and IsBackButton false.
    /// Those are left to be told apart by the Tag the caller sets.
    /// </summary>
    static MenuButtonHandler MenuHandler(Component parent, string name, string menu = "", bool back = false)
    {
        MenuButtonHandler handler = Add<MenuButtonHandler>(name, parent);
        handler.Menu = menu;
        handler.IsBackButton = back;
        return handler;
    }

    /// <summary>A selected-slot sprite's children as its SetType finds them; returns its remove icon.</summary>
    static UISprite Slot(Component slot)
    {
        // The order of children is Sprite, Sprite_Frame, SelectedArrowSprite, then "Image Button"
        // with a Background under it, then RemoveSprite.
        Add<UISprite>("Sprite", slot);
        Add<UISprite>("Sprite_Frame", slot);
        Add<UISprite>("SelectedArrowSprite", slot);
        Add<UISprite>("Background", Add<UIImageButton>("Image Button", slot));
        return Add<UISprite>("RemoveSprite", slot);
    }

    /// <summary>A HUD unit or perk button's children as its Start finds them; returns the image button.</summary>
    static UIImageButton HudButton(Component button)
    {
        // The Background and Label go under the image button. The progress slider, with its
        // Background and Foreground, is a sibling of the image button under the HUD button.
        UIImageButton image = Add<UIImageButton>("Image Button", button);
        Add<UISprite>("Background", image);
        Add<UILabel>("Label", image);
        UISlider slider = Add<UISlider>("Progress Bar", button);
        Add<UISprite>("Background", slider);
        Add<UISprite>("Foreground", slider);
        return image;
    }

    /// <summary>
    /// A loadout button gets only an "Image Button" child with a Background under it.
    /// </summary>
    static UIImageButton LoadoutButton(Component button)
    {
        UIImageButton image = Add<UIImageButton>("Image Button", button);
        Add<UISprite>("Background", image);
        return image;
    }

    static UIImageButton ResultButton(ResultScreen result, string name, string tag, string sprite)
    {
        // The button goes under the result screen's Buttons object, so result.Buttons must be set
        // before this is called.
        UIImageButton button = Add<UIImageButton>(name, result.Buttons);
        Add<UISprite>("Background", button);
        // The sprite name goes into normalSprite on the button, not into the Background sprite's
        // spriteName.
        button.normalSprite = sprite;
        ResultScreenButtonHandler handler = button.Plus<ResultScreenButtonHandler>();
        handler.ResultScreen = result;
        handler.Tag = tag;
        return button;
    }

    /// <summary>A popup for what the first win of a level unlocks (the upgrades that come free then).</summary>
    static NotificationPopup Notification(Component parent, string name, GroundUnitType unit, SpecialAttackType perk, int level)
    {
        NotificationPopup popup = Add<NotificationPopup>(name, parent);
        popup.menuItemAnimator = popup.Plus<MenuItemAnimator>();
        (popup.SubLabel = Add<UILabel>("SubLabel", popup)).text = "Tap to continue";
        popup.GroundUnitType = unit;
        popup.SpecialAttackType = perk;
        popup.UnlocksAfterLevel = level;
        return popup;
    }

    /// <summary>The new-upgrades badge on an upgrades button (so it hides with the button).</summary>
    static void Badge(UIImageButton button, out UILabel label, out UISprite notifier, out UISprite banner)
    {
        // The three badge objects are children of the button, in the order label, notifier,
        // banner.
        label = Add<UILabel>("NewUpgradesLabel", button);
        notifier = Add<UISprite>("NewUpgradesNotifier", button);
        banner = Add<UISprite>("NewUpgradesBanner", button);
    }

    /// <summary>count children named prefix0, prefix1, ... each carrying a T.</summary>
    static T[] Row<T>(string prefix, int count, Component parent) where T : Component
    {
        // Names count up from 0: Row("Button", 3, p) makes Button0, Button1 and Button2 under p. A
        // count of 0 gives an empty array.
        T[] row = new T[count];
        for (int i = 0; i < count; i++)
        {
            row[i] = Add<T>(prefix + i, parent);
        }
        return row;
    }

    /// <summary>
    /// With no parent the object is a root. With a parent, it joins the parent's transform and
    /// copies the parent's layer at that moment.
    /// </summary>
    static GameObject Obj(string name, Component parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.layer = parent.gameObject.layer;
        }
        return go;
    }

    /// <summary>A new object named name (under parent, if any) carrying a T.</summary>
    static T Add<T>(string name, Component parent = null) where T : Component
    {
        // The same Serialized pass is run on every component made through Add.
        return Serialized(Obj(name, parent).AddComponent<T>());
    }

    /// <summary>
    /// This overload takes a GameObject parent and passes on its transform. A Transform is a
    /// Component, so it goes to the overload above.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Add<T>(name, parent.transform);
    }

    /// <summary>Adds a T to the object of the given component.</summary>
    static T Plus<T>(this Component on) where T : Component
    {
        // Plus makes no new object and so takes no name or parent: the component joins the object
        // that on belongs to.
        return Serialized(on.gameObject.AddComponent<T>());
    }

    /// <summary>
    /// What loading a scene gives a component: public string fields empty rather than null, as a
    /// scene file stores them.
    /// </summary>
    public static T Serialized<T>(T component) where T : Component
    {
        // GetType reads the actual component's type, so inherited public fields are covered too.
        // Private fields are not looked at.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // The field is changed only when it is a string that is not readonly and not marked
            // NonSerialized, and only when it holds null. An existing value, even one set in an
            // initializer, stays as it is.
            if (field.FieldType == typeof(string) && !field.IsInitOnly && !field.IsDefined(typeof(System.NonSerializedAttribute)) && field.GetValue(component) == null)
            {
                field.SetValue(component, string.Empty);
            }
        }
        // The same instance comes back, so a caller can keep calling on the result.
        return component;
    }
}
