/*
 * Opens and closes a cage through one animation that plays forward or in reverse. A chain sound
 * plays on each switch, and a separate cage sound plays only when the forward run ends.
 */
using UnityEngine;

public class Cage : TriggerGO_Base
{
    public Animator animator;

    void Awake()
    {
    }


    public override void Activation()
    {
        // A speed of 1 plays forward and -1 plays in reverse; Animation_Begin and Animation_End
        // set it back to 0 at the matching end.
        animator.SetFloat("speed_multiplier", 1);

        AudioManager2.main.PlayAudioInWorld("chain", AudioType.World, transform.position);
    }

    public override void Deactivation()
    {
        animator.SetFloat("speed_multiplier", -1);

        AudioManager2.main.PlayAudioInWorld("chain", AudioType.World, transform.position);
    }

    public override void OnTriggerEnter_Effect(Player player)
    {
    }
    public override void OnTriggerExit_Effect(Player player)
    {
    }

    /// <summary>
    /// At the clip's start, only a reversing run stops, so a forward run that is just starting
    /// keeps going.
    /// </summary>
    public void Animation_Begin()
    {
        //speed_multiplier
        if (animator.GetFloat("speed_multiplier") == -1)
        {
            animator.SetFloat("speed_multiplier", 0);
        }
    }

    /// <summary>
    /// Only a forward run stops here and plays the closing sound; a reverse run passing this end
    /// stays silent.
    /// </summary>
    public void Animation_End()
    {
        //speed_multiplier
        if (animator.GetFloat("speed_multiplier") == 1)
        {
            animator.SetFloat("speed_multiplier", 0);

            AudioManager2.main.PlayAudioInWorld("cage", AudioType.World, transform.position);
        }
    }
}
