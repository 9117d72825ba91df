/*
 * Shared set-up: every test starts from a reset host, fresh prefs in a temp file and cleared static
 * game state. Start loads the example's start menu; Play types commands as a player would.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    protected GameTest()
    {
        Host.Reset();
        Host.PrefsPath = prefs;
        LevelManager.NotesTemp.Clear();
        LevelManager.currentInput = "player";
        PlayerData.Instance = null;
        UI_Screen_Base.currentScreen = null;
        UI_Screen_Base.activeScreens.Clear();
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(prefs);
    }

    protected static void Start(params string[] commands)
    {
        Driver.Start();
        Play(commands);
    }

    protected static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Driver.Command(command);
        }
    }

    /// <summary>Plays the commands with Apply held down all the while.</summary>
    protected static void PlayHoldingApply(params string[] commands)
    {
        Host.SetPressed("Apply", true);
        Play(commands);
        Host.SetPressed("Apply", false);
    }

    /// <summary>Loads a scene by build index and lets it wake, as a level's exit does.</summary>
    protected static void Load(int index)
    {
        SceneManager.LoadScene(index);
        Host.Run(0.2f);
    }

    protected static Player Original => Player.all.Find(p => p.original);
    protected static Player Reflection => Player.all.Find(p => !p.original);
    protected static int Scene => SceneManager.GetActiveScene().buildIndex;
    protected static string Focus => Scenes.focusMarks.First(kv => kv.Value.activeSelf).Key.name;

    protected static (int, int) Cell(Component c) => (Mathf.FloorToInt(c.transform.position.x), Mathf.FloorToInt(c.transform.position.z));

    protected static GameObject Obj(string name) => Host.Objects.First(go => go.name == name);

    protected static T Find<T>(string name = null) where T : Component =>
        Host.Objects.Where(go => name == null || go.name == name).Select(go => go.GetComponent<T>()).First(c => c != null);

    protected static string Text(string name) => Obj(name).GetComponent<TextMeshProUGUI>().text;

    protected static string Label(string element) =>
        Host.Objects.First(go => go.name == "label" && go.transform.parent.gameObject.name == element).GetComponent<TextMeshProUGUI>().text;

    protected static void Place(Component c, int x, int z) => c.transform.position = new Vector3(x + 0.5f, 0, z + 0.5f);
}
