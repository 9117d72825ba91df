/*
 * Only stores a reference to a Pouf in its parent field.
 */
using UnityEngine;

public class PoufCollider : MonoBehaviour
{
    public Pouf parent;
}
