/*
 * Fills a plain card on the upgrade screen with a title, description and picture. Show and Hide
 * scale it to one or zero, and Flip collapses it horizontally.
 */
using UnityEngine;

public class UpgradeScreen_InfoPanel_Generic : MonoBehaviour {

    public void Show(string title, string description, string spriteName, bool immediate)
    {
        transform.localScale = Vector3.one;

        TitleLabel.text = title;
        DescriptionLabel.text = description;
        Sprite.spriteName = spriteName;

        // The perks image sits at (-71, 26) and every other image at (-29.5, 10), keeping z.
        // MakePixelPerfect then sizes it to the new sprite.
        if (spriteName == "UpgradeScreen_Perks")
        {
            Sprite.transform.localPosition = new Vector3(-71.0f, 26.0f, Sprite.transform.localPosition.z);
        }
        else
        {
            Sprite.transform.localPosition = new Vector3(-29.5f, 10.0f, Sprite.transform.localPosition.z);
        }
        Sprite.MakePixelPerfect();
    }

    public void Hide()
    {
        transform.localScale = Vector3.zero;
    }

    public void Flip()
    {
        TweenScale.Begin(gameObject, 0.25f, new Vector3(0, 1, 1));
    }

    public UILabel TitleLabel;
    public UILabel DescriptionLabel;
    public UISprite Sprite;
}
