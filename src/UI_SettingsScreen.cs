/*
 * Sound and music volume sliders. Start loads them from PlayerData, and after that each change is
 * saved to PlayerData and AudioManager2 applies the volumes again. Without PlayerData, both slider
 * values go straight to AudioManager2. Reset sets both volumes to 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_SettingsScreen : MonoBehaviour
{
    public Slider soundSlider;
    public Slider musicSlider;

    private void Start()
    {
        if (PlayerData.Instance != null)
        {
            // The values are set before the listeners are added, so loading them does not trigger
            // a save.
            SetupCurrentSettingsUI();
        }
        soundSlider.onValueChanged.AddListener((float val) =>
        {
            if (PlayerData.Instance != null)
            {
                // Each slider move saves to PlayerData straight away.
                PlayerData.Instance.Sound = val;
                PlayerData.Instance.SaveData();
                AudioManager2.main.UpdateVolumeSettings();
            }
            else
            {
                // Without PlayerData, nothing is stored and the current values of both sliders are
                // applied directly.
                AudioManager2.main.UpdateVolumeSettings(soundSlider.value, musicSlider.value);
            }            
        });
        musicSlider.onValueChanged.AddListener((float val) =>
        {
            if (PlayerData.Instance != null)
            {
                PlayerData.Instance.Music = val; 
                PlayerData.Instance.SaveData();
                AudioManager2.main.UpdateVolumeSettings();
            }
            else
            {
                AudioManager2.main.UpdateVolumeSettings(soundSlider.value, musicSlider.value);
            }
        });
    }

    void Update()
    {
        
    }

    public void HideScreen()
    {
        gameObject.SetActive(false);
        AudioManager2.PlayClick();
    }

    public void NextMusicTrack()
    {
        AudioManager2.main.NextMusicTrack(true);
    }

    private void SetupCurrentSettingsUI()
    {
        soundSlider.value = PlayerData.Instance.Sound;
        musicSlider.value = PlayerData.Instance.Music;
    }

    /// <summary>
    /// Static, so it can reapply the stored volumes without a settings screen.
    /// </summary>
    public static void SetupCurrentSettings()
    {
        if (AudioManager2.main != null)
        {
            AudioManager2.main.UpdateVolumeSettings();
        }
    }

    public void ResetToDefault()
    {
        if (PlayerData.Instance != null)
        {
            PlayerData.Instance.Sound = 0.5f;
            PlayerData.Instance.Music = 0.5f;
            SetupCurrentSettings();
            // Changing the slider values here fires the listeners added in Start, which save the
            // new values.
            SetupCurrentSettingsUI();
        }
    }
}
