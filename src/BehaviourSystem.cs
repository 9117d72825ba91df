/*
 * Empty MonoBehaviour root that every trigger object here derives from.
 */
using UnityEngine;

public class BehaviourSystem : MonoBehaviour
{

}
