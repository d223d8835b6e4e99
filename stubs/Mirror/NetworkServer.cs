// Stand-in for Mirror networking: the server. Listens on the active transport, keeps the connections (the host's
// local one has id 0) and the spawned objects by netId, spawns and destroys objects on every ready client, makes
// players, runs the commands that arrive and hands transport events (drained on the main thread by the
// NetworkManager) to the NetworkManager's callbacks. Each update it also sends the changed [SyncVar] state.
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
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        internal static uint NextNetId() => nextNetId++;

        // The joined copies that see the spawned objects (the host's own client shares them and needs no messages).
        internal static bool IsReadyRemote(NetworkConnectionToClient conn) => conn != null && conn.isReady && !(conn is LocalConnectionToClient);
        internal static List<NetworkConnectionToClient> ReadyRemotes() => connections.Values.Where(IsReadyRemote).ToList();

        public static void Listen(int maxConns)
        {
            maxConnections = maxConns;
            transport = Transport.activeTransport;
            transport.OnServerConnected = OnTransportConnected;
            transport.OnServerDataReceived = OnTransportData;
            transport.OnServerDisconnected = OnTransportDisconnected;
            transport.ServerStart();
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
                bool sceneObject = identity.sceneId != 0;
                identity.ServerUnspawn(!sceneObject);
                if (!sceneObject) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            connections.Clear();
            localConnection = null;
            active = false;
            nextNetId = 1;
        }

        internal static void NetworkUpdate()
        {
            if (!active) return;
            transport?.ServerEarlyUpdate();
            if (localConnection is LocalConnectionToClient local)
                local.connectionToServer.Drain(data => OnData(local, data));
            foreach (NetworkIdentity identity in spawned.Values.ToList())
                if (identity != null) identity.SendState();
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

        /// <summary>
        /// Unlike Mirror, which also turns away a connection id that is already in connections,
        /// this stub checks only maxConnections, so a repeated id replaces the stored connection
        /// through the indexer in OnConnected.
        /// </summary>
        static void OnTransportConnected(int connectionId)
        {
            if (connections.Count >= maxConnections)
            {
                transport.ServerDisconnect(connectionId);
                return;
            }
            OnConnected(new NetworkConnectionToClient(connectionId));
        }

        static void OnTransportData(int connectionId, ArraySegment<byte> data, int channelId)
        {
            if (connections.TryGetValue(connectionId, out NetworkConnectionToClient conn)) OnData(conn, data);
        }

        static void OnData(NetworkConnectionToClient conn, ArraySegment<byte> data)
        {
            object message;
            try { message = MessagePacking.Unpack(data); }
            catch (Exception e)
            {
                Debug.LogWarning($"Unreadable message from {conn}, which is disconnected: {e.Message}");
                conn.Disconnect();
                return;
            }
            switch (message)
            {
                case ReadyMessage _:
                    NetworkManager.singleton.OnServerReadyInternal(conn);
                    break;
                case AddPlayerMessage _:
                    NetworkManager.singleton.OnServerAddPlayerInternal(conn);
                    break;
                case CommandMessage command:
                    RemoteCalls.RemoteProcedureCalls.OnCommand(conn, command);
                    break;
                case NetworkPingMessage ping:
                    conn.Send(new NetworkPongMessage { clientTime = ping.clientTime, serverTime = Time.unscaledTime });
                    break;
            }
        }

        static void OnTransportDisconnected(int connectionId)
        {
            if (!connections.TryGetValue(connectionId, out NetworkConnectionToClient conn)) return;
            connections.Remove(connectionId);
            NetworkManager.singleton.OnServerDisconnectInternal(conn);
        }

        public static void SendToAll<T>(T message) where T : struct, NetworkMessage
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToList()) conn.Send(message);
        }

        // A ready client sees every spawned object: the host's client at once, a remote one through a batch of
        // SpawnMessages.
        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            List<NetworkIdentity> all = spawned.OrderBy(kv => kv.Key).Select(kv => kv.Value).Where(i => i != null).ToList();
            if (conn is LocalConnectionToClient)
            {
                foreach (NetworkIdentity identity in all) identity.HostClientSpawn();
                return;
            }
            conn.Send(new ObjectSpawnStartedMessage());
            foreach (NetworkIdentity identity in all) conn.Send(identity.SpawnMessageFor(conn));
            conn.Send(new ObjectSpawnFinishedMessage());
        }

        // Before a scene change. The host's client shares this process, so it is set not ready here at once.
        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToList())
            {
                conn.isReady = false;
                if (conn is LocalConnectionToClient local)
                {
                    local.connectionToServer.isReady = false;
                    NetworkClient.ready = false;
                }
                else conn.Send(new NotReadyMessage());
            }
        }

        // ---- players ----
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            // Unlike Mirror, which logs an error and returns false when the object has no
            // NetworkIdentity or the connection already has a player, this stub always returns
            // true and replaces conn.identity.
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            conn.identity = identity;
            if (conn is LocalConnectionToClient local)
            {
                NetworkClient.localPlayer = identity;
                local.connectionToServer.identity = identity;
            }
            if (!conn.isReady) SetClientReady(conn);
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
                Debug.LogWarning($"{obj} not spawned: no server is running here");
                return;
            }
            // Unlike Mirror, which logs an error and returns when the object has no
            // NetworkIdentity, this stub uses the component without checking it.
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity.isServer) return;
            identity.ServerSpawn(ownerConnection as NetworkConnectionToClient);
        }

        // Wakes and spawns the scene's networked objects that are not spawned yet (after a scene load, or when
        // hosting starts).
        public static bool SpawnObjects()
        {
            if (!active) return false;
            List<NetworkIdentity> sceneObjects = Engine.Find<NetworkIdentity>(true).Where(i => i.sceneId != 0 && !i.isServer).ToList();
            foreach (NetworkIdentity identity in sceneObjects) identity.gameObject.SetActive(true);
            foreach (NetworkIdentity identity in sceneObjects)
                if (identity != null) Spawn(identity.gameObject);
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            obj.GetComponent<NetworkIdentity>().ServerUnspawn(true);
            UnityEngine.Object.Destroy(obj);
        }

        public static void UnSpawn(GameObject obj)
        {
            if (obj != null) obj.GetComponent<NetworkIdentity>().ServerUnspawn(false);
        }
    }
}
