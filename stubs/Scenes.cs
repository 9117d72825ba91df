// Stand-in for UnityEngine.SceneManagement: scenes are builders registered by the host in build
// order; a load happens at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public Scene(string name, int buildIndex)
    {
        this.name = name;
        this.buildIndex = buildIndex;
    }

    public string name { get; }
    public int buildIndex { get; }
}

public static class SceneManager
{
    internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
    /// <summary>
    /// Before any load the active scene has index -1 and an empty name; in a Unity player a loaded
    /// scene is always active.
    /// </summary>
    static Scene active = new Scene("", -1);
    static int pending = -1;

    public static int sceneCountInBuildSettings => scenes.Count;

    public static Scene GetActiveScene() => active;

    public static void LoadScene(string sceneName)
    {
        int index = scenes.FindIndex(s => s.name == sceneName);
        if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        else pending = index;
    }

    public static void LoadScene(int sceneBuildIndex)
    {
        if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count) Debug.LogError($"Cannot load scene: Invalid scene build index {sceneBuildIndex}.");
        else pending = sceneBuildIndex;
    }

    // Destroys every object not kept by DontDestroyOnLoad, then builds the new scene.
    internal static void LoadPending()
    {
        if (pending < 0) return;
        int index = pending;
        pending = -1;
        foreach (GameObject go in Engine.objects.ToArray())
        {
            if (!go.destroyed && go.transform.parent is null && !go.keepOnLoad) Object.DestroyImmediate(go);
        }
        active = new Scene(scenes[index].name, index);
        scenes[index].build();
    }

    internal static void Reset()
    {
        scenes.Clear();
        active = new Scene("", -1);
        pending = -1;
    }
}
