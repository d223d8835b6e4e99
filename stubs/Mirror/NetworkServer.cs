// Stand-in for Mirror networking: the server. Listens on the active transport, keeps the connections (the host's
// local one has id 0) and the spawned objects by netId, spawns and destroys objects, makes players, and hands
// transport events (drained on the main thread by the NetworkManager) to the NetworkManager's callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public static class NetworkServer
    {
        static uint nextNetId = 1;
        static int maxConnections;
        internal static Transport transport;

        public static bool active { get; private set; }
        public static NetworkConnectionToClient localConnection { get; private set; }
        public static bool localClientActive => localConnection != null;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        internal static uint NextNetId() => nextNetId++;

        public static void Listen(int maxConns)
        {
            maxConnections = maxConns;
            transport = Transport.activeTransport;
            if (transport == null) Debug.LogError("NetworkServer.Listen: no active Transport");
            else
            {
                transport.OnServerConnected = OnTransportConnected;
                transport.OnServerDataReceived = OnTransportData;
                transport.OnServerDisconnected = OnTransportDisconnected;
                transport.ServerStart();
            }
            active = true;
        }

        public static void Shutdown()
        {
            if (transport != null)
            {
                transport.ServerStop();
                transport.OnServerConnected = null;
                transport.OnServerDataReceived = null;
                transport.OnServerDisconnected = null;
                transport = null;
            }
            foreach (NetworkIdentity identity in spawned.Values.ToList())
            {
                if (identity == null) continue;
                bool sceneObject = identity.sceneObject;
                identity.ServerUnspawn();
                if (!sceneObject) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            connections.Clear();
            localConnection = null;
            active = false;
            nextNetId = 1;
        }

        internal static void NetworkEarlyUpdate()
        {
            if (active) transport?.ServerEarlyUpdate();
        }

        // ---- connections ----
        internal static void SetLocalConnection(LocalConnectionToClient conn) => localConnection = conn;

        internal static void RemoveLocalConnection()
        {
            if (localConnection == null) return;
            localConnection.isReady = false;
            connections.Remove(localConnection.connectionId);
            localConnection = null;
        }

        internal static void OnConnected(NetworkConnectionToClient conn)
        {
            connections[conn.connectionId] = conn;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerConnectInternal(conn);
        }

        static void OnTransportConnected(int connectionId)
        {
            if (connectionId == NetworkConnection.LocalConnectionId || connections.ContainsKey(connectionId) || connections.Count >= maxConnections)
            {
                transport.ServerDisconnect(connectionId);
                return;
            }
            OnConnected(new NetworkConnectionToClient(connectionId));
        }

        static void OnTransportData(int connectionId, ArraySegment<byte> data, int channelId)
        {
            if (!connections.TryGetValue(connectionId, out NetworkConnectionToClient conn)) return;
            object message;
            try { message = MessagePacking.Unpack(data); }
            catch (Exception e)
            {
                Debug.LogWarning($"NetworkServer: invalid message from {conn}, disconnecting: {e.Message}");
                conn.Disconnect();
                return;
            }
            if (message != null) OnMessage(conn, message);
        }

        static void OnTransportDisconnected(int connectionId)
        {
            if (!connections.TryGetValue(connectionId, out NetworkConnectionToClient conn)) return;
            connections.Remove(connectionId);
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerDisconnectInternal(conn);
            else DestroyPlayerForConnection(conn);
        }

        internal static void OnMessage(NetworkConnectionToClient conn, object message)
        {
            switch (message)
            {
                case ReadyMessage _:
                    if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerReadyInternal(conn);
                    else SetClientReady(conn);
                    break;
                case AddPlayerMessage _:
                    if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerAddPlayerInternal(conn);
                    break;
            }
        }

        public static void SendToAll<T>(T message) where T : struct, NetworkMessage
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToList()) conn.Send(message);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            // The host's client sees every spawned object once ready; remote clients get no world replication here.
            if (conn is LocalConnectionToClient)
                foreach (NetworkIdentity identity in spawned.OrderBy(kv => kv.Key).Select(kv => kv.Value).ToList())
                    if (identity != null) identity.HostClientSpawn();
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToList())
            {
                conn.isReady = false;
                conn.Send(new NotReadyMessage());
            }
        }

        // ---- players ----
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogWarning($"AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to {player}");
                return false;
            }
            if (conn.identity != null)
            {
                Debug.Log("AddPlayer: player object already exists");
                return false;
            }
            conn.identity = identity;
            if (conn is LocalConnectionToClient local)
            {
                NetworkClient.localPlayer = identity;
                local.connectionToServer.identity = identity;
            }
            SetClientReady(conn);
            Spawn(player, conn);
            return true;
        }

        public static void DestroyPlayerForConnection(NetworkConnection conn)
        {
            conn.DestroyOwnedObjects();
            conn.identity = null;
        }

        // ---- spawning ----
        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            if (!active)
            {
                Debug.LogError($"SpawnObject for {obj}, NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            if (obj == null) { Debug.LogError("NetworkServer.Spawn: object is null"); return; }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError($"SpawnObject {obj} has no NetworkIdentity. Please add a NetworkIdentity to {obj}");
                return;
            }
            if (identity.isServer) return;
            identity.ServerSpawn(ownerConnection as NetworkConnectionToClient);
        }

        // Spawns the scene's networked objects that are not spawned yet (after a scene load, or when hosting starts).
        public static bool SpawnObjects()
        {
            if (!active) return false;
            foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (identity.isServer || identity.gameObject.scene.name == "DontDestroyOnLoad") continue;
                identity.sceneObject = true;
                Spawn(identity.gameObject);
            }
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) { Debug.Log("NetworkServer.Destroy(): object is null"); return; }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError($"GameObject {obj.name} doesn't have NetworkIdentity."); return; }
            identity.ServerUnspawn();
            UnityEngine.Object.Destroy(obj);
        }

        public static void UnSpawn(GameObject obj)
        {
            if (obj == null) { Debug.Log("NetworkServer.Unspawn(): object is null"); return; }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError($"GameObject {obj.name} doesn't have NetworkIdentity."); return; }
            identity.ServerUnspawn();
        }
    }
}
