/*
 * Marks a game object as a pooled instance and runs at most one pending timed action for it. The
 * Pooler calls CheckTimer with its tick length, and the stored action runs once the countdown
 * reaches zero. If the action returns false it stays stored, so it can rearm itself. OnDisable
 * marks the object free and adds it back to its pool's FreedObject list, unless DisableNoFree
 * asked to skip that. FastDisable also parents the object back under its pool container.
 */
using UnityEngine;

public class PoolingObject : MonoBehaviour
{
    [HideInInspector]
    public bool free;
    private float timer;

    // Функция должна вернуть true если обработала таймер полностью и больше не нуждается в обработке
    private delegate bool ResetTimerAction();

    [HideInInspector]
    public Transform poolParent;
    /// <summary>
    /// Only one action is held at a time, so arming a new timer replaces any pending one.
    /// </summary>
    private ResetTimerAction timerAction = null;
    public Pooler.Pool MyPool = null;
    /// <summary>
    /// Disable PoolingObject without return in Pool.FreedObject
    /// </summary>
    bool dontAddToFreed = false;

    public void DisableNoFree()
    {
        // The flag is set before deactivating so that OnDisable sees it, skips the return to
        // FreedObject and clears it. free is set to false afterwards because OnDisable has just
        // set it to true.
        dontAddToFreed = true;
        gameObject.SetActive(false);
        this.free = false;
    }

    private void Awake()
    {
    }

    private void OnDisable()
    {
        this.free = true;
        StopAllCoroutines();
        if (!dontAddToFreed)
        {
            if (MyPool != null)
            {
                MyPool.FreedObject.Add(this);
            }
        }
        else
        {
            dontAddToFreed = false;
        }
    }

    /// <summary>
    /// CALL THIS AT PARENT(!) every update
    /// </summary>
    public void CheckTimer(float deltaTime)
    {
        if (timerAction != null)
        {
            // Example: with a 2 s timer and 0.3 s ticks, the value is 0.2 after six ticks and -0.1
            // after the seventh, so the action fires on the seventh tick.
            this.timer -= deltaTime;
            if (this.timer <= 0f)
            {
                if (timerAction.Invoke())
                {
                    timerAction = null;
                }
            }
        }
    }

    public void OffByTimer(float time = 0f)
    {
        // A time of exactly 0 disables the object at once instead of arming a timer.
        if(time == 0f)
        {
            FastDisable();
            return;
        }
        this.timer = time;
        this.timerAction = FastDisable;
    }

    bool OffByTimerEffect_Action()
    {
        // Only a ParticleSystem on this same object is stopped.
        if (gameObject.TryGetComponent(out ParticleSystem part))
        {
            part.Stop();
        }
        this.timer = 0.5f;
        this.timerAction = FastDisable;
        // Returns false because it has just stored FastDisable as the next action. Returning true
        // would make CheckTimer clear that action, and the object would never turn off.
        return false;
    }

    bool FastDisable()
    {
        // Deactivating first fires OnDisable, which returns the object to its pool. It is then
        // moved back under the pool container.
        gameObject.SetActive(false);
        gameObject.transform.SetParent(poolParent);
        return true;
    }
    /// <summary>
    /// Disable GO by timer with stoping particle systems
    /// </summary>
    public void OffByTimerEffect(float time = 0f)
    {
        if (time == 0f)
        {
            FastDisable();
            return;
        }
        this.timer = time;
        this.timerAction = OffByTimerEffect_Action;
    }

    public void OnByTimer(float time = 0f)
    {
        if (time == 0f)
        {
            this.gameObject.SetActive(true);
            return;
        }
        // On_Action returns true, so it runs only once.
        this.timer = time;
        this.timerAction = On_Action;
    }

    private bool On_Action()
    {
        this.gameObject.SetActive(true);
        return true;
    }
}
