/*
 * The manager of each level: it holds the level's views, the input mode ("player" in play, "ui"
 * while a screen is up), the notes read so far and the fragments merged in this run. Exit in play
 * opens the pause menu. Finish, called by the level's exit, saves the progress and goes on to the
 * next level, or to the start menu after the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public static LevelManager main;
    public static string currentInput = "player";
    /// <summary>
    /// IDs of the notes read; static, so they stay read when the level restarts.
    /// </summary>
    public static List<string> NotesTemp = new List<string>();

    public bool finish;
    public UI_Message messageView;
    public UI_BookView bookView;
    public UI_NoteView noteView;
    public UI_Dialog dialogView;
    public UI_LevelMenu menuScreen;
    public GameObject collapseVFX;
    public int FragmentsOfMindTemp;

    private InputAction exitAction;
    private bool exitPressed;

    private void Awake()
    {
        main = this;
        currentInput = "player";
    }

    private void Start()
    {
        exitAction = InputSystem.actions.FindAction("Exit");
    }

    private void Update()
    {
        // Edge-triggered like the views; the menu closes itself on its own Exit handling, and stays
        // active until its hide animation ends, so that press does not open it again.
        if (exitAction.IsPressed())
        {
            if (!exitPressed)
            {
                exitPressed = true;
                if (currentInput == "player" && !menuScreen.isActiveAndEnabled)
                {
                    menuScreen.Show();
                }
            }
        }
        else
        {
            exitPressed = false;
        }
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void ToStartMenu()
    {
        SceneManager.LoadScene(0);
    }

    public void UpdateNotes()
    {
        if (PlayerData.Instance == null)
        {
            return;
        }
        PlayerData.Instance.collectedNotes = NotesTemp.Count;
        PlayerData.Instance.SaveData();
    }

    public void Finish()
    {
        if (finish)
        {
            return;
        }
        finish = true;
        int level = SceneManager.GetActiveScene().buildIndex;
        if (PlayerData.Instance != null)
        {
            PlayerData.Instance.collectedParts += FragmentsOfMindTemp;
            PlayerData.Instance.levelNum = Mathf.Max(PlayerData.Instance.levelNum, level);
            PlayerData.Instance.SaveData();
        }
        SceneManager.LoadScene(level + 1 < SceneManager.sceneCountInBuildSettings ? level + 1 : 0);
    }
}
