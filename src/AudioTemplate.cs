/*
 * One playing sound, made by AudioManager2. A sound that is not looped removes itself when its clip
 * has played; a paused one waits.
 */
using UnityEngine;

public class AudioTemplate : MonoBehaviour
{
    public AudioSource source;
    public AudioType type;

    private bool paused;

    public void Play(AudioClip clip, AudioType _type, float volume, bool loop)
    {
        type = _type;
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void Pause()
    {
        paused = true;
        source.Pause();
    }

    public void UnPause()
    {
        paused = false;
        source.UnPause();
    }

    private void Update()
    {
        if (!paused && !source.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
