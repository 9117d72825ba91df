/*
 * Runs the game at a fixed step: registers the scenes, loads the start menu, turns each typed
 * command into held or pressed input, and describes what a player would see.
 */
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Every timed wait below is given in seconds at the fixed Step, so 0.1 s is five steps of 0.02 s
/// and 0.3 s is fifteen.
/// </summary>
public static class Driver
{
    public const float Step = 0.02f;

    public static void Start()
    {
        // Describe formats slider values with "0.0#" under the current culture, so fixing it to
        // invariant keeps a dot as the decimal mark on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene(0);
        // The start menu ignores input for its first second.
        Host.Run(1.2f, Step);
    }

    public static void Command(string line)
    {
        // Runs of spaces are dropped, so "  mouse  10 20" still reads as three words; a blank line
        // yields no words and falls to the usage line.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "up": Move(Vector2.up); break;
            case "down": Move(Vector2.down); break;
            case "left": Move(Vector2.left); break;
            case "right": Move(Vector2.right); break;
            case "interact": Press("Interact"); break;
            case "apply": Press("Apply"); break;
            case "exit": Press("Exit"); break;
            // When Numbers fails, the guard makes this case not match, so "mouse 10" or "mouse a
            // b" prints the usage line; words after the second number are ignored.
            case "mouse" when Numbers(words, 2, out float[] position):
                Host.MousePosition = new Vector2(position[0], position[1]);
                Host.Run(0.1f, Step);
                break;
            case "wait" when Numbers(words, 1, out float[] seconds): Host.Run(seconds[0], Step); break;
            default: Console.WriteLine("commands: up, down, left, right, interact, apply, exit, mouse X Y, wait SECONDS, quit"); break;
        }
    }

    /// <summary>
    /// Reads the numbers after the command word; a missing or mistyped one makes the command unknown.
    /// </summary>
    private static bool Numbers(string[] words, int count, out float[] numbers)
    {
        // The array is made first so the out parameter is set even when parsing stops early.
        numbers = new float[count];
        for (int i = 0; i < count; i++)
        {
            // Word 0 is the command, so number i is word i + 1; for "wait 2" with count 1 it
            // parses words[1].
            if (words.Length <= i + 1 || !float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Holds Move until every step, teleport and bounce it started is over, so one command is one
    /// cell.
    /// </summary>
    private static void Move(Vector2 direction)
    {
        Host.SetMove(direction);
        float time = 0f;
        // A do-while gives at least one frame. The loop holds Move for at least 0.1 s so motion
        // can begin, then keeps it held while any player is stepping, teleporting or bouncing,
        // capped at 3 s, which is about 150 frames.
        do
        {
            Host.Frame(Step);
            time += Step;
        }
        while (time < 0.1f || time < 3f && Player.all.Exists(p => p.IsMove || p.TeleportationProcess || p.BounceProcess));
        // Releasing Move and then settling for 0.3 s keeps a held direction from carrying into the
        // next cell.
        Host.SetMove(Vector2.zero);
        Host.Run(0.3f, Step);
    }

    private static void Press(string action)
    {
        // The action stays down for 0.1 s so at least one frame sees it, then goes up before the
        // 0.3 s settle.
        Host.SetPressed(action, true);
        Host.Run(0.1f, Step);
        Host.SetPressed(action, false);
        Host.Run(0.3f, Step);
    }

    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        UI_Screen_Base screen = UI_Screen_Base.currentScreen;
        text.AppendLine("[" + SceneManager.GetActiveScene().name + "] input: " + LevelManager.currentInput + ", screen: " + (screen != null ? screen.name : "-"));
        foreach ((string name, Func<string> state) in Scenes.watches)
        {
            string value = state();
            // A watch that returns null is left out, which hides objects that are inactive or not
            // in play.
            if (value != null)
            {
                text.AppendLine("  " + name + ": " + value);
            }
        }
        foreach (GameObject go in Host.Objects)
        {
            if (!go.activeInHierarchy || !go.TryGetComponent(out TextMeshProUGUI tmp) || string.IsNullOrEmpty(tmp.text))
            {
                continue;
            }
            // A message shows while its animation plays.
            if (go.TryGetComponent(out UI_Message message) && message.animator.time >= message.animator.clipLength)
            {
                continue;
            }
            Transform parent = go.transform.parent;
            // A text whose parent has a focus mark is a menu element. "> " marks the one whose
            // mark is active. A slider adds its value, 0.75 as " 0.75" and 0.5 as " 0.5", and a
            // non-interactable button adds " (disabled)".
            if (parent != null && Scenes.focusMarks.TryGetValue(parent.gameObject, out GameObject focus))
            {
                string value = parent.TryGetComponent(out UI_InputElement_Slider slider) ? " " + slider.slider.value.ToString("0.0#")
                    : parent.TryGetComponent(out UI_InputElement_Button button) && !button.button.interactable ? " (disabled)" : "";
                text.AppendLine((focus.activeSelf ? "  > " : "    ") + tmp.text + value);
            }
            else
            {
                text.AppendLine("  " + go.name + ": " + tmp.text);
            }
        }
        // TrimEnd drops the final line break left by the last AppendLine.
        return text.ToString().TrimEnd();
    }
}
