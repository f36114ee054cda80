/*
 * Draws one level icon on the level calendar from its lock state, three medal flags and whether it
 * is a boss level. Start finds the child widgets by name, so it has to run before Initialize.
 * Locked levels show the base icon with its background hidden and no medals, and only boss levels
 * show a character. Unlocked levels show each medal won and show the hero when any medal is won.
 * The icon is chosen three ways: a boss level with a medal, a boss level without one, or a normal
 * level numbered by its medal count.
 */
using UnityEngine;

public class LevelSelectScreen_LevelButton : MonoBehaviour {
    public UIImageButton ImageButton;
    public UISprite ImageButtonBackground;
    public UISprite PlayerSprite;

    public UISprite Medal0;
    public UISprite Medal1;
    public UISprite Medal2;

    public MenuButtonHandler ButtonHandler;

    public bool Unlocked;

    /// <summary>
    /// Replaces any inspector references with children found by name. If a child is missing, Find
    /// returns null and the GetComponent call throws.
    /// </summary>
    void Start() {
        ImageButton = transform.Find("Image Button").GetComponent<UIImageButton>();
        ImageButtonBackground = ImageButton.transform.Find("Background").GetComponent<UISprite>();
        PlayerSprite = transform.Find("PlayerSprite").GetComponent<UISprite>();

        // The mapping is crossed: Medal0 binds child Marble2 and Medal2 binds Marble0, while the
        // sprite names set later follow the field number.
        Medal0 = transform.Find("Marble2").GetComponent<UISprite>();
        Medal1 = transform.Find("Marble1").GetComponent<UISprite>();
        Medal2 = transform.Find("Marble0").GetComponent<UISprite>();

        ButtonHandler = ImageButton.transform.GetComponent<MenuButtonHandler>();
    }

    public void Initialize(string campaign, string level, bool unlocked, bool medal0, bool medal1, bool medal2, bool bossLevel) {
        ButtonHandler.Level = level;
        ButtonHandler.Campaign = campaign;

        Unlocked = unlocked;

        // The click handler is active exactly when the level is unlocked.
        if (!unlocked) {
            ButtonHandler.Active = false;
        } else {
            ButtonHandler.Active = true;
        }

        if (!unlocked) {
            ImageButton.normalSprite = "LevelCalendar_LevelIcon_0";
            ImageButton.hoverSprite = "LevelCalendar_LevelIcon_0";
            ImageButton.pressedSprite = "LevelCalendar_LevelIcon_0";

            ImageButtonBackground.spriteName = "LevelCalendar_LevelIcon_0";
            ImageButtonBackground.alpha = 0.0f;

            if (bossLevel) {
                PlayerSprite.spriteName = "LevelCalendar_Character_Boss0";
                // MakePixelPerfect resizes the sprite to its native size after the sprite change.
                // Each character sprite has its own offset.
                PlayerSprite.transform.localPosition = new Vector3(0.0f, -6.5f, 0.0f);
                PlayerSprite.MakePixelPerfect();
                PlayerSprite.alpha = 1.0f;
            }
            else {
                PlayerSprite.alpha = 0.0f;
            }

            Medal0.alpha = 0.0f;
            Medal1.alpha = 0.0f;
            Medal2.alpha = 0.0f;
        } else {
            // medalsWon counts the true flags, from 0 to 3, and picks the normal icon below.
            int medalsWon = 0;
            if (medal0) {
                medalsWon += 1;
            }
            if (medal1) {
                medalsWon += 1;
            }
            if (medal2) {
                medalsWon += 1;
            }

            // All medals are hidden first, so a button that is initialized again shows only the
            // medals now won.
            Medal0.alpha = 0.0f;
            Medal1.alpha = 0.0f;
            Medal2.alpha = 0.0f;

            PlayerSprite.spriteName = "LevelCalendar_Character_Hero0";
            PlayerSprite.transform.localPosition = new Vector3(0.0f, -0.5f, 0.0f);
            PlayerSprite.MakePixelPerfect();
            // The hero stays hidden unless one of the medal checks below turns it on.
            PlayerSprite.alpha = 0.0f;

            if (medal2) {
                Medal2.spriteName = "LevelCalendar_Marble2";
                Medal2.alpha = 1.0f;
                Medal2.MakePixelPerfect();

                PlayerSprite.alpha = 1.0f;
            }

            if (medal1) {
                Medal1.spriteName = "LevelCalendar_Marble1";
                Medal1.alpha = 1.0f;
                Medal1.MakePixelPerfect();

                PlayerSprite.alpha = 1.0f;
            }

            if (medal0) {
                Medal0.spriteName = "LevelCalendar_Marble0";
                Medal0.alpha = 1.0f;
                Medal0.MakePixelPerfect();

                PlayerSprite.alpha = 1.0f;
            }

            // The boss branches replace the hero set above with a boss sprite and override the
            // icon.
            if (bossLevel && (medal0 || medal1 || medal2)) {
                PlayerSprite.spriteName = "LevelCalendar_Character_Boss2";
                PlayerSprite.transform.localPosition = new Vector3(-2.0f, 0.5f, 0.0f);
                PlayerSprite.MakePixelPerfect();
                PlayerSprite.alpha = 1.0f;

                ImageButton.normalSprite = "LevelCalendar_LevelIcon_0_Empty";
                ImageButton.hoverSprite = "LevelCalendar_LevelIcon_0_Empty";
                ImageButton.pressedSprite = "LevelCalendar_LevelIcon_0_Empty";

                ImageButtonBackground.spriteName = "LevelCalendar_LevelIcon_0_Empty";
                ImageButtonBackground.alpha = 1.0f;
            }

            else if (bossLevel && !medal0 && !medal1 && !medal2) {
                // A boss level that is unlocked but has no medals shows this boss sprite over the
                // base icon, now with its background visible.
                PlayerSprite.spriteName = "LevelCalendar_Character_Boss1";
                PlayerSprite.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
                PlayerSprite.MakePixelPerfect();
                PlayerSprite.alpha = 1.0f;

                ImageButton.normalSprite = "LevelCalendar_LevelIcon_0";
                ImageButton.hoverSprite = "LevelCalendar_LevelIcon_0";
                ImageButton.pressedSprite = "LevelCalendar_LevelIcon_0";

                ImageButtonBackground.spriteName = "LevelCalendar_LevelIcon_0";
                ImageButtonBackground.alpha = 1.0f;
            }
            else {
                // The icon number is one more than the medals won. For example, two medals give
                // "LevelCalendar_LevelIcon_3" and none gives "LevelCalendar_LevelIcon_1", while
                // "_0" is reserved for locked and boss icons.
                ImageButton.normalSprite = "LevelCalendar_LevelIcon_" + (1 + medalsWon);
                ImageButton.hoverSprite = "LevelCalendar_LevelIcon_" + (1 + medalsWon);
                ImageButton.pressedSprite = "LevelCalendar_LevelIcon_" + (1 + medalsWon);

                ImageButtonBackground.spriteName = "LevelCalendar_LevelIcon_" + (1 + medalsWon);
                ImageButtonBackground.alpha = 1.0f;
            }

            // Resizes the background to the native size of whichever sprite was chosen above.
            ImageButtonBackground.MakePixelPerfect();
        }
    }
}
