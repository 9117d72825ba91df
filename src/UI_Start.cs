/*
 * Start menu screen. On start it forces UI input, turns off Exit-to-hide, makes Continue clickable
 * only when PlayerData.levelNum is above 0, and shows itself. Its buttons start a new game,
 * continue, or quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_Start : UI_Screen_Input
{
    [SerializeField]
    private Button startButton;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Button exitButton;

    public override void OnStart()
    {
        exitAction = null; // Выключаем блок кнопок выхода

        LevelManager.currentInput = "ui";
        continueButton.interactable = PlayerData.Instance.levelNum > 0;
        // The index counts the screen's UI_InputElement children in hierarchy order, so it depends
        // on the scene layout.
        DefaultSelectedElement = (PlayerData.Instance.levelNum > 0) ? 4 : 3;
        Show();
    }

    public void Start_Click()
    {
        GameManager.Instance.NewGame();
        AudioManager2.PlayClick();
    }

    public void Continue_Click()
    {
        GameManager.Instance.ContinueGame();
        AudioManager2.PlayClick();
    }

    public void Exit_Click()
    {
        Application.Quit();
        AudioManager2.PlayClick();
    }
}
