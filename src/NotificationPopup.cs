/*
 * Shows a popup announcing a new perk or a new friend unit, filled from SpecialAttackType or
 * GroundUnitType and animated in and out by menuItemAnimator. Show fills the labels and sprites,
 * plays the show animation, and sets HasShown only after ShowDelay. From then on, Hide or a mouse
 * press (if ShouldHide) starts the hide coroutine. That coroutine sets HasHidden at once so it
 * runs only once, and clears IsVisible after HideDelay. IsVisible is therefore true from the start
 * of Show until the hide delay ends.
 */
using UnityEngine;
using System.Collections;

public class NotificationPopup : MonoBehaviour {
    public bool IsVisible;

    public UISprite CoreSprite;
    public UILabel NameLabel;
    public UILabel DescriptionLabel;
    public UILabel SubLabel;
    public UISprite PerkSprite;
    public tk2dAnimatedSprite UnitSprite;

    public GroundUnitType GroundUnitType = GroundUnitType.None;
    public SpecialAttackType SpecialAttackType = SpecialAttackType.None;
    public int UnlocksAfterLevel;
    public float HideDelay = 0.5f;
    public float ShowDelay = 0.5f;
    public bool ShouldHide = true;
    public bool ShouldShowSubLabel = true;
    public MenuItemAnimator menuItemAnimator;

    private bool HasHidden;
    private bool HasShown;

    public void Show()
    {
        StartCoroutine(_Show());
    }

    IEnumerator _Show()
    {
        IsVisible = true;
        if(ShouldShowSubLabel)
            SubLabel.alpha = 1f;
        else
            SubLabel.alpha = 0f;

        // A perk type takes precedence over a unit type; when both are None the perk frame is
        // shown with a transparent unit sprite and the labels keep their previous text.
        if (SpecialAttackType != SpecialAttackType.None)
        {
            CoreSprite.spriteName = "Tutorial_popup_newperk";
            UnitSprite.color = new Color(1f, 1f, 1f, 0f);
            PerkSprite.spriteName = NameHelper.SpecialAttackSpriteName(SpecialAttackType) + "_select";
            PerkSprite.MakePixelPerfect();
            PerkSprite.alpha = 1f;
            NameLabel.text = NameHelper.SpecialAttackDisplayName(SpecialAttackType);
            DescriptionLabel.text = NameHelper.SpecialAttackShortDescription(SpecialAttackType);
        }
        else if (GroundUnitType != GroundUnitType.None)
        {
            CoreSprite.spriteName = "Tutorial_popup_newfriend";
            UnitSprite.color = new Color(1f, 1f, 1f, 1f);
            PerkSprite.alpha = 0f;
            NameLabel.text = NameHelper.FriendGroundUnitDisplayName(GroundUnitType);
            DescriptionLabel.text = NameHelper.FriendGroundUnitShortDescription(GroundUnitType);

            // The friend prefab is loaded by "Units/Friend" plus the enum name and instantiated
            // only to borrow its animation library, then destroyed.
            GameObject spawn = (GameObject)Instantiate(Resources.Load("Units/Friend" + GroundUnitType));
            GroundUnit gu = spawn.GetComponent<GroundUnit>();
            tk2dSpriteAnimation anim = gu.sprite.anim;
            Destroy(spawn);
            
            UnitSprite.anim = anim;
            UnitSprite.Play("walk");
        }
        else
        {
            CoreSprite.spriteName = "Tutorial_popup_newperk";
            UnitSprite.color = new Color(1f, 1f, 1f, 0f);
        }

        menuItemAnimator.Show();

        yield return new WaitForSeconds(ShowDelay);

        HasShown = true;
        // Clearing HasHidden lets a popup that was hidden and shown again be hidden a second time.
        HasHidden = false;
    }

    public void Hide()
    {
        if (HasShown && !HasHidden)
        {
            StartCoroutine(_Hide());
        }
    }

    void Update()
    {
        if (!HasShown || HasHidden)
            return;

        if (ShouldHide && Input.GetMouseButton(0))
        {
            StartCoroutine(_Hide());
        }
    }

    IEnumerator _Hide()
    {
        // Set before the wait so neither Update nor Hide can start a second hide during the delay.
        HasHidden = true;

        menuItemAnimator.Hide();

        yield return new WaitForSeconds(HideDelay);

        IsVisible = false;
    }
}
