/*
 * A pressure button that stays down while anything is registered in player_entry. Players arrive
 * through OnTriggerEnter_Effect and Pouf objects through this class's own trigger callbacks. The
 * first occupant switches the models, calls Activation on each linked trigger, plays the animator
 * forward and plays the down sound. When the last occupant leaves, the same steps run in reverse
 * with Deactivation. Update drops players that died or were disabled, so they no longer hold the
 * button. Enabled buttons register themselves in the static all list.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Collider))]
public class TriggerButton : TriggerGO_Base
{
    [SerializeField] public bool SwitchModels = true;

    [SerializeField] public TriggerGO_Base[] linkedTriggers;

    [SerializeField] public Animator animator;

    [SerializeField] public GameObject freeButton;
    [SerializeField] public GameObject pressedButton;

    /// <summary>
    /// Static, so one list serves every button; entries are added in OnEnable and removed in
    /// OnDisable, so only enabled buttons are listed.
    /// </summary>
    public static List<TriggerButton> all = new List<TriggerButton>();

    /// <summary>
    /// Occupants are stored as GameObjects so that players and Pouf objects are counted together,
    /// and each one is kept at most once.
    /// </summary>
    public List<GameObject> player_entry = new List<GameObject>();
    bool activation_complete;
    public bool Active => activation_complete;

    private void OnEnable()
    {
        if(!all.Contains(this))
        {
            all.Add(this);
        }
    }

    private void OnDisable()
    {
        if (all.Contains(this))
        {
            all.Remove(this);
        }
    }

    private void Update()
    {
        if(player_entry.Count > 0)
        {
            // Walks backwards so RemoveAt does not skip the next entry. Only objects with a Player
            // component are checked, so Pouf entries stay until their own exit.
            for(int i = player_entry.Count - 1; i >= 0; i--)
            {
                if(player_entry[i].TryGetComponent<Player>(out Player player))
                {
                    if(!player.isActiveAndEnabled || player.IsDeath)
                    {
                        player_entry.RemoveAt(i);
                    }
                }
            }
            // Passing null removes nothing; it only runs the release path once the list has
            // emptied.
            if(player_entry.Count == 0)
            {
                OnTriggerExit_Effect(null);
            }
        }
    }

    public override void OnTriggerEnter_Effect(Player player)
    {
        if (player != null && !player_entry.Contains(player.gameObject))
        {
            player_entry.Add(player.gameObject);
        }

        // If the button is already pressed, a new occupant only joins the list, so linked triggers
        // are activated once per press. A null player with an empty list also returns here.
        if (player_entry.Count == 0 || activation_complete)
        {
            return;
        }
        activation_complete = true;

        if (SwitchModels)
        {
            freeButton.SetActive(false);
            pressedButton.SetActive(true);
        }

        if(linkedTriggers != null) 
        { 
            for(int i = 0; i < linkedTriggers.Length; i++) 
            {
                if (linkedTriggers[i] != null)
                {
                    linkedTriggers[i].Activation();
                }
            } 
        }

        if (animator != null)
        {
            // Speed 1 plays the press animation forward and release sets -1 to play it back.
            // Animation_Begin and Animation_End set 0 to hold the clip at either end.
            animator.SetFloat("speed_multiplier", 1);
        }

        AudioManager2.main.PlayAudioInWorld("button_down", AudioType.World, transform.position);
    }

    public override void OnTriggerExit_Effect(Player player)
    {
        if (player != null && player_entry.Contains(player.gameObject))
        {
            player_entry.Remove(player.gameObject);
        }

        // While someone is still on the button it stays pressed. For example, with a player and a
        // Pouf on it, the player leaving drops the count from 2 to 1 and nothing else changes.
        if (player_entry.Count > 0)
        {
            return;
        }        
        activation_complete = false;

        if (SwitchModels)
        {
            freeButton.SetActive(true);
            pressedButton.SetActive(false);
        }

        if (linkedTriggers != null) 
        { 
            for(int i = 0; i < linkedTriggers.Length; i++) 
            {
                if (linkedTriggers[i] != null)
                {
                    linkedTriggers[i].Deactivation();
                }
            } 
        }

        if (animator != null)
        {
            animator.SetFloat("speed_multiplier", -1);
        }

        AudioManager2.main.PlayAudioInWorld("button_up", AudioType.World, transform.position);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.TryGetComponent<Pouf>(out Pouf pouf))
        {
            if (!player_entry.Contains(pouf.gameObject))
            {
                player_entry.Add(pouf.gameObject);
            }
            // Null is passed because the Pouf was already added above.
            OnTriggerEnter_Effect(null);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.TryGetComponent<Pouf>(out Pouf pouf))
        {
            if (player_entry.Contains(pouf.gameObject))
            {
                player_entry.Remove(pouf.gameObject);
            }
            OnTriggerExit_Effect(null);
        }
    }

    public void Animation_Begin()
    {
        if (animator.GetFloat("speed_multiplier") == -1)
        {
            animator.SetFloat("speed_multiplier", 0);
        }
    }

    public void Animation_End()
    {
        if (animator.GetFloat("speed_multiplier") == 1)
        {
            animator.SetFloat("speed_multiplier", 0);
        }
    }
}
