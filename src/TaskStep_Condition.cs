/*
 * Base of the conditions a TaskStep checks: Begin when the step starts, CheckPass to see whether it
 * may pass, Reset when the step is reset or forced.
 */
using UnityEngine;

public abstract class TaskStep_Condition : MonoBehaviour
{
    public abstract void Begin();
    public abstract bool CheckPass();
    public abstract void Reset();
}
