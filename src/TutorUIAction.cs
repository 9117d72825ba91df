/*
 * Deactivates its own GameObject as soon as Apply is held while the level routes input to the UI;
 * a press held over from earlier also counts.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class TutorUIAction : MonoBehaviour
{
    InputAction applyAction;

    void Start()
    {
        applyAction = InputSystem.actions.FindAction("Apply");
    }

    void Update()
    {
        if(LevelManager.currentInput != "ui") { return; }

        if (applyAction.IsPressed())
        {
            gameObject.SetActive(false);
        }
    }
}
