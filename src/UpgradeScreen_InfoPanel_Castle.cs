/*
 * Fills the treehouse card on the upgrade screen for one upgrade, or for the no-upgrade state when
 * the upgrade is null. Show loads a temporary friend castle prefab to read its health and upgrade
 * list. It then fills the labels, cost, currency icon and buy button, passes the upgrade's IDTag
 * to the button handler, and destroys the temporary castle. Show and Hide work by scaling the
 * panel to one or zero, Flip squashes it horizontally, and PurchaseComplete replaces the buy
 * button with a "got it" sprite that scales in.
 */
using UnityEngine;
using System.Collections;

public class UpgradeScreen_InfoPanel_Castle : MonoBehaviour {

    /// <summary>
    /// Assigns the layer to this transform and, by recursion, to every descendant.
    /// </summary>
    public static void SetLayer(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            SetLayer(child, layer);
        }
    }

    public void Show(GameSaveContainer gameSaveContainer, Upgrades.Upgrade upgrade, bool immediate)
    {
        transform.localScale = Vector3.one;
        TitleLabel.text = "TREEHOUSE";

        if (upgrade != null)
        {
            // The new banner shows only on the first Show after the flag is set, because the flag
            // is cleared right away. With a null upgrade the banner is left as it was.
            if (gameSaveContainer.ActiveSave().GetNewUpgradeCardFlag(upgrade.IDTag ))
            {
                NewBannerSprite.alpha = 1;
                gameSaveContainer.ActiveSave().ClearNewUpgradeCardFlag(upgrade.IDTag);
            }
            else
            {
                NewBannerSprite.alpha = 0;
            }
        }

        // The castle object exists only to read stats from, and it is destroyed at the end of
        // Show.
        GameObject castleGO = (GameObject)GameObject.Instantiate(Resources.Load("Castle/FriendCastle"));
        Castle friendCastle = castleGO.GetComponent<Castle>();

        friendCastle.Initialize(0, gameSaveContainer);
        HealthLabelStart.text = string.Empty + friendCastle.Health;

        TweenScale.Begin(ImageButton.gameObject, 0.25f, Vector3.one);
        GotItSprite.alpha = 0;

        if (upgrade != null)
        {
            // The card shows the current castle level's tower image; for example, level 2 gives
            // UpgradeScreen_Tower2.
            CastleSprite.spriteName = "UpgradeScreen_Tower" + gameSaveContainer.ActiveSave().GetCastleLevel();

            CostLabel.alpha = 1;
            BuyLabel.alpha = 1;
            LeftLabel.alpha = 1;
            RightLabel.alpha = 1;
            HealthLabelStart.alpha = 1;
            HealthLabelFinish.alpha = 1;
            MarbleSprite.alpha = 1;

            ImageButton.gameObject.SetActiveRecursively(true);
            
            foreach (UISprite sprite in ArrowSprites)
                sprite.alpha = 1;
            HealthSprite.alpha = 1;

            LeftLabel.text = upgrade.Detail0;
            RightLabel.text = upgrade.Detail1;

            NoUpgradeLabel.text = string.Empty;

            Castle._Upgrade castleUpgrade = null;
            // Finds the castle upgrade with the same IDTag, and the last match wins. If none
            // matches, HealthLabelFinish keeps its previous text.
            foreach (Castle._Upgrade upgradeItem in friendCastle.Upgrades)
            {
                if (upgradeItem.IDTag == upgrade.IDTag)
                    castleUpgrade = upgradeItem;
            }

            if (castleUpgrade != null)
            {
                // Shows health after the upgrade; for example, 100 now plus 25 from the upgrade
                // displays 125.
                HealthLabelFinish.text = string.Empty + (friendCastle.Health + castleUpgrade.Health);
            }

            // Marble cost is checked first, then mega marble cost, then IAP cost. The first one
            // that is positive or non-empty sets the icon, button colour and cost text.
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

                // The cost turns red when the active save holds fewer marbles than the price.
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
                ImageButton.normalSprite = "UpgradeScreen_LevelBox_btn_upgrade_gold";
                ImageButton.hoverSprite = "UpgradeScreen_LevelBox_btn_upgrade_gold";
                ImageButton.pressedSprite = "UpgradeScreen_LevelBox_btn_upgrade_gold";
                ImageButtonBackground.spriteName = "UpgradeScreen_LevelBox_btn_upgrade_gold";
                BuyLabel.text = "Buy upgrade!";

                if (gameSaveContainer.ActiveSave().MegaMarbles >= upgrade.MegaMarbleCost)
                    CostLabel.color = new Color(1, 1, 1, 1);
                else
                    CostLabel.color = new Color(1, 0, 0, 1);
            }
            else if (upgrade.IAPCost != string.Empty)
            {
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
            ButtonHandler.UpgradeID = upgrade.IDTag;
        }
        else
        {
            // With no upgrade, the tower image is one below the reported level (for example, level
            // 4 gives UpgradeScreen_Tower3), and the right label shows the level itself.
            CastleSprite.spriteName = "UpgradeScreen_Tower" + (gameSaveContainer.ActiveSave().GetCastleLevel() - 1);
            
            CostLabel.alpha = 0;
            BuyLabel.alpha = 0;
            LeftLabel.alpha = 0;
            RightLabel.text = string.Empty + gameSaveContainer.ActiveSave().GetCastleLevel();
            RightLabel.alpha = 1;
            HealthLabelStart.alpha = 0;
            HealthLabelFinish.alpha = 1;
            HealthLabelFinish.text = string.Empty + friendCastle.Health;
            // Moves the finish health label to x = 34 on the start label's row, because the start
            // label and arrows are hidden in this layout.
            HealthLabelFinish.transform.localPosition = new Vector3(34, HealthLabelStart.transform.localPosition.y, HealthLabelStart.transform.localPosition.z);
            // Deactivating the button object takes the buy button off the no-upgrade card.
            ImageButton.gameObject.SetActiveRecursively(false);
            NoUpgradeLabel.text = "MAXED OUT";
            NoUpgradeLabel.alpha = 0;

            foreach (UISprite sprite in ArrowSprites)
                sprite.alpha = 0;

            MarbleSprite.alpha = 0;
        }

        Destroy(castleGO);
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
        
        GotItSprite.alpha = 0;
        Vector3 GotItSpriteScale = GotItSprite.transform.localScale;
        // The sprite starts transparent at three times its size, then tweens back to its saved
        // scale at full alpha over 0.25 s, while the buy button is collapsed to zero scale.
        GotItSprite.transform.localScale = 3 * GotItSprite.transform.localScale;
        ImageButton.transform.localScale = Vector3.zero;
        TweenAlpha.Begin(GotItSprite.gameObject, 0.25f, 1);
        TweenScale.Begin(GotItSprite.gameObject, 0.25f, GotItSpriteScale);

        yield return 0;
    }

    public void Flip()
    {
        // Tweens the x scale to zero over 0.25 s, collapsing the card horizontally; a later Show
        // restores scale one.
        TweenScale.Begin(gameObject, 0.25f, new Vector3(0, 1, 1));
    }

    public UILabel TitleLabel;
    public UILabel LeftLabel;
    public UILabel RightLabel;
    public UILabel HealthLabelStart;
    public UILabel HealthLabelFinish;
    public UISprite HealthSprite;
    public UISprite[] ArrowSprites;
    public UIImageButton ImageButton;
    public UISprite ImageButtonBackground;
    public UpgradeScreen_LevelUpgradeButtonHandler ButtonHandler;
    public UILabel CostLabel;
    public UILabel BuyLabel;
    public UISprite MarbleSprite;
    public UISprite GotItSprite;
    public UISprite CastleSprite;
    public UILabel NoUpgradeLabel;
    public UISprite NewBannerSprite;
    public ParticleSystem explosionParticleSystem;
    public Vector3 explosionParticleSystemPosition;
}
