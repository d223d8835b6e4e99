// Stand-in for Mirror networking: NetworkManager, the component that starts a host or a client and runs the
// scene flow, calling its virtual callbacks in Mirror's order. StartHost starts the server (OnStartServer), loads
// onlineScene if it is not active (ServerChangeScene), and once it is loaded spawns the scene's networked objects,
// connects the host's client (OnServerConnect, OnStartClient, OnClientConnect: ready and add player) and calls
// OnServerSceneChanged. Later scene changes run OnServerSceneChanged, OnClientSceneChanged and, as the client
// readies, OnServerReady. The network update at the start of each frame handles what arrived, on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public enum NetworkManagerMode { Offline, ServerOnly, ClientOnly, Host }

    public class NetworkManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;
        public string offlineScene = "";
        public string onlineScene = "";
        public int serverTickRate = 30;
        public Transport transport;
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        public static NetworkManager singleton { get; private set; }
        public static string networkSceneName { get; protected set; } = "";
        public NetworkManagerMode mode { get; private set; }
        public int numPlayers => NetworkServer.connections.Count(kv => kv.Value.identity != null);

        bool clientLoadedScene, finishStartHostPending, quitting;
        NetworkConnection clientReadyConnection;
        string loadingSceneName;

        // ---- lifecycle ----
        public virtual void Awake()
        {
            if (!InitializeSingleton()) return;
            networkSceneName = offlineScene;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public virtual void Start() { }

        // Mirror runs its network update early in every frame, before the scripts' Start and Update (it adds itself
        // to the engine's player loop): what arrived is handled, then the changed state goes out.
        static void NetworkEarlyUpdate()
        {
            NetworkServer.NetworkUpdate();
            NetworkClient.NetworkUpdate();
        }

        void OnDestroy() => SceneManager.sceneLoaded -= OnSceneLoaded;

        public virtual void OnApplicationQuit()
        {
            quitting = true;
            if (NetworkClient.active) StopClient();
            if (NetworkServer.active) StopServer();
        }

        bool InitializeSingleton()
        {
            if (singleton != null && singleton == this) return true;
            // A manager destroyed without stopping (the engine reset between runs) leaves the network running.
            if (!ReferenceEquals(singleton, null) && singleton == null) ResetStatics();
            if (dontDestroyOnLoad)
            {
                if (singleton != null)
                {
                    Debug.LogWarning("A network manager is already running; this second one is removed.");
                    Destroy(gameObject);
                    return false;
                }
                singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else singleton = this;
            Transport.activeTransport = transport;
            return true;
        }

        // Stops the server, the client and the transport's sockets and forgets the singleton.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        internal static void ResetStatics()
        {
            Engine.EarlyUpdate = NetworkEarlyUpdate;
            NetworkClient.Disconnect();
            NetworkClient.Shutdown();
            NetworkServer.Shutdown();
            networkSceneName = "";
            singleton = null;
        }

        static bool IsSceneActive(string scene) => SceneManager.GetActiveScene().name == scene;

        bool IsServerOnlineSceneChangeNeeded() =>
            !string.IsNullOrEmpty(onlineScene) && !IsSceneActive(onlineScene) && onlineScene != offlineScene;

        // ---- starting and stopping ----
        public void StartHost()
        {
            mode = NetworkManagerMode.Host;
            InitializeSingleton();
            NetworkServer.Listen(maxConnections);
            OnStartServer();
            if (IsServerOnlineSceneChangeNeeded())
            {
                finishStartHostPending = true;
                ServerChangeScene(onlineScene);
            }
            else FinishStartHost();
        }

        void FinishStartHost()
        {
            NetworkClient.ConnectHost();
            NetworkServer.SpawnObjects();
            networkAddress = "localhost";
            NetworkClient.ConnectLocalServer();
            OnStartClient();
            // The local client's connect event, which Mirror delivers on its next update.
            OnClientConnectInternal();
        }

        public void StartClient()
        {
            mode = NetworkManagerMode.ClientOnly;
            InitializeSingleton();
            NetworkClient.Connect(networkAddress);
            OnStartClient();
        }

        public void StopHost()
        {
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            mode = NetworkManagerMode.Offline;
            if (!quitting && !string.IsNullOrEmpty(offlineScene)) ServerChangeScene(offlineScene);
        }

        public void StopClient()
        {
            // Also runs after the transport lost the server (the client is then no longer active but not shut down).
            if (!NetworkClient.active && NetworkClient.connection == null) return;
            OnStopClient();
            NetworkClient.Disconnect();
            NetworkClient.Shutdown();
            clientReadyConnection = null;
            if (mode == NetworkManagerMode.ClientOnly) mode = NetworkManagerMode.Offline;
            if (!quitting && !string.IsNullOrEmpty(offlineScene) && !IsSceneActive(offlineScene) && loadingSceneName == null && !NetworkServer.active)
                ClientChangeScene(offlineScene);
        }

        // ---- scenes ----
        public virtual void ServerChangeScene(string newSceneName)
        {
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            loadingSceneName = newSceneName;
            SceneManager.LoadScene(newSceneName);
            if (NetworkServer.active) NetworkServer.SendToAll(new SceneMessage { sceneName = newSceneName });
        }

        void ClientChangeScene(string newSceneName)
        {
            loadingSceneName = newSceneName;
            SceneManager.LoadScene(newSceneName);
            networkSceneName = newSceneName;
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
        {
            if (loadingSceneName == null || scene.name != loadingSceneName) return;
            loadingSceneName = null;
            try
            {
                if (mode == NetworkManagerMode.Host) FinishLoadSceneHost();
                else if (mode == NetworkManagerMode.ClientOnly) FinishLoadSceneClientOnly();
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        void FinishLoadSceneHost()
        {
            if (finishStartHostPending)
            {
                // The scene load belonged to StartHost: the client connects here, so OnClientSceneChanged is not called.
                finishStartHostPending = false;
                FinishStartHost();
                OnServerSceneChanged(networkSceneName);
            }
            else
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(networkSceneName);
                if (NetworkClient.isConnected) OnClientSceneChanged(NetworkClient.connection);
            }
        }

        void FinishLoadSceneClientOnly()
        {
            if (clientReadyConnection != null)
            {
                clientLoadedScene = true;
                NetworkConnection conn = clientReadyConnection;
                clientReadyConnection = null;
                OnClientConnect(conn);
            }
            if (NetworkClient.isConnected) OnClientSceneChanged(NetworkClient.connection);
        }

        // ---- internal message handlers ----
        internal void OnServerConnectInternal(NetworkConnectionToClient conn)
        {
            OnServerConnect(conn);
            if (conn is LocalConnectionToClient || conn.disconnectRequested || !NetworkServer.connections.ContainsKey(conn.connectionId)) return;
            conn.Send(new AcceptMessage());
            if (!string.IsNullOrEmpty(networkSceneName) && networkSceneName != offlineScene)
                conn.Send(new SceneMessage { sceneName = networkSceneName });
        }

        internal void OnServerDisconnectInternal(NetworkConnectionToClient conn) => OnServerDisconnect(conn);

        internal void OnServerReadyInternal(NetworkConnectionToClient conn) => OnServerReady(conn);

        internal void OnServerAddPlayerInternal(NetworkConnectionToClient conn)
        {
            if (conn.identity != null) { Debug.LogWarning($"{conn} asked for a second player; it has one."); return; }
            OnServerAddPlayer(conn);
        }

        internal void OnClientConnectInternal()
        {
            if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene || IsSceneActive(onlineScene))
            {
                clientLoadedScene = false;
                OnClientConnect(NetworkClient.connection);
            }
            else
            {
                // Waits for the server's scene; OnClientConnect runs once it has loaded.
                clientLoadedScene = true;
                clientReadyConnection = NetworkClient.connection;
            }
        }

        internal void OnClientDisconnectInternal() => OnClientDisconnect(NetworkClient.connection);

        internal void OnClientSceneInternal(SceneMessage message)
        {
            if (NetworkClient.isConnected && !NetworkServer.active) ClientChangeScene(message.sceneName);
        }

        // ---- server callbacks ----
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnServerReady(NetworkConnection conn) => NetworkServer.SetClientReady(conn);

        public virtual void OnServerAddPlayer(NetworkConnection conn)
        {
            GameObject player = Instantiate(playerPrefab);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        public virtual void OnServerSceneChanged(string sceneName) { }

        // ---- client callbacks ----
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (clientLoadedScene) return;
            if (!NetworkClient.ready) NetworkClient.Ready();
            if (autoCreatePlayer) NetworkClient.AddPlayer();
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            if (!NetworkClient.ready) NetworkClient.Ready();
            if (autoCreatePlayer && NetworkClient.localPlayer == null) NetworkClient.AddPlayer();
        }
    }
}
