/*
 * Turns the object so that one chosen local axis, multiplied by sign, swings toward the direction
 * it has moved, which gives a trailing tilt that follows its motion. Start picks one of three
 * handlers from axis and records the current position, rotation and forward vector. Update calls
 * that handler every frame, and the handler does nothing until the position changes. The X and Y
 * handlers turn from the current rotation at up to 5 degrees per second. The Z handler measures
 * from the stored forward vector, turns from the stored rotation, and is limited to 1 degree per
 * second.
 */
using UnityEngine;

public class InertiaRotator : MonoBehaviour
{
    public float sign = 1f;

    private delegate void InertiaAxis(float sign);
    /// <summary>
    /// Stays null if axis matches none of the three cases, and then Update does nothing.
    /// </summary>
    private InertiaAxis func;

    public UnityEngine.Animations.Axis axis;
    private Vector3 lastPos;
    Quaternion lastRotation;


    Vector3 lastForward;
	// Use this for initialization
	void Start()
    {
        switch (axis)
        {
            case UnityEngine.Animations.Axis.X:
                func = InertiaX;
                break;
            case UnityEngine.Animations.Axis.Y:
                func = InertiaY;
                break;
            case UnityEngine.Animations.Axis.Z:
                func = InertiaZ;
                break;
        }
        lastPos = transform.position;
        lastRotation = transform.rotation;
        lastForward = transform.forward;
    }

    private void Update()
    {
        // The null-conditional call is what makes an unmatched axis a silent no-op.
        func?.Invoke(sign);
    }

    void InertiaX(float sign)
    {
        if (transform.position != lastPos)
        {
            var dir = transform.position - lastPos;
            // FromToRotation gives the turn that takes the signed right axis onto the movement
            // direction. Applying that turn before the current rotation gives the world rotation
            // to aim for, and RotateTowards moves toward it by at most 5 degrees times deltaTime
            // each frame.
            var quat = Quaternion.FromToRotation(transform.right * sign, dir);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, quat * transform.rotation, Time.deltaTime * 5f);
            // The last-seen values are updated only when the object has moved, so dir always spans
            // the whole move since the previous change.
            lastRotation = transform.rotation;
            lastPos = transform.position;
            lastForward = transform.forward;

        }
    }
    void InertiaY(float sign)
    {
        if (transform.position != lastPos)
        {
            var dir = transform.position - lastPos;
            var quat = Quaternion.FromToRotation(transform.up * sign, dir);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, quat * transform.rotation, Time.deltaTime * 5f);
            lastRotation = transform.rotation;
            lastPos = transform.position;
            lastForward = transform.forward;
        }
    }
    void InertiaZ(float sign)
    {
        if (transform.position != lastPos)
        {
            var dir = transform.position - lastPos;
            // Unlike X and Y, this handler starts from the forward vector and rotation saved at
            // the last move, and its step is deltaTime degrees, five times slower.
            var quat = Quaternion.FromToRotation(lastForward * sign, dir);
            transform.rotation = Quaternion.RotateTowards(lastRotation, quat * transform.rotation, Time.deltaTime);
            lastRotation = transform.rotation;
            lastPos = transform.position;
            lastForward = transform.forward;
        }
    }
}
