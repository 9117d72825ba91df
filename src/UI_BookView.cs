/*
 * Shows a book one page at a time. Show stores the pages and displays the first, each new Apply
 * press shows the next, and running past the last page hides the view and forgets the pages. Input
 * is read only while the level is in UI mode and this view is the current screen. Exit opens the
 * menu screen if it is not already open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class UI_BookView : UI_Screen_Base
{
    InputAction applyAction;
    bool applyPressed;

    InputAction exitAction;
    bool exitPressed;

    [SerializeField] public TextMeshProUGUI messageTMP;
    [SerializeField] public UI_LocalizationItem localizationMessage;

    [SerializeField] public Image picture;

    BookPage[] currentPages;
    /// <summary>
    /// Index of the next page to show, because ShowPage increments it after displaying a page.
    /// </summary>
    int pageIndex;

    void Start()
    {
        applyAction = InputSystem.actions.FindAction("Apply");
        exitAction = InputSystem.actions.FindAction("Exit");
    }

    private void Update()
    {
        if (LevelManager.currentInput != "ui")
        {
            return;
        }
        // Marking Apply as pressed while another screen is on top means a key still held when this
        // view returns is ignored until released.
        if (currentScreen != this)
        {
            applyPressed = true;
            return;
        }

        if (applyAction.IsPressed())
        {
            if (!applyPressed)
            {
                applyPressed = true;

                ShowPage();
                AudioManager2.main.PlayAudio("book", AudioType.UI);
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

    public void Show(BookPage[] pages)
    {
        base.Show();
        pageIndex = 0;

        currentPages = pages;
        gameObject.SetActive(true);
        ShowPage();
        // Set after the first page is shown so the press that opened the book does not also turn
        // the page.
        applyPressed = true;
    }

    void ShowPage()
    {
        // For example, with 2 pages Show displays page 0 and leaves the index at 1. One press
        // shows page 1 and the index becomes 2; the next press finds 2 >= 2 and hides. Null pages
        // hide at once.
        if (currentPages == null || pageIndex >= currentPages.Length)
        {
            Hide();
            return;
        }
        localizationMessage.key = currentPages[pageIndex].text;
        localizationMessage.UpdateLocalizationData();

        picture.sprite = currentPages[pageIndex].picture;

        pageIndex++;

        AudioManager2.main.PlayAudio("book", AudioType.UI);
    }

    public override void Hide(bool clickSound = false)
    {
        base.Hide();
        gameObject.SetActive(false);
        currentPages = null;
        pageIndex = 0;
    }
}
