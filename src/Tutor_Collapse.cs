using UnityEngine;
using UnityEngine.Events;

public class Tutor_Collapse : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public Transform point;
    [SerializeField] public Tutor_Way wayView;

    public UnityEvent onFinishEvent;

    Vector3 lastPlayerPos;
    int players;

    void Start()
    {
        lastPlayerPos = player.transform.position;

        wayView.start = player.transform;
        wayView.finish = point;
        wayView.UpdatePath();

        players = Player.all.Count;
    }

    void Update()
    {
        if(Player.all.Count < players)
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
