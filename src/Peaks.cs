/*
 * Spikes rise and fall by playing one animation forwards or backwards through the speed_multiplier
 * parameter. The kill collider switches at once, and a matching sound plays. Animation_Begin and
 * Animation_End set the multiplier to 0 when called during the matching direction, so the clip
 * rests at that end. Entering the trigger kills a living player.
 */
using UnityEngine;

public class Peaks : TriggerGO_Base
{
    public Collider peaksCollider;
    public Animator animator;

    public bool activeOnStart; // make it active

    /// <summary>
    /// The collider starts off so the spikes are harmless until Activation runs.
    /// </summary>
    private void Awake()
    {
        peaksCollider.enabled = false;
    }

    private void Start()
    {
        if (activeOnStart)
        {
            Activation();
        }
    }

    public override void Activation()
    {
        animator.SetFloat("speed_multiplier", 1f);
        // The collider turns on immediately, not when the rise animation finishes.
        SetActivePeaksCollider(true);
    }
    public override void Deactivation()
    {
        animator.SetFloat("speed_multiplier", -1f);
        SetActivePeaksCollider(false);
    }


    public void SetActivePeaksCollider(bool value)
    { 
        peaksCollider.enabled = value;

        if (value)
        {
            AudioManager2.main.PlayAudioInWorld("peaks", AudioType.World, transform.position);
        }
        else
        {
            AudioManager2.main.PlayAudioInWorld("peaks_down", AudioType.World, transform.position);
        }
    }

    public override void OnTriggerEnter_Effect(Player player)
    {
        if (!player.IsDeath)
        {
            player.Death(false);

            AudioManager2.main.PlayAudioInWorld("pain", AudioType.World, transform.position);
        }
    }
    public override void OnTriggerExit_Effect(Player player)
    { 
    
    }

    public void Animation_Begin()
    {
        // The exact float compare holds because the multiplier is only ever set to exactly -1, 0
        // or 1.
        if (animator.GetFloat("speed_multiplier") == -1f)
        {
            animator.SetFloat("speed_multiplier", 0f);
        }
    }
    public void Animation_End()
    {
        if (animator.GetFloat("speed_multiplier") == 1f)
        {
            animator.SetFloat("speed_multiplier", 0f);
        }
    }
}
