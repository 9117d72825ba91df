// Stand-in for UnityEngine's audio: AudioClip and AudioSource. Nothing sounds; Play prints one line.
using System;

namespace UnityEngine;

public class AudioClip : Object
{
    public float length { get; private set; }

    /// <summary>
    /// channels and stream are ignored here and the clip keeps no sample data, unlike Unity, whose
    /// clip reports its channels.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1;
    public bool loop;
    public float time;
    bool playing, paused;

    public bool isPlaying => playing && !paused;

    public void Play()
    {
        if (!isActiveAndEnabled)
        {
            Debug.LogWarning("Can not play a disabled audio source");
            return;
        }
        time = 0;
        paused = false;
        playing = clip != null;
        if (playing) Console.WriteLine("♪ " + clip.name);
    }

    public void Pause() => paused = playing;
    public void UnPause() => paused = false;

    public void Stop()
    {
        playing = paused = false;
        time = 0;
    }

    // Plays through the clip in real time; a clip that is not looped then stops.
    internal void Step(float deltaTime)
    {
        if (!isPlaying) return;
        if (!isActiveAndEnabled)
        {
            Stop();
            return;
        }
        time += deltaTime;
        if (time < clip.length) return;
        if (loop && clip.length > 0) time %= clip.length;
        else if (!loop) Stop();
    }
}
