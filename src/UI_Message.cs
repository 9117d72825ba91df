/*
 * Shows pop-up messages one at a time. Each message is used as a localization key and triggers the
 * "show" animation, and the Animation_End event starts the next queued message.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UI_Message : MonoBehaviour
{
    public TextMeshProUGUI messageTMP;
    public UI_LocalizationItem localizationMessage;
    public Animator animator;
    private List<string> queue = new List<string>();
    private bool animator_finished = true;

    public void ShowMessage(string message)
    {
        queue.Add(message);
        // While an animation is playing, the message only waits in the queue.
        if (animator_finished == true)
        {
            SetupMessage(message);
        }
        gameObject.SetActive(true);
    }

    private void SetupMessage(string message)
    {
        // Remove deletes the first equal string, so when duplicates are queued, one copy is used
        // up per showing.
        queue.Remove(message);
        messageTMP.text = message;
        localizationMessage.key = message;
        localizationMessage.UpdateLocalizationData();
        animator.SetTrigger("show");
        animator_finished = false;
    }

    public void Animation_End()
    {
        animator_finished = true;
        if (queue.Count > 0)
        {
            SetupMessage(queue[0]);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
