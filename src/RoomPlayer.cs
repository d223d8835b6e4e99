/*
 * Runs each networked lobby player: it places the avatar in its lobby slot, syncs names and the
 * lobby list, and starts the game on the first player's request. It also watches connections
 * during play. The server pings each registered client through a TargetRpc, and the client answers
 * with a Command. Clients that stay silent pause every other client and are dropped after 30
 * seconds. The client and ping dictionaries are created in OnStartAuthority on the server, but
 * commands and pings read and write them on the RoomPlayer attached to NetworkCommands.instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using Mirror;
using TMPro;

public class RoomPlayer : NetworkBehaviour
{
    /// <summary>
    /// Caches NetworkLobby.instance on first access; it stays null, and callers skip lobby work,
    /// until a lobby exists.
    /// </summary>
    private NetworkLobby Room
    {
        get
        {
            if (room == null) { return room = NetworkLobby.instance; }
            return room;
        }
    }
    private GameNetworkManager GameNetworkManager
    {
        get
        {
            if (gameNetworkManager != null) { return gameNetworkManager; }
            return gameNetworkManager = NetworkManager.singleton as GameNetworkManager;
        }
    }
    
    #region Client Handling
    /// <summary>
    /// On the server the tracking tables are created and pruned whenever room players change. A
    /// client instead starts its registration handshake with the server.
    /// </summary>
    public override void OnStartAuthority()
    {
        if (isServer)
        {
            clients = new Dictionary<NetworkIdentity, bool>();
            clientPingTimes = new Dictionary<NetworkIdentity, float>();
            GameNetworkManager.OnRoomPlayersChanged += UpdateClientList;
        }
        else
        {
            CmdUpdateServerClients();
        }
    }

    /// <summary>
    /// Removes at most one stale entry per call: the first identity whose RoomPlayer is no longer
    /// in RoomPlayers, and only when the list has shrunk below the tracked count.
    /// </summary>
    void UpdateClientList()
    {
        if (GameNetworkManager.instance.RoomPlayers.Count < clients.Count)
        {
            NetworkIdentity targetIdentity = null;
            foreach (NetworkIdentity identity in clients.Keys)
            {
                if (!GameNetworkManager.instance.RoomPlayers.Contains(identity.GetComponent<RoomPlayer>()))
                {
                    targetIdentity = identity;
                    break;
                }
            }

            if (targetIdentity)
            {
                clients.Remove(targetIdentity);
                clientPingTimes.Remove(targetIdentity);
            }
        }
    }
    
    [Command]
    public void CmdUpdateServerClients()
    {
        RpcUpdateServerClients(GameNetworkManager.instance.GetLocalIPv4());
    }

    [ClientRpc]
    public void RpcUpdateServerClients(string ip)
    {
        if (hasAuthority)
        {
            CmdUpdateClient(GetComponent<NetworkIdentity>());
        }
    }

    [Command]
    public void CmdUpdateClient(NetworkIdentity identity)
    {
        NetworkCommands.instance.GetComponent<RoomPlayer>().clients.Add(identity, true);
        NetworkCommands.instance.GetComponent<RoomPlayer>().clientPingTimes.Add(identity, 0);
    }
    
    void Update()
    {
        if (!hasAuthority)
        {
            transform.Find("Name Tag").LookAt(Camera.main.transform);
        }
        if (hasAuthority && isServer)
        {
            // Server side of the ping loop: each entry marked true (answered) is reset and pinged
            // again. Each entry still false adds unscaled frame time, so the count runs on while
            // the game is paused.
            if (GameManager.instance != null && GameManager.instance.CanStartGame)
            {
                List<NetworkIdentity> clientIdentities = clients.Keys.ToList();

                bool pauseGame = false;
                NetworkIdentity pauseIdentity = null;
                foreach (NetworkIdentity identity in clientIdentities)
                {
                    // A destroyed identity sets pauseIdentity to null, which lets the cleanup
                    // below run unless a later client is still stalled.
                    if (identity == null) { pauseIdentity = identity; continue; }
                    if (clients[identity])
                    {
                        clients[identity] = false;
                        clientPingTimes[identity] = 0;
                        CheckPing(identity);
                    }
                    else
                    {
                        clientPingTimes[identity] += Time.unscaledDeltaTime;
                        var time = clientPingTimes[identity];

                        // Between 0.5 and 30 seconds without an answer, the countdown shows the
                        // whole seconds left. At time 12.7 that is (int)17.3 = 17.
                        if (time >= 0.5f && time <= 30)
                        {
                            UpdateDisconnectPage("Waiting for " + identity.GetComponent<RoomPlayer>().DisplayName + " to reconnect... \n " + ((int)(30 - time)));
                            pauseGame = true;
                            pauseIdentity = identity;
                        }
                        else if (time > 30) //discconnected for to long
                        {
                            Debug.Log("KICK THE CLIENT");
                            identity.connectionToClient?.Disconnect();
                        }
                    }
                }

                // Null keys are pruned by rebuilding both dictionaries, since removing them while
                // enumerating would throw. This runs only when no stalled client was found this
                // frame.
                if (pauseIdentity == null)
                {
                    Dictionary<NetworkIdentity, bool> newClients = new Dictionary<NetworkIdentity, bool>();
                    Dictionary<NetworkIdentity, float> newClientPingTimes = new Dictionary<NetworkIdentity, float>();
                    foreach(KeyValuePair<NetworkIdentity, bool> client in clients)
                    {
                        if (client.Key != null)
                        {
                            newClients.Add(client.Key, client.Value);
                        }
                    }
                    foreach(KeyValuePair<NetworkIdentity, float> clientPingTime in clientPingTimes)
                    {
                        if (clientPingTime.Key != null)
                        {
                            newClientPingTimes.Add(clientPingTime.Key, clientPingTime.Value);

                        }
                    }
                    clients = newClients;
                    clientPingTimes = newClientPingTimes;
                }

                // Pause or unpause is broadcast only on a state change, so the RPC is not sent
                // every frame.
                if (!GameManager.instance.GamePaused && pauseGame)
                {
                    Debug.Log("PAUSE THE GAME");
                    PauseGame(pauseIdentity, true);
                }
                else if (GameManager.instance.GamePaused && !pauseGame)
                {
                    PauseGame(pauseIdentity, false);
                }
            }
        }

        if (hasAuthority && !isServer)
        {
            // Client side: PingServer and StartPing reset this timer. If 0.5 seconds pass without
            // a ping, the client pauses locally, and it unpauses once pings resume.
            if (GameManager.instance != null && GameManager.instance.CanStartGame)
            {
                clientPingTime += Time.unscaledDeltaTime;
                if (clientPingTime >= 0.5)
                {
                    HUD.instance.DisconnectPage.GetComponentInChildren<TextMeshProUGUI>(true).text = "Waiting to reconnect...";
                    GameManager.instance.PauseGame();
                    pausedForPing = true;
                }
                else if (pausedForPing)
                {
                    GameManager.instance.UnPauseGame();
                    pausedForPing = false;
                }
            }
        }
    }

    /// <summary>
    /// Seconds since this client last got a server ping; reset through NetworkCommands.instance's
    /// RoomPlayer.
    /// </summary>
    float clientPingTime = 0;
    bool pausedForPing;
    
    [ClientRpc]
    public void UpdateDisconnectPage(string text)
    {
        HUD.instance.DisconnectPage.GetComponentInChildren<TextMeshProUGUI>(true).text = text;
    }

    [ClientRpc]
    void PauseGame(NetworkIdentity identity, bool pause)
    {
        // The stalled player's own object skips the pause, so only the others freeze.
        if (GetComponent<NetworkIdentity>() == identity) { return; }
        if (pause)
        {
            GameManager.instance.PauseGame();
        }
        else
        {
            GameManager.instance.UnPauseGame();
        }
    }

    void Start()
    {
        // Repeats about 60 times a second, including while the object is disabled, as long as
        // InvokeRepeating is in force.
        InvokeRepeating(nameof(UpdateRoom), 0.0f, 1f / 60);
    }

    void UpdateRoom()
    {
        if (!InGame && Room != null)
        {
            // Snaps to the lobby slot for playerIndex on x and z, keeping the current height.
            transform.position = new Vector3(Room.playerPositions[playerIndex].position.x, transform.position.y, Room.playerPositions[playerIndex].position.z);
            transform.rotation = Room.playerPositions[playerIndex].rotation;
        }
    }

    public override void OnStartClient()
    {
        GameNetworkManager.RoomPlayers.Add(this);
        GameNetworkManager.InvokeRoomPlayersChanged();
        
        // The index comes from the join order: the third player added gets 2. It may later be
        // overwritten by the synced playerIndex or RpcUpdatePlayerName.
        playerIndex = GameNetworkManager.RoomPlayers.Count - 1;
        
        if (GameNetworkManager.AutoHostInEditor && GameNetworkManager.InGame)
        {
            InGame = true;
            InitializePlayer();
        }
    }
    
    public void InitializeRoomClient()
    {
        isLeader = isServer;
        UpdateDisplay();
        
        if (isLocalPlayer)
        {
            Room.OnLobbyStart += UpdatePlayerName;
        }

        base.OnStartClient();
    }

    public void UpdateDisplay()
    {
        if (!isLocalPlayer || Room == null) { return; }

        // GiveAuthority is removed before it is added, so calling UpdateDisplay repeatedly never
        // subscribes it twice.
        if (isLeader)
        {
            Room.connForAuthority = connectionToClient;
            Room.OnClientReady -= Room.GiveAuthority;
            Room.OnClientReady += Room.GiveAuthority;
        }
        else
        {
            Room.DeactivateLevelSelection();
        }
        Room.startButton.interactable = isLeader;

        // Fills each name slot from the joined players in order. Empty slots show a 1-based
        // placeholder, so slot 3 shows "Player 4".
        for (int i = 0; i < Room.playerNames.Length; i++)
        {
            if (i < GameNetworkManager.RoomPlayers.Count)
            {
                Room.playerNames[i].text = GameNetworkManager.RoomPlayers[i].DisplayName;

                GameNetworkManager.RoomPlayers[i].transform.Find("Name Tag").GetComponentInChildren<TextMeshProUGUI>().text = GameNetworkManager.RoomPlayers[i].DisplayName;
            }
            else
            {
                Room.playerNames[i].text = "Player " + (i + 1);
            }
        }
    }
    public override void OnStopClient()
    {
        GameNetworkManager.RoomPlayers.Remove(this);

        base.OnStopClient();
    }
    void OnEnable()
    {
        GameNetworkManager.OnServerDisconnected += DisconnectLobbyUpdate;
    }
    void OnDisable()
    {
        GameNetworkManager.OnServerDisconnected -= DisconnectLobbyUpdate;
    }
    void OnDestroy()
    {
        GameNetworkManager.OnRoomPlayersChanged -= UpdateClientList;
    }

    /// <summary>
    /// Forwards the server-disconnected event to the server, which then asks every client to redraw
    /// its lobby.
    /// </summary>
    void DisconnectLobbyUpdate()
    {
        CmdDisconnectLobbyUpdate();
    }
    
    [Command]
    void CmdDisconnectLobbyUpdate()
    {
        RpcDisconnectLobbyUpdate();
    }

    [ClientRpc]
    void RpcDisconnectLobbyUpdate()
    {
        foreach (var roomPlayer in FindObjectsOfType<RoomPlayer>())
        {
            if(roomPlayer.hasAuthority)
                roomPlayer.UpdateDisplay();
        }
    }
    #endregion

    #region GameHandling
    /// <summary>
    /// Runs once, when the lobby starts: after sending the saved name it unsubscribes itself.
    /// </summary>
    public void UpdatePlayerName()
    {
        UpdatePlayerName(playerIndex, SaveData.instance?.playerPrefs.Name);
        Room.OnLobbyStart -= UpdatePlayerName;
    }
    
    public void UpdatePlayerName(int index, string name)
    {
        if (Room == null) { return; }
        CmdUpdatePlayerName(index, name);
    }

    [Command]
    public void CmdUpdatePlayerName(int index, string name)
    {
        if (!IsValidPlayerIndex(index)) { return; }
        RpcUpdatePlayerName(index, name);
    }

    [ClientRpc]
    public void RpcUpdatePlayerName(int index, string name)
    {
        if (!IsValidPlayerIndex(index)) { return; }
        DisplayName = name;
        playerIndex = index;
        Room.playerNames[index].text = name;
        transform.Find("Name Tag").GetComponentInChildren<TextMeshProUGUI>().text = DisplayName;
        // The lobby title always follows the first player in RoomPlayers.
        Room.lobbyName.text = GameNetworkManager.RoomPlayers[0].DisplayName + "'s Lobby";
    }

    /// <summary>
    /// Negative indices are always rejected. Without a lobby any non-negative index passes; with
    /// one, it must fit both the name and position arrays.
    /// </summary>
    private bool IsValidPlayerIndex(int index)
    {
        if (index < 0) { return false; }
        if (Room == null) { return true; }
        return index < Room.playerNames.Length && index < Room.playerPositions.Length;
    }

    [Command]
    public void CmdStartGame()
    {
        // Only the connection that owns the first room player may start the game. Others are
        // ignored.
        if (gameNetworkManager.RoomPlayers[0].connectionToClient != connectionToClient) { return; }
        Room.CmdStartGame();
    }

    [Command]
    public void CmdPrepareToReturnToLobby()
    {
        // Clearing the synced flag brings every player back to slot positioning in UpdateRoom.
        foreach(RoomPlayer roomPlayer in GameNetworkManager.instance.RoomPlayers)
        {
            roomPlayer.InGame = false;
        }
    }

    void InitializePlayer()
    {
        foreach (var player in FindObjectsOfType<RoomPlayer>())
        {
            if (player.isLocalPlayer)
            {
                GetComponent<PlayerControl>().InitializeLevel();
                InvokeLoadedIn();
            }
        }
    }

    [SyncVar] public bool InGame;
    public bool NetworkInGame { get => InGame; set => InGame = value; }
    [HideInInspector] public bool MarkedForInitialization;

    #region Client Monitoring
    /// <summary>
    /// Per client: true once its latest ping was answered. The server checks and clears the flag in
    /// Update.
    /// </summary>
    public Dictionary<NetworkIdentity, bool> clients;
    /// <summary>
    /// Seconds each client has gone without answering its latest ping.
    /// </summary>
    public Dictionary<NetworkIdentity, float> clientPingTimes;
    
    public void CheckPing(NetworkIdentity identity)
    {
        PingServer(identity.connectionToClient, identity);
    }
    [TargetRpc]
    public void PingServer(NetworkConnection conn, NetworkIdentity identity)
    {
        NetworkCommands.instance.GetComponent<RoomPlayer>().clientPingTime = 0;
        NetworkCommands.instance.GetComponent<RoomPlayer>().StartCoroutine(StartPing(identity));
    }

    IEnumerator StartPing(NetworkIdentity identity)
    {
        // Waits a short real-time delay, then waits until the client is ready, so the reply
        // Command can be sent.
        yield return new WaitForSecondsRealtime(0.05f);
        while (!NetworkClient.ready) yield return null;
        NetworkCommands.instance.GetComponent<RoomPlayer>().CmdPingFinished(identity);
        clientPingTime = 0;
    }
    
    [Command]
    public void CmdPingFinished(NetworkIdentity identity)
    {
        // Marks the client as answered, so the server's next Update resets its timer and pings
        // again.
        NetworkCommands.instance.GetComponent<RoomPlayer>().clients[identity] = true;
    }
    #endregion
    #endregion

    #region LoadIn
    /// <summary>
    /// Set only through CmdInvokeLoadedIn on the server, then synced to clients.
    /// </summary>
    [HideInInspector] [SyncVar] public bool LoadedIn;
    public bool NetworkLoadedIn { get => LoadedIn; set => LoadedIn = value; }

    public void InvokeLoadedIn()
    {
        CmdInvokeLoadedIn();
    }

    [Command]
    void CmdInvokeLoadedIn()
    {
        LoadedIn = true;
    }
    #endregion

    private NetworkLobby room;
    private GameNetworkManager gameNetworkManager;

    [SyncVar]
    public string DisplayName;
    [SyncVar]
    public bool isLeader;
    [SyncVar]
    public int playerIndex = 0;
}
