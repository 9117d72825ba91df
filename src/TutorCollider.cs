/*
 * Shows a movement hint while a player is inside this trigger. The hint hides once the player
 * pushes Move in the direction named by tutor ("up", "down", "left" or "right"), and the whole
 * object can optionally be disabled at that point. Entering starts a short delay before input is
 * read.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Collider))]
public class TutorCollider : MonoBehaviour
{
    [SerializeField] public UI_TutorWidget tutorWidget;

    [SerializeField] public string tutor;

    [SerializeField] public bool deactivateAfterControlTrigger;

    Player triggered;
    InputAction moveAction;

    /// <summary>
    /// Seconds left before input is checked. It is set to 0.15 on enter so the movement that
    /// carried the player in is not counted at once.
    /// </summary>
    float delay;
    
    void Start()
    {
        moveAction = InputSystem.actions.FindAction("Move");
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            return;
        }

        if (triggered != null && LevelManager.currentInput == "player")
        {
            Vector2 move = moveAction.ReadValue<Vector2>();
            Vector2 target = Vector2.zero;

            if (move == Vector2.zero) { return; }

            // An unrecognised tutor leaves target at zero, which can never equal the nonzero move.
            switch (tutor)
            {
                case "up":
                    target = Vector2.up;
                    break;
                case "down":
                    target = Vector2.down;
                    break;
                case "left":
                    target = Vector2.left;
                    break;
                case "right":
                    target = Vector2.right;
                    break;
            }

            // Vector2 == tolerates only tiny differences, so only a full single-axis input
            // matches. For example, keyboard up gives (0,1) and matches "up", while a diagonal
            // stick reading such as (0.7,0.7) does not.
            if (target == move)
            {
                tutorWidget.Hide();
                if (deactivateAfterControlTrigger)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent<Player>(out Player player))
        {
            triggered = player;
            tutorWidget.Show(tutor);
            delay = 0.15f;
        }
    }

    /// <summary>
    /// Keeps the hint shown on every physics step without resetting the delay. This also shows the
    /// hint again after Update has hidden it, unless the object was deactivated.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.TryGetComponent<Player>(out Player player))
        {
            triggered = player;
            tutorWidget.Show(tutor);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent<Player>(out Player player))
        {
            tutorWidget.Hide();
            triggered = null;
        }
    }
}
