using UnityEngine;

public class TriggerGO_Base : MonoBehaviour
{
    public virtual void OnTriggerEnter_Effect(Player player) { }
    public virtual void OnTriggerStay_Effect(Player player) { }
    public virtual void OnTriggerExit_Effect(Player player) { }

    public virtual void Activation() { }
    public virtual void Deactivation() { }

    public virtual void OnInteract(Player player) { }
}
