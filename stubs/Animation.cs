// Stand-in for UnityEngine.Animator: one clip per animator, its parameters, and the animation
// events at the clip's two ends.
using System.Collections.Generic;

namespace UnityEngine;

public class Animator : Behaviour
{
    // Stand-in extras, set by the host: the clip's length and the events at its start and end.
    public float clipLength = 1f;
    public string beginEvent = "Animation_Begin";
    public string endEvent = "Animation_End";
    public float time;

    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
    bool triggered, playing, beginSent, endSent;

    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    public void SetTrigger(string name) => triggered = true;

    // The clip moves by speed_multiplier, or, once a trigger is set, plays forward from its start.
    internal void Step(float deltaTime)
    {
        if (triggered)
        {
            triggered = false;
            playing = true;
            time = 0;
        }
        float speed = playing ? 1 : GetFloat("speed_multiplier");
        time += deltaTime * speed;
        if (time >= clipLength)
        {
            time = clipLength;
            playing = false;
            if (!endSent && speed > 0)
            {
                endSent = true;
                Engine.SendMessage(gameObject, endEvent);
            }
        }
        else
        {
            endSent = false;
        }
        if (time <= 0)
        {
            time = 0;
            if (!beginSent && speed < 0)
            {
                beginSent = true;
                Engine.SendMessage(gameObject, beginEvent);
            }
        }
        else
        {
            beginSent = false;
        }
    }
}
