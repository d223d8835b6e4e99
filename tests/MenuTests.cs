// J1 Start, J2 Profile, J3 Options: the Menu scene as a user sees it.
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsSavedProfileVersionAndConsoleLine()
    {
        // A first start with no saves shows the defaults, the version and the console line.
        Start();
        Run("screen");
        Assert.Contains("Main Menu/Name Input/Text: DefaultPlayerName", Output);
        Assert.Contains("Main Menu/Lobby Name Input/Text: Lobby", Output);
        Assert.Contains("Main Menu/Version: v0.1.0", Output);
        Assert.Contains("Console Pro Remote Server is disabled", Output);
        // Starting the game writes the stats file even though no save existed.
        Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "PlayerStatsData.txt")));
    }

    [Fact]
    public void TypedNamesAreSavedAndShownOnTheNextStart()
    {
        Start();
        // Quitting saves the typed names; Restart reuses the same data folder, so they come back.
        Run("type Main Menu/Name Input Smith Anna", "type Main Menu/Lobby Name Input Anvil Hall", "quit");
        Assert.Contains("\"Name\":\"Smith Anna\"", File.ReadAllText(Path.Combine(DataPath, "Saves", "PlayerPreferences.txt")));
        Restart();
        Assert.Equal("Smith Anna", Find<TMP_InputField>("Main Menu/Name Input").text);
        Assert.Equal("Anvil Hall", Find<TMP_InputField>("Main Menu/Lobby Name Input").text);
    }

    [Fact]
    public void SavedProgressionAndStatsAreLoaded()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "Saves"));
        // Written before Start so the game loads it at startup.
        File.WriteAllText(Path.Combine(DataPath, "Saves", "ProgressionData.txt"),
            "{\"FirstTimePlayer\":false,\"levelProgression\":[{\"levelNumber\":1,\"soloStars\":2,\"bandStars\":1,\"partyStars\":0}]}");
        Start();
        Assert.False(SaveData.instance.progressionData.FirstTimePlayer);
        // Player count 1 reads the solo stars, 2, and player count 3 reads the band stars, 1.
        Assert.Equal(2, SaveData.instance.progressionData.GetLevelProgressionStars(1, 1));
        Assert.Equal(1, SaveData.instance.progressionData.GetLevelProgressionStars(1, 3));
    }

    [Fact]
    public void OptionsApplyAndAreSavedWhenClosed()
    {
        Start();
        Run("click Main Menu/Options Button");
        // Master volume defaults to 50.
        Assert.Equal(50, Find<Slider>("Options Menu/Options/Master Volume/Slider").value);
        Run("select Options Menu/Options/Master Volume/Slider 72.6", "select Options Menu/Options/Screen Mode/Dropdown 2",
            "select Options Menu/Options/Resolution/Dropdown 0");
        // The slider value 72.6 is applied and saved as 72.
        Assert.Contains("Wwise RTPC MasterVolume set to 72", Output);
        // Screen mode index 2 is Windowed and resolution index 0 is 1280 x 720.
        Assert.Contains("Screen set to 1280 x 720, Windowed", Output);
        // Changing options saves nothing until the menu is closed.
        Assert.False(File.Exists(Path.Combine(DataPath, "Saves", "PlayerPreferences.txt")));
        Run("click Options Menu/Options/Close");
        Assert.Throws<System.ArgumentException>(() => Find("Options Menu/Options"));
        Assert.Contains("\"MasterVolume\":72", File.ReadAllText(Path.Combine(DataPath, "Saves", "PlayerPreferences.txt")));
        // Only output written after this point is checked, so the earlier volume line cannot
        // satisfy the next assertion.
        int before = Output.Length;
        Restart();
        Assert.Contains("Wwise RTPC MasterVolume set to 72", Output.Substring(before));
        Run("click Main Menu/Options Button");
        Assert.Equal(2, Find<TMP_Dropdown>("Options Menu/Options/Screen Mode/Dropdown").value);
        Assert.Equal(0, Find<TMP_Dropdown>("Options Menu/Options/Resolution/Dropdown").value);
    }

    [Fact]
    public void SavedResolutionMissingFromTheListOpensOnTheFirstEntry()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "Saves"));
        // 1000 x 700 is not in the resolution list, so the dropdown falls back to index 0, while
        // screen mode 1 still shows "Borderless Windowed".
        File.WriteAllText(Path.Combine(DataPath, "Saves", "PlayerPreferences.txt"), "{\"ResolutionX\":1000,\"ResolutionY\":700,\"ScreenMode\":1}");
        Start();
        Run("click Main Menu/Options Button");
        Assert.Equal(0, Find<TMP_Dropdown>("Options Menu/Options/Resolution/Dropdown").value);
        Assert.Equal("Borderless Windowed", Find<TMP_Dropdown>("Options Menu/Options/Screen Mode/Dropdown").captionText.text);
    }

    [Fact]
    public void OptionsInALevelMarkTheGameInOptions()
    {
        Start("Level 1");
        Run("wait 1");
        // Opening options in a level sets the game manager's in-options flag and shows the menu;
        // closing clears the flag.
        GameManager.instance.SetOptions(true);
        Assert.True(GameManager.instance.InOptions);
        Assert.True(Find("Options Menu/Options").activeSelf);
        GameManager.instance.SetOptions(false);
        Assert.False(GameManager.instance.InOptions);
    }
}
