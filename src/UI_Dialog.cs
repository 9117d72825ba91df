/*
 * Plays a list of Dialog lines in two side panels. Show resets to the first line and each new
 * Apply press advances; past the last line, the view hides with a click sound and clears its
 * state. Each line picks the left or right DialogView by sideLeft and fills it with the message
 * key and the speaker's icon from characters. Input is read only in UI mode while this is the
 * current screen, and Exit opens the menu screen. Dialog and DialogView are the serialisable data
 * behind it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class UI_Dialog : UI_Screen_Base
{
    InputAction applyAction;
    bool applyPressed;

    InputAction exitAction;
    bool exitPressed;

    [SerializeField] public Characters characters;
    [SerializeField] public DialogView leftView;
    [SerializeField] public DialogView rightView;
    int index;

    Dialog[] currentDialogs;

    private void Start()
    {
        applyAction = InputSystem.actions.FindAction("Apply");
        exitAction = InputSystem.actions.FindAction("Exit");
    }

    public void Show(Dialog[] dialogs)
    {
        // Null or empty lists are ignored, so no screen opens with nothing to show.
        if(dialogs == null || dialogs.Length == 0)
        {
            return;
        }

        base.Show();

        index = 0;
        if(dialogs == null)
        {
            return;
        }
        currentDialogs = dialogs;

        ShowMessage();
        // Keeps the press that opened the dialog from skipping the first line.
        applyPressed = true;
    }

    public override void Hide(bool clickSound = false)
    {
        base.Hide(clickSound);
        gameObject.SetActive(false);
    }

    void ShowMessage()
    {
        // Reached when the index passes the end; for example, with 3 lines the third press makes
        // the index 3 and closes the dialog.
        if(currentDialogs == null || index >= currentDialogs.Length)
        {
            index = 0;
            currentDialogs = null;
            Hide(true);
            rightView.SetActive(false);
            leftView.SetActive(false);
            return;
        }

        if (currentDialogs[index].sideLeft)
        {
            leftView.SetData(currentDialogs[index].message, characters.GetIcon(currentDialogs[index].idCharacter));
            leftView.SetActive(true);
            rightView.SetActive(false);
        }
        else
        {
            rightView.SetData(currentDialogs[index].message, characters.GetIcon(currentDialogs[index].idCharacter));
            leftView.SetActive(false);
            rightView.SetActive(true);
        }

        gameObject.SetActive(true);
    }

    void Update()
    {
        if(LevelManager.currentInput != "ui")
        {
            return;
        }
        // While another screen is on top, Apply is treated as held, so a press carried back to
        // this view is ignored until released.
        if (currentScreen != this)
        {
            applyPressed = true;
            return;
        }

        if (applyAction.IsPressed())
        {
            if(!applyPressed)
            {
                applyPressed = true;

                // The index is advanced before ShowMessage, which then decides whether to show
                // that line or close.
                index++;
                ShowMessage();
                AudioManager2.PlayClick();
            }
        }
        else
        {
            if (applyPressed)
            {
                applyPressed = false;
            }
        }

        if (exitAction.IsPressed())
        {
            if (!exitPressed)
            {
                exitPressed = true;
                if (!LevelManager.main.menuScreen.isActiveAndEnabled)
                {
                    LevelManager.main.menuScreen.Show();
                }
            }
        }
        else
        {
            if (exitPressed)
            {
                exitPressed = false;
            }
        }
    }
}

[Serializable]
public class Dialog
{
    public string idCharacter;
    [TextArea] public string message;
    /// <summary>
    /// Lines default to the left panel.
    /// </summary>
    public bool sideLeft = true;
}

[Serializable]
public class DialogView
{
    public GameObject root;
    public UnityEngine.UI.Image photo;
    public TextMeshProUGUI tmp;
    public UI_LocalizationItem localization;

    public void SetActive(bool value)
    {
        root.SetActive(value);
    }

    /// <summary>
    /// message is used as a localisation key rather than as the displayed text.
    /// </summary>
    public void SetData(string message, Sprite icon)
    {
        photo.sprite = icon;
        localization.key = message;
        localization.UpdateLocalizationData();
    }
}
