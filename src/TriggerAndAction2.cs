/*
 * Runs a one-time scripted ending when a player standing in this trigger presses Interact. While a
 * Player overlaps, the help prompt is shown. Update turns the held Interact action into a single
 * press, and Action then stages the sequence. The sequence aligns the player to a point, swaps the
 * walking model for the seated one, opens the dialog and moves the two servants. WaitDialog then
 * shows the final screen and fires the sleep triggers once that dialog has opened and closed. The
 * finished flag keeps the sequence from running a second time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Collider))]
public class TriggerAndAction2 : MonoBehaviour
{
    [Tooltip("Description for player")]
    public string help;

    [Space][SerializeField] public Transform targetAlignPoint;
    [SerializeField] public GameObject playerOrig;
    [SerializeField] public GameObject playerOnThrone;

    /// <summary>
    /// Cleared when the sequence starts, so OnTriggerStay stops re-showing the prompt afterwards.
    /// </summary>
    private bool need_help = true;
    [SerializeField] public Animator playerFace;
    [SerializeField] public Animator playerOnThroneAnimator;
    [SerializeField] public Dialog[] dialog;
    [SerializeField] public GameObject finalScreen;

    [Space][SerializeField] public GameObject servant1;
    [SerializeField] public GameObject servant2;
    [SerializeField] public Transform servantTarget1;
    [SerializeField] public Transform servantTarget2;

    /// <summary>
    /// The player currently inside the trigger; it is null after that player leaves, which makes
    /// Interact do nothing.
    /// </summary>
    private Player triggered;

    public UnityEvent eventOnGetRose;

    InputAction interactAction;
    bool interactPressed;

    bool finished;

    void Start()
    {
        interactAction = InputSystem.actions.FindAction("Interact");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent<Player>(out Player player))
        {
            triggered = player;
            if (need_help)
            {
                player.helpWidget.Show(help);
            }
        }
    }

    /// <summary>
    /// Repeats the enter logic on every physics step, so the prompt is shown again if it was hidden
    /// while the player is still inside.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.TryGetComponent<Player>(out Player player))
        {
            triggered = player;
            if (need_help)
            {
                player.helpWidget.Show(help);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent<Player>(out Player player))
        {
            triggered = null;
            player.helpWidget.Hide();
        }
    }

    void Update()
    {
        // Interact is read only while the level routes input to the player, so presses made during
        // dialogs or menus never start the sequence.
        if(LevelManager.currentInput != "player") { return; }

        if(interactAction.IsPressed())
        {
            // Edge detection: holding the button calls Action once, and the button must be
            // released before another press counts.
            if(!interactPressed)
            {
                interactPressed = true;

                Action();
            }
        }
        else
        {
            if(interactPressed)
            {
                interactPressed = false;
            }
        }
    }

    void Action()
    {
        if(finished) { return; }

        if(triggered != null)
        {
            finished = true;
            need_help = false;

            triggered.helpWidget.Hide();

            eventOnGetRose?.Invoke();

            // Copied to a local so the delayed callbacks still reach this player even if
            // OnTriggerExit clears triggered before they run.
            Player player = triggered;
            // The steps are staged through StartTimer with times 0.3, 0.7, 1 and 1.1. This puts
            // the alignment before the model swap and opens the dialog before the servants are
            // moved.
            this.StartTimer(0.3f, () =>
            {
                player.transform.position = targetAlignPoint.position;
                player.transform.rotation = targetAlignPoint.rotation;
            });
            this.StartTimer(0.7f, () =>
            {
                playerOrig.SetActive(false);
                playerOnThrone.SetActive(true);
            });
            this.StartTimer(1f, () => 
            {
                LevelManager.main.dialogView.Show(dialog);

                StartCoroutine(WaitDialog());
            });
            this.StartTimer(1.1f, () => 
            {
                servant1.transform.position = servantTarget1.position;
                servant1.transform.rotation = servantTarget1.rotation;
                servant2.transform.position = servantTarget2.position;
                servant2.transform.rotation = servantTarget2.rotation;
            });
        }
    }

    IEnumerator WaitDialog()
    {
        // Records whether the dialog view has been seen active. Without it, the loop would end at
        // once if the view were still inactive on the first check.
        bool startedDialog = false;

        while(true)
        {
            // Checking at end of frame gives the dialog view a chance to become active after Show.
            yield return new WaitForEndOfFrame();

            if(!startedDialog)
            {
                startedDialog = LevelManager.main.dialogView.isActiveAndEnabled;
            }
            if(startedDialog && !LevelManager.main.dialogView.isActiveAndEnabled)
            {
                break;
            }
        }

        finalScreen.SetActive(true);

        playerFace.SetTrigger("sleep");
        playerOnThroneAnimator.SetTrigger("sleep");
    }
}
