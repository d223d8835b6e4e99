/*
 * Fills the player-name and lobby-name fields from saved preferences at startup. Each save method
 * copies its field back into the preferences and writes them to storage at once.
 */
using TMPro;
using UnityEngine;

public class LobbyButtons : MonoBehaviour
{
    public TMP_InputField nameInputField;
    public TMP_InputField lobbyNameInputField;

    // Start is called before the first frame update
    void Start()
    {
        nameInputField.text = SaveData.instance.playerPrefs.Name;
        lobbyNameInputField.text = SaveData.instance.playerPrefs.PreferredLobbyName;
    }

    public void SaveNameInput() 
    {
        SaveData.instance.playerPrefs.Name = nameInputField.text;
        SaveData.instance.playerPrefs.SaveData();
    }

    public void SaveLobbyNameInput() 
    {
        SaveData.instance.playerPrefs.PreferredLobbyName = lobbyNameInputField.text;
        SaveData.instance.playerPrefs.SaveData();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
