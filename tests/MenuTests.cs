/*
 * Jobs 1 to 6: the start menu, menu navigation, the pause menu, settings, language and save data,
 * driven with the commands a player types.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartMenuTakesUiInputFocusesNewGameAndExitQuits()
    {
        // A fresh prefs file means there is no save yet, so continue is expected to be greyed out.
        Start();
        Assert.Equal("ui", LevelManager.currentInput);
        Assert.IsType<UI_Start>(UI_Screen_Base.currentScreen);
        Assert.Equal("new_game", Focus);
        Assert.False(Find<Button>("continue").interactable);
        // Two steps down from new game reach exit. Applying it only raises Host.QuitRequested,
        // which is how the stub records Application.Quit.
        Play("down", "down", "apply");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void MenuMovesWrapsFollowsTheMouseAndIgnoresExitOnStartMenu()
    {
        // "up" from new game, the first item, wraps round to music at the bottom.
        Start("up");
        Assert.Equal("music", Focus);
        Play("down", "down", "down", "down", "down", "down");
        Assert.Equal("language", Focus);
        // The mouse command puts the pointer at (400, 440), over the sound slider, and focus
        // follows it.
        Play("mouse 400 440");
        Assert.Equal("sound", Focus);
        // Exit does nothing on the start menu: it stays the current screen and stays shown.
        Play("exit");
        Assert.IsType<UI_Start>(UI_Screen_Base.currentScreen);
        Assert.True(Obj("start menu").activeSelf);
    }

    [Fact]
    public void PauseMenuOpensClosesReopensAndLeavesToStartMenu()
    {
        // "apply" starts a game and "exit" opens the pause menu, which takes UI input. A second
        // exit closes it and gives control back to the player.
        Start("apply", "exit");
        UI_LevelMenu menu = LevelManager.main.menuScreen;
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal("ui", LevelManager.currentInput);
        Play("exit");
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal("player", LevelManager.currentInput);
        Play("exit");
        Assert.Same(menu, UI_Screen_Base.currentScreen);
        // From the reopened menu, one step down and apply leave to the start menu at build index
        // 0.
        Play("down", "apply");
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void SettingsSlidersSaveAndApplyVolumesResetAndNextTrackCycles()
    {
        Start("up", "right");
        Assert.Equal(0.45f, PlayerData.Instance.Music, 3);
        Assert.Equal(0.45f, AudioManager2.main.musicSource.volume, 3);
        // A world sound is already playing, so the test can see the new sound volume reach
        // existing sources and not only new ones.
        AudioTemplate loop = AudioManager2.main.PlayAudioInWorld("fairy", AudioType.World, Vector3.zero);
        Play("up", "left");
        Assert.Equal(0.4f, PlayerData.Instance.Sound, 3);
        Assert.Equal(0.4f, loop.source.volume, 3);
        // Settings are saved under player_data as JsonUtility text, and this reads them back to
        // check the stored volumes.
        PlayerData stored = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("player_data"));
        Assert.Equal((0.4f, 0.45f), (stored.Sound, stored.Music));
        // Reset puts both sliders, the playing sources and the saved data back to 0.5.
        Play("up", "up", "up", "apply");
        Assert.Equal("reset_settings", Focus);
        Assert.Equal((0.5f, 0.5f), (Find<Slider>("sound").value, Find<Slider>("music").value));
        Assert.Equal((0.5f, 0.5f), (loop.source.volume, AudioManager2.main.musicSource.volume));
        stored = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("player_data"));
        Assert.Equal((0.5f, 0.5f), (stored.Sound, stored.Music));
        // Next track moves on to music-2, and a second press comes back to music-1.
        Play("down", "apply");
        Assert.Equal("music-2", AudioManager2.main.musicSource.clip.name);
        Play("apply");
        Assert.Equal("music-1", AudioManager2.main.musicSource.clip.name);
    }

    [Fact]
    public void LanguageSelectorSwitchesSavesAndRelabels()
    {
        // "right" on the language selector steps from RU to EN and relabels the menu at once.
        Start("up", "up", "up", "right");
        Assert.Equal(LanguageID.RU, PlayerData.Instance.language);
        Assert.Equal("Новая игра", Label("new_game"));
        Play("right");
        Assert.Equal(LanguageID.EN, PlayerData.Instance.language);
        Assert.Equal("New game", Label("new_game"));
    }

    [Fact]
    public void FinishedLevelIsSavedAndASecondRunContinues()
    {
        // These moves finish level 1 through its door and save levelNum 1 to the prefs file.
        Start("apply", "right", "right", "right", "up", "up", "up", "interact");
        Assert.Equal(1, PlayerData.Instance.levelNum);
        // The prefs path is set again after the reset, so the second run reads the file the first
        // run saved. That save is what makes continue the focused, usable item.
        Host.Reset();
        Host.PrefsPath = prefs;
        Start();
        Assert.Equal("continue", Focus);
        Assert.True(Find<Button>("continue").interactable);
    }
}
