/*
 * Pause menu that plays one animator clip forward to show and backward to hide, controlled by the
 * speed_multiplier float. Animation events at the clip's ends stop playback, and the event at the
 * start also deactivates the menu after a hide. Its buttons restart the level, return to the start
 * menu or quit.
 */
using UnityEngine;

public class UI_LevelMenu : UI_Screen_Input
{
    public Animator animator;
    private bool animationFinished = true;

    public override void Show(bool clickSound = false)
    {
        base.Show(clickSound);
        animator.SetFloat("speed_multiplier", 1f);
        if (animationFinished)
        {
            animationFinished = false;
        }
    }

    public override void Hide(bool clickSound = false)
    {
        base.Hide(clickSound);
        animator.SetFloat("speed_multiplier", -1f);
        if (animationFinished)
        {
            animationFinished = false;
        }
    }

    public void ShowingAnimationBegin()
    {
        // A value of -1 means the reverse (hide) run has reached the start. Clearing exitPressed,
        // which the base Update only ever sets, lets Exit close the menu again after the next
        // Show.
        if (animator.GetFloat("speed_multiplier") == -1f)
        {
            animator.SetFloat("speed_multiplier", 0f);
            animationFinished = true;
            gameObject.SetActive(false);
            exitPressed = false;
        }
    }

    public void ShowingAnimationEnd()
    {
        // A value of 1 means the forward (show) run has finished, so playback is frozen here.
        if (animator.GetFloat("speed_multiplier") == 1f)
        {
            animator.SetFloat("speed_multiplier", 0f);
            animationFinished = true;
        }
    }

    public void Click_Restart()
    {
        LevelManager.main.Restart();
        AudioManager2.PlayClick();
    }

    public void Click_ToMainMenu()
    {
        LevelManager.main.ToStartMenu();
        AudioManager2.PlayClick();
    }

    public void Click_GameExit()
    {
        Application.Quit();
        AudioManager2.PlayClick();
    }
}
