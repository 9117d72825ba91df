/*
 * Switches a character between animated and physics-driven states by toggling its animator, main
 * body and per-bone rigidbodies and colliders. DeactivateRagdoll and ActivateRagdoll are runtime
 * toggles, while AutoSetup and RemoveRagdoll fill or strip the bone arrays from the inspector
 * context menu.
 */
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    public Animator animator;
    public int ragdollLayer;

    public Rigidbody mainRB;
    public Rigidbody headRB;
    public float drag = 0.02f;
    public bool sleepMain = true;
    public Rigidbody[] bonesRB;
    public Collider mainCollider;
    public Collider[] bonesColliders;

    /// <summary>
    /// Brings animation back: the main collider is on, the bones are kinematic and their colliders
    /// off; the main body's kinematic flag and bone layers stay as they are.
    /// </summary>
    [ContextMenu("Deactivate")]
    public void DeactivateRagdoll()
    {
        animator.enabled = true;
        mainCollider.enabled = true;
        for (int i = 0; i < bonesRB.Length; i++)
        {
            bonesRB[i].isKinematic = true;
        }
        for (int i = 0; i < bonesColliders.Length; i++)
        {
            bonesColliders[i].enabled = false;
        }
    }

    /// <summary>
    /// Hands the body to physics on ragdollLayer; with sleepMain the main collider and body stop
    /// taking part.
    /// </summary>
    [ContextMenu("Activate")]
    public void ActivateRagdoll(bool addForce = false)
    {
        animator.enabled = false;
        if(sleepMain == true)
        {
            mainCollider.enabled = false;
            mainRB.isKinematic = true;
        }
        
        for (int i = 0; i < bonesRB.Length; i++)
        {
            bonesRB[i].isKinematic = false;
            bonesRB[i].gameObject.layer = ragdollLayer;
        }
        for (int i = 0; i < bonesColliders.Length; i++)
        {
            bonesColliders[i].enabled = true;
        }

        if(addForce == true && headRB != null)
        {
            // Both forces are scaled by the head's mass, so the push is a forward-down shove plus
            // a second one through AddRelativeForce.
            headRB.AddForce((transform.forward + Vector3.down).normalized * headRB.mass * 50f);
            headRB.AddRelativeForce(headRB.transform.right.normalized * headRB.mass * 50f);
        }
        
    }

    /// <summary>
    /// The body on this object becomes main, and every other becomes a bone with ragdollLayer and
    /// drag as damping. The arrays are sized first, so a bone without a collider leaves a null
    /// slot.
    /// </summary>
    [ContextMenu("AutoSetup")]
    public void AutoSetup()
    {
        Rigidbody[] rigidbodies = animator != null ? animator.gameObject.GetComponentsInChildren<Rigidbody>() : gameObject.GetComponentsInChildren<Rigidbody>();
        int index = 0;
        int bonesCount = System.Array.FindAll(rigidbodies, rb => rb.gameObject != gameObject).Length;
        bonesRB = new Rigidbody[bonesCount];
        bonesColliders = new Collider[bonesCount];
        for(int i = 0; i < rigidbodies.Length; i++)
        {
            if(rigidbodies[i].gameObject == this.gameObject)
            {
                mainRB = rigidbodies[i];
                if (mainRB.TryGetComponent(out Collider col))
                {
                    mainCollider = col;
                }
            }
            else
            {
                if (rigidbodies[i].TryGetComponent(out Collider col))
                {
                    bonesColliders[index] = col;
                }

                bonesRB[index] = rigidbodies[i];
                index++;
                rigidbodies[i].gameObject.layer = ragdollLayer;
                rigidbodies[i].linearDamping = drag;
            }    
        }
    }

    /// <summary>
    /// Destroys each bone's joint, collider and rigidbody immediately, which also works outside
    /// play mode, then clears bonesRB.
    /// </summary>
    [ContextMenu("Remove Ragdoll")]
    public void RemoveRagdoll()
    {
        for(int i = 0; i < bonesRB.Length; i++)
        {
            GameObject obj = bonesRB[i].gameObject;
            if (obj.TryGetComponent(out Joint joint)) DestroyImmediate(joint);
            if (obj.TryGetComponent(out Collider collider)) DestroyImmediate(collider);
            DestroyImmediate(bonesRB[i]);
        }

        bonesRB = null;
    }
}
