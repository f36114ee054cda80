// Stand-in for the ClockStone Audio Toolkit's AudioController: records and logs what plays at what volume.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays nothing audible: each Play ("SFX" category) or PlayMusic ("Music" category) is added to Played
/// with the volume it would play at (the call's volume times the category volume) and logged, e.g.
/// "AudioController: Play Click (SFX volume 1)". Category volumes start at 1.
/// </summary>
public static class AudioController
{
    /// <summary>One played audio ID, the category whose volume applied, and the resulting volume.</summary>
    public sealed class PlayRecord
    {
        public string Id;
        public string Category;
        public float Volume;
    }

    /// <summary>What played, in order (for hosts and tests, which may clear it).</summary>
    public static readonly List<PlayRecord> Played = new List<PlayRecord>();

    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static void Play(string audioID)
    {
        Record("Play", audioID, "SFX", 1f);
    }

    public static void Play(string audioID, float volume, float delay = 0, float startTime = 0)
    {
        Record("Play", audioID, "SFX", volume);
    }

    public static void PlayMusic(string audioID)
    {
        Record("PlayMusic", audioID, "Music", 1f);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
        Debug.Log("AudioController: SetCategoryVolume " + name + " " + Format(volume));
    }

    static void Record(string call, string id, string category, float volume)
    {
        float categoryVolume;
        if (!categoryVolumes.TryGetValue(category, out categoryVolume))
        {
            categoryVolume = 1f;
        }
        PlayRecord record = new PlayRecord { Id = id, Category = category, Volume = volume * categoryVolume };
        Played.Add(record);
        Debug.Log("AudioController: " + call + " " + id + " (" + category + " volume " + Format(record.Volume) + ")");
    }

    static string Format(float value)
    {
        return value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
