/*
 * Shows a Tutor_Way path from the player to the door and rebuilds it whenever the player moves.
 * When the player arrives within 0.3 of the door in XZ, the path is cleared and this object
 * disables itself. Unlike the other tutor steps, it raises no finish event.
 */
using UnityEngine;

public class Tutor_GoToDoor : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public Transform door;
    [SerializeField] public Tutor_Way wayView;

    Vector3 lastPlayerPos;

    void Start()
    {
        lastPlayerPos = player.transform.position;

        wayView.start = player.transform;
        wayView.finish = door;
        wayView.UpdatePath();
    }

    void Update()
    {
        if (player.transform.position.DistanceXZ(door.position) < 0.3f)
        {
            wayView.Clear();
            gameObject.SetActive(false);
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
