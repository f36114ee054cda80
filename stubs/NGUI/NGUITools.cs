// Stand-in for NGUI 2.x NGUITools: the one helper the game calls, AddSprite.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Adds a child object under go carrying a UISprite of that atlas and sprite name, and returns the sprite.</summary>
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        GameObject child = new GameObject("Sprite");
        child.layer = go.layer;
        child.transform.parent = go.transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localScale = Vector3.one;
        UISprite sprite = child.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }
}
