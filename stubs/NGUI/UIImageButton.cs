// Stand-in for NGUI 2.x UIImageButton: a button that shows its normal sprite on the UISprite it targets.
using UnityEngine;

/// <summary>
/// Holds the normal, hover and pressed sprite names; the normal one is shown on the target sprite
/// (a UISprite on this object, else the first one below it) when set and on Start.
/// </summary>
[Placeholder]
public class UIImageButton : MonoBehaviour
{
    string mNormal;

    public string hoverSprite;

    public string pressedSprite;

    public string normalSprite
    {
        get { return mNormal; }
        set
        {
            mNormal = value;
            ShowNormal();
        }
    }

    void Start()
    {
        ShowNormal();
    }

    void ShowNormal()
    {
        if (string.IsNullOrEmpty(mNormal))
        {
            return;
        }
        UISprite target = GetComponent<UISprite>();
        if (target == null)
        {
            UISprite[] below = GetComponentsInChildren<UISprite>();
            target = below.Length > 0 ? below[0] : null;
        }
        if (target != null)
        {
            target.spriteName = mNormal;
        }
    }
}
