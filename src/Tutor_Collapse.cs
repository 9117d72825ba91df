/*
 * Guides the player toward a point with a Tutor_Way path and completes as soon as Player.all holds
 * fewer players than it did at Start. Completion clears the path, disables this object and fires
 * onFinishEvent. Until then, the path is rebuilt only on frames when the tracked player has moved.
 */
using UnityEngine;
using UnityEngine.Events;

public class Tutor_Collapse : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public Transform point;
    [SerializeField] public Tutor_Way wayView;

    public UnityEvent onFinishEvent;

    Vector3 lastPlayerPos;
    int playersAtStart;

    void Start()
    {
        lastPlayerPos = player.transform.position;

        wayView.start = player.transform;
        wayView.finish = point;
        wayView.UpdatePath();

        playersAtStart = Player.all.Count;
    }

    void Update()
    {
        if(Player.all.Count < playersAtStart)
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
