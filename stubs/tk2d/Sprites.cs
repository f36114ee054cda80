// Stand-in for 2D Toolkit 1.x sprites: tk2dBaseSprite, tk2dSprite, tk2dAnimatedSprite and the animation library.
using System;
using UnityEngine;

/// <summary>Base of the tk2d sprites: holds colour and scale.</summary>
[Placeholder]
public class tk2dBaseSprite : MonoBehaviour
{
    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

    public Vector3 scale { get; set; } = new Vector3(1f, 1f, 1f);
}

/// <summary>A static sprite.</summary>
[Placeholder]
public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>
/// A sprite playing clips by name. A clip found in the anim library has its index as id and its time
/// advances each frame (unless g_paused), a Once clip stopping at its last frame. A name with no clip in
/// the library is just recorded: while it plays, it has the id just past the library's clips.
/// </summary>
[Placeholder]
public class tk2dAnimatedSprite : tk2dSprite
{
    /// <summary>Pauses every animated sprite.</summary>
    public static bool g_paused;

    public tk2dSpriteAnimation anim;

    string mClipName;
    float mClipTime;
    bool mPlaying;

    /// <summary>The id of the playing clip, -1 before any Play.</summary>
    public int clipId
    {
        get { return mClipName == null ? -1 : GetClipIdByName(mClipName); }
    }

    public int GetClipIdByName(string name)
    {
        int count = anim != null && anim.clips != null ? anim.clips.Length : 0;
        for (int i = 0; i < count; i++)
        {
            if (anim.clips[i] != null && anim.clips[i].name == name)
            {
                return i;
            }
        }
        return name != null && name == mClipName ? count : -1;
    }

    public void Play(string name)
    {
        mClipName = name;
        mClipTime = 0f;
        mPlaying = true;
    }

    void Update()
    {
        if (g_paused || !mPlaying)
        {
            return;
        }
        int id = clipId;
        if (anim == null || anim.clips == null || id >= anim.clips.Length)
        {
            return;
        }
        tk2dSpriteAnimationClip clip = anim.clips[id];
        mClipTime += Time.deltaTime;
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && mClipTime * clip.fps >= clip.frameCount)
        {
            mPlaying = false;
        }
    }
}

/// <summary>An animation library: the clips a tk2dAnimatedSprite can play.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips;
}

/// <summary>One clip: its name, frame rate, number of frames and whether it loops.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop, Once }

    public string name;

    public float fps = 30f;

    public int frameCount = 1;

    public WrapMode wrapMode = WrapMode.Loop;
}
