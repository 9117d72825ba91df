/*
 * Plays the game's sounds and music and is kept across scenes, one only. Clips are found by name;
 * loopedClips are sounds that play until stopped. World and UI sounds play at PlayerData's Sound
 * volume, the music at its Music volume.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager2 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance to wake; any later one destroys its own object and leaves
    /// main unchanged.
    /// </summary>
    public static AudioManager2 main;

    public List<AudioClip> clips = new List<AudioClip>();
    public List<AudioClip> loopedClips = new List<AudioClip>();
    public List<AudioClip> musicTracks = new List<AudioClip>();
    public AudioSource musicSource;

    /// <summary>
    /// Stays 0.5 until UpdateVolumeSettings runs; each new sound starts at this value.
    /// </summary>
    private float soundVolume = 0.5f;
    /// <summary>
    /// Sounds still alive; a destroyed AudioTemplate compares equal to null in Unity, so RemoveAll
    /// drops the ones that ended.
    /// </summary>
    private List<AudioTemplate> sounds = new List<AudioTemplate>();
    private int musicTrack;

    private void Awake()
    {
        if (main != null && main != this)
        {
            Destroy(gameObject);
            return;
        }
        main = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // With no tracks, Start leaves musicSource alone; otherwise it starts musicTracks[0]
        // looping.
        if (musicTracks.Count > 0)
        {
            musicSource.clip = musicTracks[musicTrack];
            musicSource.loop = true;
            musicSource.Play();
        }
    }

    public AudioTemplate PlayAudioInWorld(string id, AudioType type, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject("audio_" + id);
        go.transform.position = position;
        // Without a parent, the sound hangs under this manager, which is kept across scenes; with
        // one, it goes when that parent is destroyed.
        go.transform.SetParent(parent != null ? parent : transform);
        AudioTemplate sound = go.AddComponent<AudioTemplate>();
        sound.source = go.AddComponent<AudioSource>();
        // A name in loopedClips wins over the same name in clips and makes the sound loop. A name
        // in neither gives a null clip, which plays nothing, so the template destroys itself on
        // its next Update.
        AudioClip looped = loopedClips.Find(c => c.name == id);
        sound.Play(looped != null ? looped : clips.Find(c => c.name == id), type, soundVolume, looped != null);
        sounds.RemoveAll(s => s == null);
        sounds.Add(sound);
        return sound;
    }

    public void PlayAudio(string id, AudioType type)
    {
        PlayAudioInWorld(id, type, transform.position);
    }

    public static void PlayClick()
    {
        if (main != null)
        {
            main.PlayAudio("click", AudioType.UI);
        }
    }

    public void UpdateVolumeSettings()
    {
        if (PlayerData.Instance != null)
        {
            UpdateVolumeSettings(PlayerData.Instance.Sound, PlayerData.Instance.Music);
        }
    }

    public void UpdateVolumeSettings(float sound, float music)
    {
        soundVolume = sound;
        musicSource.volume = music;
        sounds.RemoveAll(s => s == null);
        foreach (AudioTemplate s in sounds)
        {
            s.source.volume = sound;
        }
    }

    public void NextMusicTrack(bool clickSound)
    {
        if (clickSound)
        {
            PlayClick();
        }
        // Needs a non-empty musicTracks; with 3 tracks, index 2 wraps to 0.
        musicTrack = (musicTrack + 1) % musicTracks.Count;
        musicSource.clip = musicTracks[musicTrack];
        musicSource.Play();
    }
}
