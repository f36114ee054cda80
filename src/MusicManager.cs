/*
 * Plays one music track at a time from prefabs under Resources/Music and crossfades between
 * tracks. A new request while a track is playing lowers the target to zero; Update fades the
 * current track down at fadeRate per second, destroys it at zero, then starts the queued track at
 * zero volume and fades it up to maxVolume. All state is static, so it is shared by every
 * instance, and Instance creates a GameObject with this component on first access. Muting is
 * stored in PlayerPrefs and is applied by setting maxVolume to a tiny positive value.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{

    private static AudioSource currentSong;
    /// <summary>
    /// Update moves the current track's volume toward this value every frame; a value of 0 means
    /// fade out and switch to nextSong.
    /// </summary>
    private static float targetVolume = 0f;
    static float maxVolume = 0.5f;
    /// <summary>
    /// An empty string means no track is queued.
    /// </summary>
    static string nextSong = string.Empty;
    /// <summary>
    /// Measured in volume per second. Example: at 1, fading from 0.5 down to 0 takes half a second.
    /// </summary>
    static float fadeRate = 1f;

    static MusicManager instance;
    /// <summary>
    /// Creates the MusicManager GameObject on first access when no instance has been stored yet.
    /// </summary>
    public static MusicManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject g = new GameObject();
                instance = g.AddComponent<MusicManager>();
                g.name = "MusicManager";
            }
            return instance;
        }
    }

    /// <summary>
    /// Null until first read; the getter then caches the "music_muted" value from PlayerPrefs.
    /// </summary>
    static bool? _muted;
    public static bool Muted
    {
        get
        {
            if (!_muted.HasValue)
                _muted = PlayerPrefs.GetInt("music_muted", 0) == 1;

            return _muted.Value;
        }
        set
        {
            // Saves the flag and applies it at once. While muted, maxVolume becomes 0.0001 instead
            // of 0, so Update never drives the track to zero and destroys it.
            PlayerPrefs.SetInt("music_muted", value ? 1 : 0);
            _muted = value;

            if (_muted == true)
            {
                Instance.SetMaxVolumeImmediate(0.0001f);
            }
            else
            {
                Instance.SetMaxVolumeImmediate(1f);
            }
        }
    }

    /// <summary>
    /// With no current track, this loads the prefab and starts it, capped at maxVolume. Otherwise
    /// the name is queued and the target drops to 0, and Update performs the switch. A second call
    /// during the fade replaces the queued name.
    /// </summary>
    public void Play(string song)
    {
        if (currentSong == null)
        {
            GameObject sound = (GameObject)Instantiate(Resources.Load("Music/" + song));
            if (sound != null)
            {
                currentSong = sound.GetComponent<AudioSource>();
                // The track object outlives scene loads, so music carries on across scene changes.
                DontDestroyOnLoad(currentSong.gameObject);
                targetVolume = MusicManager.maxVolume;
                if (currentSong.volume > MusicManager.maxVolume)
                {
                    currentSong.volume = MusicManager.maxVolume;
                }
                currentSong.Play();
            }
        }
        else
        {
            nextSong = song;
            targetVolume = 0f;
        }
    }

    /// <summary>
    /// Sets the volume directly. Update then moves it back toward targetVolume at fadeRate.
    /// </summary>
    public void SetVolume(float volume)
    {
        if (MusicManager.currentSong != null)
        {
            MusicManager.currentSong.volume = volume;
        }
    }

    /// <summary>
    /// Stores the new maximum and, if a track is playing at a different volume, makes that maximum
    /// the fade target so Update eases toward it.
    /// </summary>
    public void SetMaxVolume(float volume)
    {
        if (MusicManager.maxVolume > 1.0f)
        {
            MusicManager.maxVolume = 1.0f;
        }
        if (MusicManager.maxVolume < 0.0f)
        {
            MusicManager.maxVolume = 0.0f;
        }
        MusicManager.maxVolume = volume;
        if (MusicManager.currentSong != null && MusicManager.currentSong.volume != MusicManager.maxVolume)
        {
            MusicManager.targetVolume = MusicManager.maxVolume;
        }
    }

    /// <summary>
    /// Same as SetMaxVolume, but also sets the track's volume right away, with no fade.
    /// </summary>
    public void SetMaxVolumeImmediate(float volume)
    {
        if (MusicManager.maxVolume > 1.0f)
        {
            MusicManager.maxVolume = 1.0f;
        }
        if (MusicManager.maxVolume < 0.0f)
        {
            MusicManager.maxVolume = 0.0f;
        }
        MusicManager.maxVolume = volume;
        if (MusicManager.currentSong != null && MusicManager.currentSong.volume != MusicManager.maxVolume)
        {
            MusicManager.targetVolume = MusicManager.maxVolume;
            MusicManager.currentSong.volume = MusicManager.maxVolume;
        }
    }

    /// <summary>
    /// Reads the mute preference directly to set the starting maxVolume; it does not fill the
    /// _muted cache.
    /// </summary>
    void Start()
    {        
        if (PlayerPrefs.GetInt("music_muted", 0) == 1) {
            MusicManager.maxVolume = 0.0001f;
        }
        else {
            MusicManager.maxVolume = 1.0f;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Example of a fade-out: at volume 0.5, a fadeRate of 1 and 0.02 s frames, each frame
        // subtracts 0.02, so the volume reaches 0 after 25 frames.
        float deltaTime = Time.deltaTime;

        if (MusicManager.currentSong != null)
        {
            // Fading up is capped both at 1 and at maxVolume.
            if (MusicManager.currentSong.volume < MusicManager.targetVolume)
            {
                float newVolume = MusicManager.currentSong.volume + MusicManager.fadeRate * deltaTime;
                if (newVolume > 1.0f)
                {
                    newVolume = 1.0f;
                }
                if (newVolume > MusicManager.maxVolume)
                {
                    newVolume = MusicManager.maxVolume;
                }
                MusicManager.currentSong.volume = newVolume;
            }
            else if (MusicManager.currentSong.volume > MusicManager.targetVolume)
            {
                float newVolume = MusicManager.currentSong.volume - MusicManager.fadeRate * deltaTime;
                if (newVolume < 0.0f)
                {
                    newVolume = 0.0f;
                }
                MusicManager.currentSong.volume = newVolume;
                // On reaching zero, the track is destroyed. If a name is queued, that track starts
                // at volume 0 with its target set to maxVolume, so the next frames fade it in.
                if (MusicManager.currentSong.volume <= 0.0f)
                {
                    Destroy(MusicManager.currentSong.gameObject);
                    MusicManager.currentSong = null;
                    if (MusicManager.nextSong != string.Empty)
                    {
                        GameObject sound = (GameObject)Instantiate(Resources.Load("Music/" + MusicManager.nextSong));
                        if (sound != null)
                        {
                            MusicManager.currentSong = sound.GetComponent<AudioSource>();
                            if (MusicManager.currentSong != null)
                            {
                                MusicManager.currentSong.volume = 0.0f;
                                DontDestroyOnLoad(MusicManager.currentSong.gameObject);
                                MusicManager.currentSong.Play();
                                MusicManager.targetVolume = MusicManager.maxVolume;
                            }
                        }
                        // The queue is cleared even if the prefab failed to instantiate.
                        MusicManager.nextSong = string.Empty;
                    }
                }
            }
        }
    }

}
