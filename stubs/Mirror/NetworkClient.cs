// Stand-in for Mirror networking: the client. In a host it is joined to the server by a local connection; a remote
// client connects through the active transport, counts as connected once the server accepts it, and follows the
// server's scene. Keeps the registered prefabs, the objects this client sees by netId, and the local player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        enum ConnectState { None, Connecting, Connected, Disconnected }
        static ConnectState state;
        internal static Transport transport;

        public static NetworkConnection connection { get; private set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        public static bool ready { get; internal set; }
        public static bool active => state == ConnectState.Connecting || state == ConnectState.Connected;
        public static bool isConnected => state == ConnectState.Connected;
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        public static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();

        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null) { Debug.LogError("Could not register prefab because it was null"); return; }
            if (prefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError($"Could not register '{prefab.name}' since it contains no NetworkIdentity component");
                return;
            }
            prefabs.Add(prefab);
        }

        // ---- connecting ----
        public static void Connect(string address)
        {
            transport = Transport.activeTransport;
            if (transport == null) { Debug.LogError("NetworkClient.Connect: no active Transport"); return; }
            transport.OnClientConnected = null;
            transport.OnClientDataReceived = OnTransportData;
            transport.OnClientDisconnected = OnTransportDisconnected;
            state = ConnectState.Connecting;
            connection = new NetworkConnectionToServer();
            transport.ClientConnect(address);
        }

        public static void ConnectHost()
        {
            state = ConnectState.Connected;
            var toServer = new LocalConnectionToServer();
            var toClient = new LocalConnectionToClient();
            toServer.connectionToClient = toClient;
            toClient.connectionToServer = toServer;
            connection = toServer;
            NetworkServer.SetLocalConnection(toClient);
        }

        // The server side of the host's local connection: OnServerConnect runs for it.
        internal static void ConnectLocalServer() => NetworkServer.OnConnected(NetworkServer.localConnection);

        internal static void NetworkEarlyUpdate()
        {
            if (active) transport?.ClientEarlyUpdate();
        }

        static void OnTransportData(ArraySegment<byte> data, int channelId)
        {
            object message;
            try { message = MessagePacking.Unpack(data); }
            catch (Exception e)
            {
                Debug.LogWarning($"NetworkClient: invalid message from the server: {e.Message}");
                return;
            }
            if (message is AcceptMessage)
            {
                if (state != ConnectState.Connecting) return;
                state = ConnectState.Connected;
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientConnectInternal();
            }
            else if (message != null) OnMessage(message);
        }

        static void OnTransportDisconnected()
        {
            // A disconnect this client asked for (StopClient) is not reported again.
            if (state == ConnectState.Disconnected || state == ConnectState.None) return;
            state = ConnectState.Disconnected;
            ready = false;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientDisconnectInternal();
        }

        internal static void OnMessage(object message)
        {
            switch (message)
            {
                case SceneMessage scene:
                    if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientSceneInternal(scene);
                    break;
                case NotReadyMessage _:
                    ready = false;
                    if (connection != null) connection.isReady = false;
                    break;
            }
        }

        // ---- ready and player ----
        public static bool Ready()
        {
            if (ready) { Debug.LogError("NetworkClient is already ready. It shouldn't be called twice."); return false; }
            if (connection == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            ready = true;
            connection.isReady = true;
            connection.Send(new ReadyMessage());
            return true;
        }

        public static bool AddPlayer()
        {
            if (connection == null) { Debug.LogError("AddPlayer requires a valid NetworkClient.connection."); return false; }
            if (!ready) { Debug.LogError("AddPlayer requires a ready NetworkClient."); return false; }
            if (connection.identity != null)
            {
                Debug.LogError("NetworkClient.AddPlayer: a PlayerController was already added. Did you call AddPlayer twice?");
                return false;
            }
            connection.Send(new AddPlayerMessage());
            return true;
        }

        // ---- stopping ----
        public static void Disconnect()
        {
            if (state == ConnectState.None) return;
            state = ConnectState.Disconnected;
            ready = false;
            if (connection is LocalConnectionToServer) NetworkServer.RemoveLocalConnection();
            else connection?.Disconnect();
        }

        public static void Shutdown()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToList())
                if (identity != null) identity.ClientUnspawn();
            spawned.Clear();
            if (transport != null)
            {
                transport.OnClientDataReceived = null;
                transport.OnClientDisconnected = null;
                transport = null;
            }
            localPlayer = null;
            ready = false;
            connection = null;
            state = ConnectState.None;
        }
    }
}
