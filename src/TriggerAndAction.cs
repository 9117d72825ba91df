/*
 * A one-shot interaction zone. While a Player is inside the trigger, help1 is shown on that
 * player's help widget. A fresh press of Interact, handled only while LevelManager.currentInput is
 * "player", runs Action. Action runs once: it hides the help, invokes eventOnGetRose, then uses
 * timers to turn the player and clone to match targetRotate at 0.3 s, switch on the break objects
 * at 0.7 s, and switch on keyGO and fireGO at 1.5 s. BrokenFinish switches on two particle objects
 * and plays a glass-breaking sound at each of them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class TriggerAndAction : MonoBehaviour
{
    public string help1;
    bool need_help = true;

    public Player clone;
    /// <summary>
    /// Any exiting player clears this. OnTriggerStay sets it again while another player is still
    /// inside.
    /// </summary>
    Player triggered;
    public UnityEvent eventOnGetRose;

    public Transform targetRotate;

    public GameObject breakGO1;
    public GameObject breakGO2;
    public GameObject keyGO;
    public GameObject fireGO;
    public GameObject brokenRosePS;
    public GameObject brokenLampPS;
    // Start is called before the first frame update
    void Start()
    {
        // The action is looked up by name among the project-wide input actions, and Update uses it
        // without a null check.
        interactAction = InputSystem.actions.FindAction("Interact");
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.TryGetComponent(out Player p))
        {
            triggered = p;
            if (need_help)
            {
                p.helpWidget.Show(help1);
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.TryGetComponent(out Player p))
        {
            triggered = p;
            if (need_help)
            {
                p.helpWidget.Show(help1);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out Player p))
        {
            triggered = null;
            p.helpWidget.Hide();
        }
    }

    InputAction interactAction;
    bool interactPressed;
    private void Update()
    {
        if(LevelManager.currentInput != "player")
        {
            return;
        }    
        if (interactAction.IsPressed())
        {
            // Acts only on the frame the button goes down, so holding Interact runs Action once
            // until it is released.
            if (!interactPressed)
            {
                interactPressed = true;
                Action();
            } 
        }
        else
        {
            if (interactPressed)
            {
                interactPressed = false;
            }
        }
    }

    bool finished;
    void Action()
    {
        // Together with need_help, this makes the interaction happen only once.
        if (finished)
            return;

        if (triggered != null)
        {
            finished = true;
            need_help = false;
            triggered.helpWidget.Hide();
            eventOnGetRose?.Invoke();
            // Copies the player into a local so the delayed callbacks still use them after
            // triggered is cleared by an exit.
            Player player = triggered;
            this.StartTimer(0.3f, () => {
                player.transform.rotation = targetRotate.rotation;
                clone.transform.rotation = targetRotate.rotation;
            });
            this.StartTimer(0.7f, () => {
                breakGO1.SetActive(true);
                // breakGO2 is optional, while breakGO1, keyGO and fireGO must be set.
                if (breakGO2 != null)
                {
                    breakGO2.SetActive(true);
                }
            });
            this.StartTimer(1.5f, () => {
                keyGO.SetActive(true);
                fireGO.SetActive(true);
            });
        }
    }

    public void BrokenFinish()
    {
        // Each particle object is switched on and gets its own glass-breaking sound at its
        // position.
        brokenRosePS.SetActive(true);
        brokenLampPS.SetActive(true);
        AudioManager2.main.PlayAudioInWorld("glass_broken", AudioType.World, brokenRosePS.transform.position);
        AudioManager2.main.PlayAudioInWorld("glass_broken", AudioType.World, brokenLampPS.transform.position);
    }
}
