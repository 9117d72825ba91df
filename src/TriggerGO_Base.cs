/*
 * Base class for interactable objects. Subclasses override the empty trigger and activation hooks,
 * while OnInteract counts uses, raises reaction_event and can remove the object.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TriggerGO_Base : BehaviourSystem
{
    public UnityEvent reaction_event;

    public bool flag_destroy;
    [HideInInspector]
    public int interact_count = 0; //相关的交互次数(交互次数可以表示何等事件的机器)。

    public virtual void OnInteract(Player player)
    {
        interact_count++;
        reaction_event.Invoke();

        // Unity defers Destroy until the end of the frame, so overrides that call base first still
        // finish their own code.
        if (flag_destroy)
        {
            Destroy(gameObject);
        }
    }

    public virtual void Activation() { }
    public virtual void Deactivation() { }

    public virtual void OnTriggerEnter_Effect(Player player) { }
    public virtual void OnTriggerStay_Effect(Player player) { }
    public virtual void OnTriggerExit_Effect(Player player) { }
}
