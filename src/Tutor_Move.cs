/*
 * Shows the movement hint once the level hands input to the player. The step finishes on the first
 * nonzero Move input after that, disabling this object, raising onFinishEvent and hiding the
 * widget.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class Tutor_Move : MonoBehaviour
{
    [SerializeField] public Player player;
    [SerializeField] public UI_TutorWidget widget;

    public UnityEvent onStartEvent;
    public UnityEvent onFinishEvent;

    Vector3 lastPlayerPos;
    InputAction moveAction;

    bool started;

    /// <summary>
    /// Waits at least one end of frame, then polls once per frame until input is routed to the
    /// player, so the hint never appears while another input mode is active.
    /// </summary>
    IEnumerator Start()
    {
        moveAction = InputSystem.actions.FindAction("Move");
        lastPlayerPos = player.transform.position;

        yield return new WaitForEndOfFrame();
        while(LevelManager.currentInput != "player")
        {
            yield return new WaitForEndOfFrame();
        }

        widget.Show();
        started = true;
        onStartEvent?.Invoke();
    }

    void Update()
    {
        // Update does nothing until Start has shown the widget, so earlier input cannot finish the
        // step.
        if(!started) { return; }

        Vector2 move = moveAction.ReadValue<Vector2>();
        if (move != Vector2.zero && LevelManager.currentInput == "player")
        {
            gameObject.SetActive(false);
            onFinishEvent?.Invoke();
            widget.Hide();
        }
    }
}
