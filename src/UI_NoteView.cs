/*
 * Viewer screen for a note (normal or large layout) or a photo. While the input mode is "ui" and
 * this is the current screen, a new Apply press closes it, and Exit opens the level's menu screen
 * if that menu isn't already active. Both buttons are edge-triggered through their pressed flags.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class UI_NoteView : UI_Screen_Base
{
    public GameObject messageRoot;
    public TextMeshProUGUI messageTMP;
    public UI_LocalizationItem localizationMessage;
    public GameObject messageRootLarge;
    public TextMeshProUGUI messageTMPLarge;
    public UI_LocalizationItem localizationMessageLarge;
    public GameObject photoRoot;
    public Image photo;
    private InputAction applyAction;
    private bool applyPressed;
    private InputAction exitAction;
    private bool exitPressed;

    private void Start()
    {
        applyAction = InputSystem.actions.FindAction("Apply");
        exitAction = InputSystem.actions.FindAction("Exit");
    }

    public void ShowMessage(string message, bool large)
    {
        Show();
        if (large)
        {
            messageTMPLarge.text = message;
            localizationMessageLarge.key = message;
            localizationMessageLarge.UpdateLocalizationData();
            messageRootLarge.SetActive(true);
            messageRoot.SetActive(false);
        }
        else
        {
            messageTMP.text = message;
            localizationMessage.key = message;
            localizationMessage.UpdateLocalizationData();
            messageRoot.SetActive(true);
            messageRootLarge.SetActive(false);
        }
        photoRoot.SetActive(false);
        gameObject.SetActive(true);
        // Apply must be released before it can close the note, so the press that opened it does
        // not close it at once.
        applyPressed = true;
    }

    public void ShowPhoto(Sprite sprite)
    {
        Show();
        photo.sprite = sprite;
        messageRoot.SetActive(false);
        messageRootLarge.SetActive(false);
        photoRoot.SetActive(true);
        gameObject.SetActive(true);
        applyPressed = true;
    }

    public override void Hide(bool clickSound = false)
    {
        base.Hide(clickSound);
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Does nothing while the input mode is gameplay.
        if (LevelManager.currentInput != "ui")
        {
            return;
        }

        // While another screen is on top, the latch stays set, so a press still held on return to
        // this view is ignored.
        if (currentScreen != this)
        {
            applyPressed = true;
            return;
        }

        // Acts only on the change from released to pressed, so holding the button fires once.
        if (applyAction.IsPressed() == true)
        {
            if (applyPressed == false)
            {
                applyPressed = true;
                Hide(true);
            }
        }
        else
        {
            if (applyPressed == true)
            {
                applyPressed = false;
            }
        }
        if (exitAction.IsPressed() == true)
        {
            if (exitPressed == false)
            {
                exitPressed = true;
                // Exit stays latched until it is released, so holding it opens the menu only once.
                if (LevelManager.main.menuScreen.isActiveAndEnabled == false)
                {
                    LevelManager.main.menuScreen.Show();
                }
            }
        }
        else
        {
            if (exitPressed == true)
            {
                exitPressed = false;
            }
        }
    }
}
