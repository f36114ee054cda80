/*
 * Serializable glyph data: quad offsets, UVs, flip flag, gradient UVs and advance, plus kerning
 * amounts for the character pair c0, c1.
 */
using UnityEngine;

[System.Serializable]
public class tk2dFontChar {
    public Vector3 p0, p1;  // offsets
    public Vector3 uv0, uv1;  // uv coordinates
    public bool flipped = false;
    public Vector2[] gradientUv;
    public float advance;
}

[System.Serializable]
public class tk2dFontKerning {
    public int c0, c1;
    public float amount;
}
