/*
 * Fills the unit card on the upgrade screen for one ground unit type and an optional upgrade. Show
 * runs _Show as a coroutine. _Show instantiates the unit's prefab, initializes it, waits one
 * frame, then copies its animation into the card's sprite. It reads health, damage or heal effect,
 * level and any matching upgrade to fill the labels, cost and buy button, and then destroys the
 * temporary unit. A null upgrade gives the no-upgrade layout. Hide and Flip scale the card, and
 * PurchaseComplete swaps the buy button for a "got it" sprite.
 */
using UnityEngine;
using System.Collections;

public class UpgradeScreen_InfoPanel_Unit : MonoBehaviour {

    public void Show(GameSaveContainer gameSaveContainer, GroundUnitType groundUnitType, Upgrades.Upgrade upgrade, bool immediate)
    {
        StartCoroutine(_Show(gameSaveContainer, groundUnitType, upgrade, immediate));
    }

    /// <summary>
    /// Runs as a coroutine so that it can yield one frame between initializing the unit and reading
    /// the unit's animation.
    /// </summary>
    IEnumerator _Show(GameSaveContainer gameSaveContainer, GroundUnitType groundUnitType, Upgrades.Upgrade upgrade, bool immediate)
    {
        Debug.Log("Showing info panel for unit " + groundUnitType);
        Debug.Log("Got upgrade " + ((upgrade == null) ? "null" : upgrade.IDTag));
        
        if (upgrade != null)
        {
            // Shows the new banner once and clears the flag, so the next Show of the same upgrade
            // hides it. A null upgrade leaves the banner unchanged.
            if (gameSaveContainer.ActiveSave().GetNewUpgradeCardFlag(upgrade.IDTag))
            {
                NewBannerSprite.alpha = 1;
                gameSaveContainer.ActiveSave().ClearNewUpgradeCardFlag(upgrade.IDTag);
            }
            else
            {
                NewBannerSprite.alpha = 0;
            }
        }

        transform.localScale = Vector3.one;

        // Restores the buy button's scale, which PurchaseComplete sets to zero, and hides the "got
        // it" sprite left from an earlier purchase.
        TweenScale.Begin(ImageButton.gameObject, 0.25f, Vector3.one);
        GotItSprite.alpha = 0;

        // With GroundUnitType.None nothing below runs, so the labels and sprite keep whatever an
        // earlier Show wrote.
        if (groundUnitType != GroundUnitType.None)
        {
            GameObject go;
            if (groundUnitType == GroundUnitType.Player)
            {
                go = (GameObject)GameObject.Instantiate(Resources.Load("Units/Player"));
            }
            else
            {
                // Other types load a prefab named from the enum value; for example, Knight loads
                // Units/FriendKnight.
                go = (GameObject)GameObject.Instantiate(Resources.Load("Units/Friend" + groundUnitType));
            }
            GroundUnit gu = go.GetComponent<GroundUnit>();

            // The unit is built only to read stats and animation from, and it is destroyed at the
            // end of this block.
            gu.InitializeDefinition(0, LevelAtmosphere.None, LevelSetting.Day, gameSaveContainer);
            // Waits one frame after initialization before the unit's sprite animation is read.
            yield return 0;
            tk2dSpriteAnimation anim = gu.sprite.anim;
            UnitSprite.anim = anim;

            // Plays the walk clip from the copied animation library on the card's sprite.
            UnitSprite.Play("walk");
            

            TitleLabel.text = NameHelper.FriendGroundUnitDisplayName(gu.GroundUnitType);

            // Sets the card sprite's height per unit type, keeping x and z. For example,
            // HeavyCalvary sits at y = 100 and Healer at 30; types not listed keep their previous
            // height.
            if (groundUnitType == GroundUnitType.Peon)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 40, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Knight)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 40, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.HeavyKnight)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 60, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Grenadier)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 60, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Gunner)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 75, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Healer)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 30, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Pikeman)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 40, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Calvary)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 75, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.HeavyCalvary)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 100, UnitSprite.transform.localPosition.z);
            else if (groundUnitType == GroundUnitType.Player)
                UnitSprite.transform.localPosition = new Vector3(UnitSprite.transform.localPosition.x, 60, UnitSprite.transform.localPosition.z);

            // Start and finish labels begin with the same current values. The finish labels are
            // raised below when a matching upgrade exists.
            RightLabel.text = string.Empty + gameSaveContainer.ActiveSave().GetGroundUnitLevel(groundUnitType);
            HealthLabelStart.text = string.Empty + gu.Health;
            HealthLabelFinish.text = string.Empty + gu.Health;

            // Healers show heal effect with the heal icon in the damage slot. All other units show
            // damage with the attack icon.
            if (groundUnitType == GroundUnitType.Healer)
            {
                DamageLabelStart.text = string.Empty + gu.HealEffect;
                DamageLabelFinish.text = string.Empty + gu.HealEffect;
                DamageSprite.spriteName = "UpgradeScreen_HealEffect";
            }
            else
            {
                DamageLabelStart.text = string.Empty + gu.Damage;
                DamageLabelFinish.text = string.Empty + gu.Damage;
                DamageSprite.spriteName = "UpgradeScreen_Attack";
            }

            if (upgrade != null)
            {
                CostLabel.alpha = 1;
                BuyLabel.alpha = 1;
                LeftLabel.alpha = 1;
                RightLabel.alpha = 1;
                HealthLabelStart.alpha = 1;
                HealthLabelFinish.alpha = 1;
                DamageLabelStart.alpha = 1;
                DamageLabelFinish.alpha = 1;
                foreach (UISprite spr in ArrowSprites)
                    spr.alpha = 1;
                HealthSprite.alpha = 1;
                DamageSprite.alpha = 1;
                MarbleSprite.alpha = 1;

                // In the upgrade layout the finish labels sit at x = 53 and x = -101; the
                // no-upgrade layout below moves them to 40 and -140.
                HealthLabelFinish.transform.localPosition = new Vector3(53, HealthLabelStart.transform.localPosition.y, HealthLabelStart.transform.localPosition.z);
                DamageLabelFinish.transform.localPosition = new Vector3(-101, DamageLabelStart.transform.localPosition.y, DamageLabelStart.transform.localPosition.z);

                // Reactivates the buy button that the no-upgrade layout deactivates.
                ImageButton.gameObject.SetActiveRecursively(true);
                NoUpgradeLabel.text = string.Empty;

                LeftLabel.text = upgrade.Detail0;
                RightLabel.text = upgrade.Detail1;

                GroundUnit._Upgrade unitUpgrade = null;
                // Picks the unit upgrade with the same IDTag, or the last one if several match. If
                // none matches, the finish labels keep the current values.
                foreach (GroundUnit._Upgrade up in gu.Upgrades)
                {
                    if (up.IDTag == upgrade.IDTag)
                        unitUpgrade = up;
                }

                if (unitUpgrade != null)
                {
                    // Finish values add the upgrade's bonus to the current stat; for example,
                    // damage 12 with a +3 upgrade shows 15. Healers add HealEffect instead of
                    // Damage.
                    HealthLabelFinish.text = string.Empty + (gu.Health + unitUpgrade.Health);
                    if (groundUnitType == GroundUnitType.Healer)
                    {
                        DamageLabelFinish.text = string.Empty + (gu.HealEffect + unitUpgrade.HealEffect);
                    }
                    else
                    {
                        DamageLabelFinish.text = string.Empty + (gu.Damage + unitUpgrade.Damage);
                    }
                }

                // Marble cost takes precedence over mega marble cost, which takes precedence over
                // an IAP cost. Each one sets its own icon, button sprites and cost text.
                if (upgrade.MarbleCost > 0)
                {
                    CostLabel.text = string.Empty + upgrade.MarbleCost;
                    MarbleSprite.spriteName = "marble_icon";
                    MarbleSprite.MakePixelPerfect();
                    ImageButton.normalSprite = "UpgradeScreen_LevelBox_btn_upgrade_blue";
                    ImageButton.hoverSprite = "UpgradeScreen_LevelBox_btn_upgrade_blue";
                    ImageButton.pressedSprite = "UpgradeScreen_LevelBox_btn_upgrade_blue";
                    ImageButtonBackground.spriteName = "UpgradeScreen_LevelBox_btn_upgrade_blue";
                    BuyLabel.text = "Buy upgrade!";

                    // The cost turns red when the active save cannot pay it; for example, 40
                    // marbles against a price of 50.
                    if (gameSaveContainer.ActiveSave().Marbles >= upgrade.MarbleCost)
                        CostLabel.color = new Color(1, 1, 1, 1);
                    else
                        CostLabel.color = new Color(1, 0, 0, 1);
                }
                else if (upgrade.MegaMarbleCost > 0)
                {
                    CostLabel.text = string.Empty + upgrade.MegaMarbleCost;
                    MarbleSprite.spriteName = "megamarble_icon";
                    MarbleSprite.MakePixelPerfect();
                    // Mega marble upgrades use the gold ability-box button, unlike the blue
                    // level-box button used for marbles.
                    ImageButton.normalSprite = "UpgradeScreen_AbilityBox_btn_upgrade_gold";
                    ImageButton.hoverSprite = "UpgradeScreen_AbilityBox_btn_upgrade_gold";
                    ImageButton.pressedSprite = "UpgradeScreen_AbilityBox_btn_upgrade_gold";
                    ImageButtonBackground.spriteName = "UpgradeScreen_AbilityBox_btn_upgrade_gold";
                    BuyLabel.text = "Buy upgrade!";

                    if (gameSaveContainer.ActiveSave().MegaMarbles >= upgrade.MegaMarbleCost)
                        CostLabel.color = new Color(1, 1, 1, 1);
                    else
                        CostLabel.color = new Color(1, 0, 0, 1);
                }
                else if (upgrade.IAPCost != string.Empty)
                {
                    // The IAP case hides the currency icon and uses the gray button sprites.
                    CostLabel.text = string.Empty + upgrade.MegaMarbleCost;
                    MarbleSprite.spriteName = "cash_icon";
                    MarbleSprite.MakePixelPerfect();
                    MarbleSprite.alpha = 0f;
                    ImageButton.normalSprite = "UpgradeScreen_LevelBox_btn_upgrade_gray";
                    ImageButton.hoverSprite = "UpgradeScreen_LevelBox_btn_upgrade_gray";
                    ImageButton.pressedSprite = "UpgradeScreen_LevelBox_btn_upgrade_gray";
                    ImageButtonBackground.spriteName = "UpgradeScreen_LevelBox_btn_upgrade_gray";
                    BuyLabel.text = "Buy upgrade!";
                }
                
                Debug.Log("UpgradeID is " + upgrade.IDTag);
                // Hands this upgrade's IDTag to the buy button's handler.
                ButtonHandler.UpgradeID = upgrade.IDTag;
            }
            else
            {
                // The no-upgrade layout hides the cost, buy text, start labels, arrows and
                // currency icon, leaving only the level and the finish values.
                CostLabel.alpha = 0;
                BuyLabel.alpha = 0;
                LeftLabel.alpha = 0;
                RightLabel.alpha = 1;
                HealthLabelStart.alpha = 0;
                DamageLabelStart.alpha = 0;
                foreach (UISprite spr in ArrowSprites)
                    spr.alpha = 0;

                MarbleSprite.alpha = 0;

                HealthLabelFinish.text = string.Empty + gu.Health;
                // Shows the current stat only: heal effect for a healer, damage for any other
                // unit.
                DamageLabelFinish.text = string.Empty + (groundUnitType == GroundUnitType.Healer ? gu.HealEffect : gu.Damage);
                HealthLabelFinish.transform.localPosition = new Vector3(40, HealthLabelStart.transform.localPosition.y, HealthLabelStart.transform.localPosition.z);
                DamageLabelFinish.transform.localPosition = new Vector3(-140, DamageLabelStart.transform.localPosition.y, DamageLabelStart.transform.localPosition.z);
                // Deactivating the button object takes the buy button off the no-upgrade card.
                ImageButton.gameObject.SetActiveRecursively(false);

                if (gu.GroundUnitType == GroundUnitType.Player)
                    NoUpgradeLabel.text = "MAXED OUT";
                else
                    NoUpgradeLabel.text = "MAXED OUT";
                NoUpgradeLabel.alpha = 0;
            }

            Destroy(go);
        }
    }

    public void Hide()
    {
        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// This gets called when an upgrade has been purchased
    /// </summary>
    /// <param name="delay">bool to indicate whether or not we should hold up</param>
    public void PurchaseComplete(bool delay)
    {
        StartCoroutine(_PurchaseComplete(delay));
    }

    IEnumerator _PurchaseComplete(bool delay)
    {
        Vector3 pos = transform.localPosition + explosionParticleSystemPosition;

        AudioController.Play("BuyUpgrade");
        
        // The "got it" sprite starts transparent at three times its size, then tweens back to its
        // saved size at full alpha in 0.15 s, while the buy button drops to zero scale.
        GotItSprite.alpha = 0;
        Vector3 GotItSpriteScale = GotItSprite.transform.localScale;
        GotItSprite.transform.localScale = 3 * GotItSprite.transform.localScale;
        ImageButton.transform.localScale = Vector3.zero;
        TweenAlpha.Begin(GotItSprite.gameObject, 0.15f, 1);
        TweenScale.Begin(GotItSprite.gameObject, 0.15f, GotItSpriteScale);

        yield return 0;
    }

    public void Flip()
    {
        // Tweens the x scale to zero over 0.25 s; Show sets the scale back to one.
        TweenScale.Begin(gameObject, 0.25f, new Vector3(0, 1, 1));
    }

    public UILabel TitleLabel;
    public UILabel LeftLabel;
    public UILabel RightLabel;
    public UILabel HealthLabelStart;
    public UILabel HealthLabelFinish;
    public UILabel DamageLabelStart;
    public UILabel DamageLabelFinish;
    public UISprite HealthSprite;
    public UISprite DamageSprite;
    public UISprite[] ArrowSprites;
    public UIImageButton ImageButton;
    public UISprite ImageButtonBackground;
    public UpgradeScreen_LevelUpgradeButtonHandler ButtonHandler;
    public tk2dAnimatedSprite UnitSprite;
    public UILabel CostLabel;
    public UILabel BuyLabel;
    public UISprite MarbleSprite;
    public UISprite GotItSprite;
    public UILabel NoUpgradeLabel;
    public UISprite NewBannerSprite;
    public ParticleSystem explosionParticleSystem;
    public Vector3 explosionParticleSystemPosition;
}
