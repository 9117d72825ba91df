/*
 * Guides the player toward a point with a Tutor_Way path that is rebuilt only after the player
 * moves. The step completes when the linked TriggerButton reports Active while the player is
 * within 0.3 of the button in XZ. Completion clears the path, disables this object and invokes
 * onFinishEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class Tutor_Button : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public Transform point;
    [SerializeField] public TriggerButton button;
    [SerializeField] public Tutor_Way wayView;

    public UnityEvent onFinishEvent;

    Vector3 lastPlayerPos;

    void Start()
    {
        lastPlayerPos = player.transform.position;

        wayView.start = player.transform;
        wayView.finish = point;
        wayView.UpdatePath();
    }

    void Update()
    {
        if (button.Active && player.transform.position.DistanceXZ(button.transform.position) < 0.3f)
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
