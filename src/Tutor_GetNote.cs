/*
 * Guides the player to a note with a Tutor_Way path and finishes on the first frame that
 * note.IsOpen is true. Finishing clears the path, disables this object and fires onFinishEvent.
 * Until then, the path is rebuilt only when the player has moved since the last frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class Tutor_GetNote : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public Note note;
    [SerializeField] public Tutor_Way wayView;

    public UnityEvent onFinishEvent;

    Vector3 lastPlayerPos;

    void Start()
    {
        lastPlayerPos = player.transform.position;

        wayView.start = player.transform;
        wayView.finish = note.transform;
        wayView.UpdatePath();
    }

    void Update()
    {
        if (note.IsOpen)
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
