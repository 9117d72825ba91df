/*
 * Points a Tutor_Way path from the player to the key and ends once the key component is no longer
 * active and enabled. Ending clears the path, disables this object and raises onFinishEvent. While
 * the key remains, the path is recomputed only when the player's position has changed.
 */
using UnityEngine;
using UnityEngine.Events;

public class Tutor_GetKey : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public Key key;
    [SerializeField] public Tutor_Way wayView;

    public UnityEvent onFinishEvent;

    Vector3 lastPlayerPos;

    void Start()
    {
        lastPlayerPos = player.transform.position;

        wayView.start = player.transform;
        wayView.finish = key.transform;
        wayView.UpdatePath();
    }

    void Update()
    {
        if (!key.isActiveAndEnabled)
        {
            wayView.Clear();
            gameObject.SetActive(false);
            onFinishEvent?.Invoke();
        }
        else
        {
            if (lastPlayerPos != player.transform.position)
            {
                lastPlayerPos = player.transform.position;
                wayView.UpdatePath();
            }
        }
    }
}
