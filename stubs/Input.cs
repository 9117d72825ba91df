// Stand-in for the Input System package (UnityEngine.InputSystem): the project-wide actions Move,
// Interact, Apply and Exit, and the mouse position, all set by the host.
using System.Collections.Generic;

namespace UnityEngine.InputSystem;

public static class InputSystem
{
    static InputActionAsset asset;

    public static InputActionAsset actions => asset ??= new InputActionAsset();

    internal static void Reset()
    {
        asset = null;
        Mouse.current.position.value = Vector2.zero;
    }
}

public class InputActionAsset
{
    readonly Dictionary<string, InputAction> map = new Dictionary<string, InputAction>();

    public InputActionAsset()
    {
        foreach (string name in new[] { "Move", "Interact", "Apply", "Exit" }) map[name] = new InputAction(name);
    }

    public InputAction FindAction(string actionNameOrId) => map.TryGetValue(actionNameOrId, out InputAction action) ? action : null;
}

public class InputAction
{
    internal Vector2 vector;
    internal bool pressed;

    public InputAction(string name) { this.name = name; }

    public string name { get; }

    public TValue ReadValue<TValue>() where TValue : struct
    {
        if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)vector;
        if (typeof(TValue) == typeof(float)) return (TValue)(object)(pressed ? 1f : 0f);
        return default;
    }

    /// <summary>
    /// Here any nonzero vector counts as pressed. Unity compares the control's actuation against a
    /// press point threshold.
    /// </summary>
    public bool IsPressed() => pressed || vector != Vector2.zero;
}

public class Mouse
{
    public static Mouse current { get; } = new Mouse();

    public Vector2Control position { get; } = new Vector2Control();
}

public class Vector2Control
{
    internal Vector2 value;

    public Vector2 ReadValue() => value;
}
