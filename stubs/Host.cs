// Stand-in extra, not part of Unity: the host that registers scenes, runs frames and sets input,
// for the example program and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Host
{
    public static string PrefsPath { get; set; } = "PlayerPrefs.json";
    public static bool QuitRequested { get; internal set; }

    public static Vector2 MousePosition
    {
        get => Mouse.current.position.value;
        set => Mouse.current.position.value = value;
    }

    // All live objects, inactive ones too.
    public static IEnumerable<GameObject> Objects => Engine.objects.Where(o => !o.destroyed).ToArray();

    public static void AddScene(string name, Action build) => SceneManager.scenes.Add((name, build));

    public static void SetPressed(string action, bool pressed) => Action(action).pressed = pressed;
    public static void SetMove(Vector2 value) => Action("Move").vector = value;

    static InputAction Action(string name) =>
        UnityEngine.InputSystem.InputSystem.actions.FindAction(name) ?? throw new ArgumentException($"No input action '{name}'.", nameof(name));

    public static void Frame(float deltaTime)
    {
        Time.Advance(deltaTime);
        Engine.frame++;
        Engine.SyncAll();
        Engine.StartPending();
        // FixedUpdate runs once per Frame call, with that frame's own step. Unity runs it zero or
        // more times per frame, on a fixed timestep apart from the frame time.
        Engine.CallAll("FixedUpdate");
        Physics.Step();
        Engine.CallAll("Update");
        Engine.RunCoroutines(false);
        foreach (Component c in Engine.components.ToArray())
        {
            if (c is Animator animator && animator.isActiveAndEnabled) animator.Step(Time.deltaTime);
            else if (c is AudioSource source && !source.destroyed) source.Step(Time.unscaledDeltaTime);
        }
        Engine.RunCoroutines(true);
        Engine.FlushDestroy();
        SceneManager.LoadPending();
        Engine.FlushDestroy();
    }

    public static void Run(float seconds, float step = 0.02f)
    {
        int frames = (int)Math.Ceiling(seconds / step - 1e-4);
        for (int i = 0; i < frames; i++) Frame(step);
    }

    public static void Reset()
    {
        foreach (GameObject go in Engine.objects.ToArray())
        {
            if (!go.destroyed && go.transform.parent is null) Object.DestroyImmediate(go);
        }
        Engine.Reset();
        Physics.Reset();
        SceneManager.Reset();
        Time.Reset();
        UnityEngine.InputSystem.InputSystem.Reset();
        PlayerPrefs.Reset();
        Random.Seed(0);
        QuitRequested = false;
    }
}
