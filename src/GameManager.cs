/*
 * Kept across scenes, one only. It loads PlayerData before the start menu reads it, applies the
 * stored volumes, and starts or continues the game. Scenes go by build index: 0 is the start menu,
 * 1 and up are the levels, and PlayerData.levelNum counts the finished ones.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public string playerDataKey = "player_data";
    public PlayerData.InitPlayerData initPlayerData = new PlayerData.InitPlayerData();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        PlayerData data = new PlayerData(playerDataKey);
        PlayerData.Load(ref data, initPlayerData);
    }

    private void Start()
    {
        UI_SettingsScreen.SetupCurrentSettings();
    }

    public void NewGame()
    {
        PlayerData data = PlayerData.Instance;
        PlayerData.Reset(ref data, initPlayerData);
        LevelManager.NotesTemp.Clear();
        SceneManager.LoadScene(1);
    }

    public void ContinueGame()
    {
        // After the last level, Continue plays the last level again.
        SceneManager.LoadScene(Mathf.Min(PlayerData.Instance.levelNum + 1, SceneManager.sceneCountInBuildSettings - 1));
    }
}
