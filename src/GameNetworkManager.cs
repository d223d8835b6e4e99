    /*
     * Extends Mirror's network manager to run the lobby-to-level flow. Awake picks the transport
     * named by the matchmaking component, and the server admits players only while the Lobby scene
     * is active. StartGame and ReturnToLobby move everyone between "Lobby" and "Level N" scenes.
     * InGame and each RoomPlayer's in-game and loaded-in flags are cleared on leaving the lobby
     * and set again as clients become ready in the level. Static events tell the UI about
     * connects, disconnects and roster changes, and RoomPlayers is the shared roster that other
     * scripts count.
     */
    using System;
using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
using Mirror;
    using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("")]
public class GameNetworkManager : NetworkManager
{


        [HideInInspector]
        public GameObject LocalPlayerObject;
        [HideInInspector]
        public new Dictionary<string, GameObject> spawnablePrefabs;

        /// <summary>
        /// Server-side roster of room players. Entries are removed on disconnect and cleared when
        /// the server stops, and its Count picks the lobby's difficulty tier.
        /// </summary>
        public List<RoomPlayer> RoomPlayers;

        public LevelData levelData;
        public bool AutoHostInEditor;

        // Level Manager
        public int LevelNumber;
        /// <summary>
        /// True while a level scene is loaded on the server; OnServerReady reads it to flag room
        /// players as in game.
        /// </summary>
        public bool InGame = false;

        public static new GameNetworkManager instance => (NetworkManager.singleton as GameNetworkManager);

        public static event Action OnClientConnected;
        public static event Action OnClientDisconnected;
        public static event Action OnServerDisconnected;
        public static event Action<NetworkConnection> OnServerReadied;
        public static event Action OnServerStopped;

        public static event Action OnRoomPlayersChanged;

        public List<GameObject> GamePlayers { get; } = new List<GameObject>();

        public override void Awake()
        {
            RoomPlayers = new List<RoomPlayer>();

            base.Awake();

            // Without an enabled matchmaking component, the transport set in the inspector is
            // kept.
            if (GetComponent<BelveliaMatchmaking>() && GetComponent<BelveliaMatchmaking>().enabled)
            {
                switch (GetComponent<BelveliaMatchmaking>().transport)
                {
                    case TransportType.Local:
                        GetComponent<TelepathyTransport>().enabled = true;
                        transport = GetComponent<TelepathyTransport>();

                        break;
                    case TransportType.EOS:

                        GetComponent<EpicTransport.EosTransport>().enabled = true;
                        GetComponentInChildren<EpicTransport.EOSSDKComponent>().enabled = true;
                        transport = GetComponent<EpicTransport.EosTransport>();

                        break;
                    case TransportType.Steam:
                        GetComponent<Mirror.FizzySteam.FizzySteamworks>().enabled = true;
                        transport = GetComponent<Mirror.FizzySteam.FizzySteamworks>();
                        break;
                }
                // base.Awake has already bound the previously set transport, so the chosen one
                // must also be made Mirror's active transport here.
                Transport.activeTransport = transport;
            }
        }

        public override void OnStartClient()
        {
            // Every GameObject under a Resources folder named Network is registered with the
            // client and indexed by name; a later prefab with a duplicate name replaces the
            // earlier one in the dictionary.
            spawnablePrefabs = new Dictionary<string, GameObject>();
            spawnPrefabs = Resources.LoadAll<GameObject>("Network").ToList();
            foreach (GameObject prefab in spawnPrefabs)
            {
                spawnablePrefabs[prefab.name] = prefab;
                NetworkClient.RegisterPrefab(prefab);
            }
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
        }

        public override void Start()
        {
            base.Start();

            if (AutoHostInEditor && GetComponent<BelveliaMatchmaking>())
            {
                // AutoHostGame is found by its name string after a delay of one frame's deltaTime,
                // so renaming it silently stops auto hosting.
                Invoke("AutoHostGame", Time.deltaTime);
            }
        }

        private void AutoHostGame()
        {
            GetComponent<BelveliaMatchmaking>().HostLobby();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            base.OnClientConnect(conn);
            Debug.Log("Client Connected");
            OnClientConnected?.Invoke();
        }

        public override void OnClientSceneChanged(NetworkConnection conn)
        {
            if (SceneManager.GetActiveScene().name.StartsWith("Level"))
            {
                // In level scenes, the local room player's InvokeLoadedIn runs after one server
                // tick, for example 1/30 of a second at a tick rate of 30. conn.identity must
                // already exist here.
                conn.identity.GetComponent<RoomPlayer>().Invoke("InvokeLoadedIn", 1f / serverTickRate);
            }
            base.OnClientSceneChanged(conn);
        }

        /// <summary>
        /// Called on clients when disconnected from a server.
        /// <para>This is called on the client when it disconnects from the server. Override this function to decide what happens when the client disconnects.</para>
        /// </summary>
        public override void OnClientDisconnect(NetworkConnection conn)
        {
            base.OnClientDisconnect(conn);
            Time.timeScale = 1f;
            Debug.Log("Client Disconnected");
            OnClientDisconnected?.Invoke();
        }

        public override void OnServerConnect(NetworkConnection conn)
        {
            // Turns away connections once the player count reaches maxConnections, and any
            // connection while a level is running, since joins are only accepted in the Lobby
            // scene.
            if (numPlayers >= maxConnections)
            {
                conn.Disconnect();
                return;
            }

            if (SceneManager.GetActiveScene().name != "Lobby")
            {
                conn.Disconnect();
                return;
            }

            // Only set host's IP
            if (numPlayers == 0)
            {
                // With no players yet, networkAddress is set to this machine's IPv4 address; later
                // joins leave it unchanged.
                networkAddress = GetLocalIPv4();
            }

            Debug.Log("Client Connected To Server");
        }

        /// <summary>
        /// Called on the server when a new client adds a new player with ClientScene.AddPlayer.
        /// <para>The default implementation for this function creates a new player object from the playerPrefab.</para>
        /// </summary>
        /// <param name="conn">Connection from client.</param>
        public override void OnServerAddPlayer(NetworkConnection conn)
        {
            base.OnServerAddPlayer(conn);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            // Drops the leaving player's RoomPlayer from the roster before base.OnServerDisconnect
            // destroys its objects.
            if (conn.identity != null)
            {
                Debug.Log("Disconnect");
                var player = conn.identity;
                RoomPlayers.Remove(player.GetComponent<RoomPlayer>());
            }

            // Iterates over a copy because removing authority changes the connection's owned set.
            // Other owned objects return to server control, while the player object first throws
            // whatever it holds.
            NetworkIdentity[] clientOwnedObjects = new NetworkIdentity[conn.clientOwnedObjects.Count];
            conn.clientOwnedObjects.CopyTo(clientOwnedObjects);
            foreach (NetworkIdentity ni in clientOwnedObjects)
            {
                if (!ni.GetComponent<RoomPlayer>())
                {
                    ni.RemoveClientAuthority();
                }
                else
                {
                    ni.GetComponent<PlayerControl>().ThrowHoldObject(0);
                }
            }

            base.OnServerDisconnect(conn);

            OnServerDisconnected?.Invoke();
            OnRoomPlayersChanged?.Invoke();
        }

        public override void OnStopServer()
        {
            RoomPlayers.Clear();
            OnServerStopped?.Invoke();
        }

        public void InvokeRoomPlayersChanged()
        {
            OnRoomPlayersChanged?.Invoke();
        }

        public void StartGame()
        {
            // Only acts from the lobby. For example, LevelNumber 3 loads "Level 3", which
            // ServerChangeScene recognises by its "Level" prefix.
            if (SceneManager.GetActiveScene().name == "Lobby")
            {
                ServerChangeScene("Level " + LevelNumber);
            }
        }

        public void ReturnToLobby()
        {
            // Accepts any active scene whose name contains "Level" and clears InGame before
            // switching to the Lobby scene.
            if(SceneManager.GetActiveScene().name.Contains("Level"))
            {
                InGame = false;
                ServerChangeScene("Lobby");
            }
        }

        public override void ServerChangeScene(string newSceneName)
        {
            // Leaving the lobby for a level clears InGame and every room player's in-game and
            // loaded-in flags, so they are set afresh only after the level loads.
            if (SceneManager.GetActiveScene().name == "Lobby" && newSceneName.StartsWith("Level"))
            {
                InGame = false;
                for (int i = RoomPlayers.Count - 1; i >= 0; i--)
                {
                    RoomPlayers[i].NetworkInGame = false;
                    RoomPlayers[i].NetworkLoadedIn = false;
                }
            }
            base.ServerChangeScene(newSceneName);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            // Any scene name containing "Level" sets InGame and the Lobby clears it; other names
            // leave it as it was.
            if (sceneName.Contains("Level"))
            {
                InGame = true;
            }
            else if (sceneName == "Lobby")
            {
                InGame = false;
            }
            base.OnServerSceneChanged(sceneName);
        }

        public override void OnServerReady(NetworkConnection conn)
        {
            base.OnServerReady(conn);

            // Each time a client becomes ready during a level, all room players are flagged as in
            // game again, not only the one that became ready.
            if (InGame)
            {
                for (int i = RoomPlayers.Count - 1; i >= 0; i--)
                {
                    RoomPlayers[i].NetworkInGame = true;
                }
            }

            OnServerReadied?.Invoke(conn);
        }

        public string GetLocalIPv4()
        {
            // Returns the first IPv4 address in the host's DNS entry, so with several adapters the
            // result follows the resolver's order. Throws when there is none.
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

}
