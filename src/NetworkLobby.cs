/*
 * Keeps the lobby's chosen level, its target icon and a difficulty line in step across clients.
 * The line is built from the roster size and saved stars. A level pick goes to the server as a
 * command and is echoed to every client by RPC. Starting the game stores the roster-sized level
 * data on the manager before the level scene loads. OnRoomPlayersChanged keeps the difficulty line
 * current.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkLobby : NetworkBehaviour
{
    public static NetworkLobby instance;
    public TextMeshProUGUI lobbyName;
    public TextMeshProUGUI[] playerNames;
    public Transform[] playerPositions;
    [HideInInspector] public NetworkConnection connForAuthority;
    public Button startButton;
    public Button[] LevelSelections;

    public TextMeshProUGUI difficultyText;
    /// <summary>
    /// 1-based: level 1 marks LevelSelections[0].
    /// </summary>
    public int targetLevel = 1;

    public System.Action<NetworkConnection> OnClientReady;
    public System.Action OnLobbyStart;

    public LevelDifficulties levelDifficulty;
    public LevelData levelData;

    private void Awake()
    {
        // Only the first instance is kept; later ones destroy their whole GameObject.
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < LevelSelections.Length; i++)
        {
            // Shows the selected level's icon and hides the rest. The difficulty line is only
            // written when targetLevel falls inside the array.
            if(i == targetLevel - 1)
            {
                LevelSelections[i].transform.Find("Target Icon").gameObject.SetActive(true);
                difficultyText.text = GetDifficultyText();
            }
            else
            {
                LevelSelections[i].transform.Find("Target Icon").gameObject.SetActive(false);
            }
        }

        foreach (var roomPlayer in GameNetworkManager.instance.RoomPlayers)
        {
            roomPlayer.InitializeRoomClient();
        }

        OnClientReady?.Invoke(connectionToClient);

        OnLobbyStart?.Invoke();

        SetDifficulty(levelDifficulty);
        GameNetworkManager.OnRoomPlayersChanged += UpdateLevelProgression;
    }

    void OnDestroy()
    {
        GameNetworkManager.OnRoomPlayersChanged -= UpdateLevelProgression;
    }

    public void GiveAuthority(NetworkConnection conn)
    {
        // Hands client authority to connForAuthority, which Mirror commands need by default, then
        // unsubscribes so this runs only once.
        GetComponent<NetworkIdentity>().AssignClientAuthority(connForAuthority);
        OnClientReady -= GiveAuthority;
    }

    void UpdateLevelProgression() 
    {
        difficultyText.text = GetDifficultyText();
        // Reapplies the stored difficulty so levelData matches the new player count.
        SetDifficulty(levelDifficulty);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetTargetLevel(int targetLevel) 
    {
        // LevelNumber is written on this instance's manager, where StartGame reads it. The command
        // then updates targetLevel and the icons on every client.
        this.targetLevel = targetLevel;
        (NetworkManager.singleton as GameNetworkManager).LevelNumber = targetLevel;

        CmdSetLevel(targetLevel);
    }

    [Command]
    public void CmdSetLevel(int level)
    {
        RpcSetLevel(level);
    }
    [ClientRpc]
    public void RpcSetLevel(int level)
    {
        targetLevel = level;
        for (int i = 0; i < LevelSelections.Length; i++)
        {
            if (i == targetLevel - 1)
            {
                LevelSelections[i].transform.Find("Target Icon").gameObject.SetActive(true);
            }
            else
            {
                LevelSelections[i].transform.Find("Target Icon").gameObject.SetActive(false);
            }
        }

        difficultyText.text = GetDifficultyText();
    }

    public void DeactivateLevelSelection() 
    {
        for (int i = 0; i < LevelSelections.Length; i++)
        {
            LevelSelections[i].interactable = false;
        }
    }

    public string GetDifficultyText() 
    {
        var numPlayers = GameNetworkManager.instance.RoomPlayers.Count;

        string result = "";

        // For example, two players on level 1 give "<b>Duo</b> (2 Players) " followed by that
        // count's saved stars out of 3. One player gets "Player" without the s.
        if (numPlayers >= 3)
        {
            result += "<b>Party</b>";
        }
        else if (numPlayers >= 2)
        {
            result += "<b>Duo</b>";
        }
        else
        {
            result += "<b>Solo</b>";
        }

        result += " (" + numPlayers + " Player" + (numPlayers > 1 ? "s" : "") + ") ";

        var currentStars =  SaveData.instance.progressionData.GetLevelProgressionStars(targetLevel, numPlayers);

        result += currentStars + "/3" + " Stars";

        return result;
    }

    public void SetDifficulty(LevelDifficulties levelDifficulties)
    {
        levelDifficulty = levelDifficulties;

        var numPlayers = GameNetworkManager.instance.RoomPlayers.Count;

        // Three or more players use the party data, two the duo data, and one or none the solo
        // data.
        if (numPlayers >= 3)
        {
            levelData = levelDifficulties.PartyLevelData;
        }
        else if (numPlayers >= 2)
        {
            levelData = levelDifficulties.DuoLevelData;
        }
        else
        {
            levelData = levelDifficulties.SoloLevelData;
        }

    }

    [Command]
    public void CmdStartGame()
    {
        // Runs on the server, so that side stops refreshing the difficulty once the game is
        // starting.
        GameNetworkManager.OnRoomPlayersChanged -= UpdateLevelProgression;

        // Copies the data chosen by the last SetDifficulty call onto the manager before the level
        // scene loads.
        GameNetworkManager.instance.levelData = levelData;

        (NetworkManager.singleton as GameNetworkManager).StartGame();
    }

}
