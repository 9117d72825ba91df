/*
 * Shared registry of UI screens. Every screen adds itself to all on Awake. Show adds the screen to
 * activeScreens, makes it current and switches LevelManager input to "ui". Hide removes it, makes
 * the most recently shown remaining screen current, and switches input back to "player" when no
 * other registered screen is active and enabled. Subclasses extend Show and Hide and call the base
 * versions.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_Screen_Base : MonoBehaviour
{
    public static List<UI_Screen_Base> all = new List<UI_Screen_Base>();
    public static List<UI_Screen_Base> activeScreens = new List<UI_Screen_Base>();
    public static UI_Screen_Base currentScreen = new UI_Screen_Base();

    private void Awake()
    {
        if (!all.Contains(this))
        {
            all.Add(this);
        }
    }

    /// <summary>
    /// Clears the static lists so they never hold a destroyed screen.
    /// </summary>
    private void OnDestroy()
    {
        if (all.Contains(this))
        {
            all.Remove(this);
        }
        if (activeScreens.Contains(this))
        {
            activeScreens.Remove(this);
        }
    }

    public virtual void Show(bool clickSound = false)
    {
        if (LevelManager.main != null)
        {
            LevelManager.currentInput = "ui";
        }
        if (clickSound == true)
        {
            AudioManager2.PlayClick();
        }
        if (!activeScreens.Contains(this))
        {
            activeScreens.Add(this);
        }
        currentScreen = this;
    }

    public virtual void Hide(bool clickSound = false)
    {
        if (clickSound == true)
        {
            AudioManager2.PlayClick();
        }
        // Counts the other screens by isActiveAndEnabled rather than by activeScreens. For
        // example, hiding a note while the menu object is active keeps the input on "ui".
        if (ActiveScreensCount(this) == 0)
        {
            LevelManager.currentInput = "player";
        }
        if (activeScreens.Contains(this))
        {
            activeScreens.Remove(this);
        }
        // For example, Show A, then Show B, then Hide B leaves A current.
        if (activeScreens.Count > 0)
        {
            currentScreen = activeScreens[activeScreens.Count - 1];
        }
        else
        {
            currentScreen = null;
        }
    }

    /// <summary>
    /// With no except argument, every active screen is counted.
    /// </summary>
    public static int ActiveScreensCount(UI_Screen_Base except = null)
    {
        int count = 0;
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i] != except && all[i].isActiveAndEnabled)
            {
                count++;
            }
        }
        return count;
    }
}
