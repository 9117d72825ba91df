/*
 * Drives a bridge through one animation. The animation plays forward to raise the bridge and in
 * reverse to lower it, and the ground collider switches at the same moment as the sound.
 */
using UnityEngine;

public class Bridge : TriggerGO_Base
{
    public Animator animator;

    public Collider groundCollider;


    public override void Activation()
    {
        // A speed of 1 plays forward and -1 plays in reverse; the start and end callbacks below
        // set it back to 0.
        animator.SetFloat("speed_multiplier", 1);

        AudioManager2.main.PlayAudioInWorld("bridge_activate", AudioType.World, transform.position);

        groundCollider.enabled = true;
    }

    public override void Deactivation()
    {
        animator.SetFloat("speed_multiplier", -1);

        AudioManager2.main.PlayAudioInWorld("bridge_deactivate", AudioType.World, transform.position);

        groundCollider.enabled = false;
    }

    public override void OnTriggerEnter_Effect(Player player)
    {
    }
    public override void OnTriggerStay_Effect(Player player)
    {
    }


    /// <summary>
    /// Reaching the start while reversing (-1) means the lowering has finished, so playback freezes
    /// there.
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
    /// Reaching the end while playing forward (1) means the bridge is fully raised, so playback
    /// freezes.
    /// </summary>
    public void Animation_End()
    {
        //speed_multiplier
        if (animator.GetFloat("speed_multiplier") == 1)
        {
            animator.SetFloat("speed_multiplier", 0);
        }
    }
}
