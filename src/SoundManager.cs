/*
 * Plays sounds by type through a single scene instance. Awake creates one child AudioSource for
 * each SoundType that has a clip mapping, and the static Play looks the source up by the type's
 * integer value. Muting is stored in PlayerPrefs and checked before every play.
 */
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{

	[Serializable]
	public class SoundMapping
	{
		public SoundType type;
		public AudioClip clip;
	}

    /// <summary>
    /// Null until first read, then caches the stored setting so PlayerPrefs is read only once.
    /// </summary>
    private static bool? _muted;
    public static bool muted {
        get {
            if (_muted == null) {
                _muted = PlayerPrefs.GetInt("sound_muted", 0) == 1;
            }
            return (bool)_muted;
        }
        set {
            PlayerPrefs.SetInt("sound_muted", value ? 1 : 0);
            _muted = value;
        }
    }

	public static SoundManager instance = null;

	public SoundMapping[] sounds;

	[HideInInspector]
	public AudioSource[] audioSources;

	void Awake ()
	{
		instance = this;
		// Sized by SoundType.Count, so every SoundType value must be below Count or the indexing throws.
		audioSources = new AudioSource[(int)SoundType.Count];
		for (int i = 0; i < sounds.Length; i++) {
			// When several mappings share a type, the first one keeps the slot.
			if (audioSources [(int)sounds [i].type] == null) {
				AudioSource source = new GameObject (sounds [i].type.ToString ()).AddComponent<AudioSource> ();
				source.transform.parent = transform;
                source.clip = sounds[i].clip;
				source.playOnAwake = false;
				audioSources [(int)sounds [i].type] = source;
			}
		}
	}

	public static void Play (SoundType type)
	{
        if (muted) {
            return;
        }
		// Types with no mapping have no source and play nothing. Play needs Awake to have set
		// instance first.
		if (instance.audioSources [(int)type] != null) {
			instance.audioSources [(int)type].Play ();
		}
	}
}
