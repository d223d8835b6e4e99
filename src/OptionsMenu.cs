/*
 * Options screen that loads saved preferences into its sliders and dropdowns when it opens. Each
 * element's OnAppliedChanges callback lands in a setter, which writes the value into SaveData's
 * preferences and applies it at once: volumes go to Wwise RTPCs and display settings to
 * Screen.SetResolution. Preferences are saved only when the menu closes. GameManager.InOptions
 * stays true while the menu is open. The screen-mode constants must match the dropdown's option
 * text, because both conversions and the lookup compare strings.
 */
using System;
using TMPro;
using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
    public GameObject optionsContainer;
    public OptionSlider MasterVolumeOption;
    public OptionSlider MusicVolumeOption;
    public OptionSlider SFXVolumeOption;
    public OptionSlider MouseSensitivityOption;
    public OptionDropdown ResolutionOption;
    public OptionDropdown ScreenModeOption;

    private const string _FULLSCREEN = "Fullscreen";
    private const string _BORDERLESSWINDOWED = "Borderless Windowed";
    private const string _WINDOWED = "Windowed";

    void Start()
    {
        InitializeVolumeSettings();
    }

    public void OpenOptionsMenu()
    {
        if (SaveData.instance == null)
        {
            Debug.LogError("Loading Player Prefs from save data failed. Prehaps there is no SaveData object in scene");
            return;
        }
        PlayerPrefs prefs = SaveData.instance.playerPrefs;
        MouseSensitivityOption.slider.value = prefs.MouseSensitivity;
        MasterVolumeOption.slider.value = prefs.MasterVolume;
        MusicVolumeOption.slider.value = prefs.MusicVolume;
        SFXVolumeOption.slider.value = prefs.SFXVolume;
        // The resolution is matched as text such as 1920x1080, so the dropdown labels must use
        // that exact form. An entry that matches nothing falls back to index 0.
        ResolutionOption.dropdown.value = GetDropDownValue(ResolutionOption, prefs.ResolutionX + "x" +  prefs.ResolutionY);
        ScreenModeOption.dropdown.value = GetDropDownValue(ScreenModeOption, ConvertScreenMode(prefs.ScreenMode));
        optionsContainer.SetActive(true);
        if (GameManager.instance)
        {
            GameManager.instance.InOptions = true;
        }
        SoundProfileManager.instance.PlaySoundEvent(UIType.Menu, "positive");
    }

    public void CloseOptionsMenu()
    {
        // The setters below only assign fields on playerPrefs; this call is where those changes
        // are saved.
        SaveData.instance.playerPrefs.SaveData();
        optionsContainer.SetActive(false);
        if (GameManager.instance)
        {
            GameManager.instance.InOptions = false;
        }
        SoundProfileManager.instance.PlaySoundEvent(UIType.Menu, "neutral");
    }

    /// <summary>
    /// Searches the options in order for the one whose label equals id. If none matches, such as a
    /// saved resolution the dropdown does not list, it returns 0, the first option.
    /// </summary>
    public int GetDropDownValue(OptionDropdown optionDropdown, string id)
    {
        for (int i = 0; i < optionDropdown.dropdown.options.Count; i++)
        {
            if (id == optionDropdown.dropdown.options[i].text)
            {
                return i;
            }
        }
        return 0;
    }

    private void InitializeVolumeSettings()
    {
        // SaveData.instance must already exist here; unlike OpenOptionsMenu, this method does not
        // check it for null.
        AkSoundEngine.SetRTPCValue("MasterVolume", SaveData.instance.playerPrefs.MasterVolume);
        AkSoundEngine.SetRTPCValue("MusicVolume", SaveData.instance.playerPrefs.MusicVolume);
        AkSoundEngine.SetRTPCValue("SFXVolume", SaveData.instance.playerPrefs.SFXVolume);
    }

    #region UPDATE OPTIONS

    public void SetMasterVolume(OptionElement data)
    {
        // Slider values are truncated to int, so 72.6 is stored and sent as 72.
        SaveData.instance.playerPrefs.MasterVolume = (int)data.value;
        AkSoundEngine.SetRTPCValue("MasterVolume", (int)data.value);
    }

    public void SetMusicVolume(OptionElement data)
    {
        SaveData.instance.playerPrefs.MusicVolume = (int)data.value;
        AkSoundEngine.SetRTPCValue("MusicVolume", (int)data.value);
    }

    public void SetSFXVolume(OptionElement data)
    {
        SaveData.instance.playerPrefs.SFXVolume = (int)data.value;
        AkSoundEngine.SetRTPCValue("SFXVolume", (int)data.value);
    }

    public void SaveSensitivityData(OptionElement data)
    {
        SaveData.instance.playerPrefs.MouseSensitivity = (int)data.value;
    }

    public void SaveResolutionData(OptionElement data)
    {
        // The label is split on 'x', so 1920x1080 gives 1920 and 1080. The saved screen mode is
        // kept.
        string[] res = (data as OptionDropdown).dropdown.options[(int)data.value].text.Split('x');
        Screen.SetResolution(int.Parse(res[0]), int.Parse(res[1]), SaveData.instance.playerPrefs.ScreenMode);
        SaveData.instance.playerPrefs.SetResolutionData(int.Parse(res[0]), int.Parse(res[1]));
    }

    public void SaveScreenModeData(OptionElement data)
    {
        string mode = (data as OptionDropdown).dropdown.options[(int)data.value].text;
        FullScreenMode fsMode = ConvertScreenMode(mode);
        // Keeps the saved resolution and changes only the screen mode.
        Screen.SetResolution(SaveData.instance.playerPrefs.ResolutionX, SaveData.instance.playerPrefs.ResolutionY, fsMode);
        SaveData.instance.playerPrefs.ScreenMode = fsMode;
    }
    #endregion

    public string ConvertScreenMode(FullScreenMode screenMode)
    {
        switch (screenMode)
        {
            case FullScreenMode.ExclusiveFullScreen:
                return _FULLSCREEN;
            case FullScreenMode.FullScreenWindow:
                return _BORDERLESSWINDOWED;
            case FullScreenMode.Windowed:
                return _WINDOWED;
        }
        // Any mode not listed, such as MaximizedWindow, maps to the fullscreen label.
        return _FULLSCREEN;
    }

    public FullScreenMode ConvertScreenMode(string value)
    {
        switch (value)
        {
            case _FULLSCREEN:
                return FullScreenMode.ExclusiveFullScreen;
            case _BORDERLESSWINDOWED:
                return FullScreenMode.FullScreenWindow;
            case _WINDOWED:
                return FullScreenMode.Windowed;
        }
        // Unknown text falls back to exclusive fullscreen, matching the other overload.
        return FullScreenMode.ExclusiveFullScreen;
    }
}
