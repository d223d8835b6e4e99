/*
 * Player settings kept as JSON under the key "PlayerPreferences" through SaveSystem. LoadData
 * copies each saved field into this instance and leaves the defaults when no file exists. SaveData
 * writes the whole object back.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerPrefs : IFileData
{
    public string Name = "DefaultPlayerName";

    public string LastIPv4Used = "localhost";
    public string PreferredLobbyName = "Lobby";

    /// <summary>
    /// Range attributes limit only Inspector sliders; values loaded from the file are not clamped.
    /// </summary>
    [Range(0, 100)]
    public int MasterVolume = 50;

    [Range(0, 100)]
    public int MusicVolume = 50;

    [Range(0, 100)]
    public int SFXVolume = 50;

    /// <summary>
    /// PlayerMovement adds this to the target frame rate and divides by 60 to get its mouse
    /// multiplier.
    /// </summary>
    [Range(-50, 50)]
    public int MouseSensitivity = 0;

    public int ResolutionX = 1920;
    public int ResolutionY = 1080;

    public FullScreenMode ScreenMode;

    public void LoadData()
    {
        if (SaveSystem.FileExists("PlayerPreferences"))
        {
            // Fields are copied into this object rather than replacing it, so references held
            // elsewhere, such as through SaveData.instance, stay valid.
            PlayerPrefs LoadedData = SaveSystem.Load<PlayerPrefs>("PlayerPreferences");

            Name = LoadedData.Name;

            MasterVolume = LoadedData.MasterVolume;
            LastIPv4Used = LoadedData.LastIPv4Used;
            PreferredLobbyName = LoadedData.PreferredLobbyName;

            MusicVolume = LoadedData.MusicVolume;
            SFXVolume = LoadedData.SFXVolume;
            MouseSensitivity = LoadedData.MouseSensitivity;

            ResolutionX = LoadedData.ResolutionX;
            ResolutionY = LoadedData.ResolutionY;
            ScreenMode = LoadedData.ScreenMode;
        }
        else Debug.Log("Cannot find PlayerPreferences save file");

    }
    public void SaveData()
    {
        SaveSystem.Save(this, "PlayerPreferences");
    }

    /// <summary>
    /// Only stores the numbers; nothing here applies the resolution.
    /// </summary>
    public void SetResolutionData(int xResolution, int yResolution)
    {
        ResolutionX = xResolution;
        ResolutionY = yResolution;
    }
}
