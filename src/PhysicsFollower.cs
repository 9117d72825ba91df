/*
 * Copies the target's position onto this object on every physics step.
 */
using UnityEngine;

public class PhysicsFollower : MonoBehaviour
{

	public Transform target;
	
	void FixedUpdate()
	{
		transform.position = target.position;
	}
}
