// Stand-in for Mirror networking: the client. In a host it is joined to the server by a local connection and shares
// the server's objects; a remote client connects through the active transport, counts as connected once the server
// accepts it, follows the server's scene, makes its copies of the spawned objects (registered prefabs by asset id,
// scene objects by scene id), applies their state and runs the RPCs that arrive. Keeps the registered prefabs, the
// objects this client sees by netId, and the local player.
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
        static readonly Dictionary<Guid, GameObject> prefabsById = new Dictionary<Guid, GameObject>();
        // Objects of a spawn batch (ObjectSpawnStarted to ObjectSpawnFinished) start together at its end.
        static List<NetworkIdentity> batch;
        static float nextPing;

        public static NetworkConnection connection { get; private set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        public static bool ready { get; internal set; }
        public static bool active => state == ConnectState.Connecting || state == ConnectState.Connected;
        public static bool isConnected => state == ConnectState.Connected;
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        public static void RegisterPrefab(GameObject prefab) => prefabsById[prefab.GetComponent<NetworkIdentity>().assetId] = prefab;

        // ---- connecting ----
        public static void Connect(string address)
        {
            transport = Transport.activeTransport;
            transport.OnClientConnected = null;
            transport.OnClientDataReceived = (data, channel) => OnData(data);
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

        internal static void NetworkUpdate()
        {
            if (!active) return;
            if (NetworkServer.localConnection != null)
            {
                NetworkServer.localConnection.Drain(OnData);
                return;
            }
            transport?.ClientEarlyUpdate();
            // A remote client pings the server every two seconds, as Mirror does to measure the round trip.
            if (isConnected && Time.unscaledTime >= nextPing)
            {
                nextPing = Time.unscaledTime + 2;
                connection.Send(new NetworkPingMessage { clientTime = Time.unscaledTime });
            }
        }

        static void OnData(ArraySegment<byte> data)
        {
            object message;
            try { message = MessagePacking.Unpack(data); }
            catch (Exception e)
            {
                Debug.LogWarning($"Unreadable message from the server: {e.Message}");
                return;
            }
            switch (message)
            {
                case AcceptMessage _:
                    if (state != ConnectState.Connecting) return;
                    state = ConnectState.Connected;
                    NetworkManager.singleton.OnClientConnectInternal();
                    break;
                case SceneMessage scene:
                    NetworkManager.singleton.OnClientSceneInternal(scene);
                    break;
                case NotReadyMessage _:
                    ready = false;
                    connection.isReady = false;
                    break;
                case RpcMessage rpc:
                    RemoteCalls.RemoteProcedureCalls.OnRpc(rpc);
                    break;
                case ObjectSpawnStartedMessage _:
                    batch = new List<NetworkIdentity>();
                    break;
                case SpawnMessage spawn:
                    OnSpawn(spawn);
                    break;
                case ObjectSpawnFinishedMessage _:
                    List<NetworkIdentity> started = batch ?? new List<NetworkIdentity>();
                    batch = null;
                    foreach (NetworkIdentity identity in started.OrderBy(i => i.netId)) if (identity != null) identity.ClientStart();
                    break;
                case ObjectDestroyMessage destroy:
                    Unspawn(destroy.netId, true);
                    break;
                case ObjectHideMessage hide:
                    Unspawn(hide.netId, false);
                    break;
                case EntityStateMessage entity:
                    if (spawned.TryGetValue(entity.netId, out NetworkIdentity target) && target != null) target.ApplyState(entity.payload);
                    break;
                // NetworkPongMessage: Mirror measures the round trip with it; nothing in the game reads that.
            }
        }

        // The server's object: the copy this client already has, a scene object by its scene id, or a new instance
        // of the registered prefab.
        static void OnSpawn(SpawnMessage message)
        {
            if (!spawned.TryGetValue(message.netId, out NetworkIdentity identity) || identity == null)
            {
                if (message.sceneId != 0)
                {
                    identity = Engine.Find<NetworkIdentity>(true).FirstOrDefault(i => i.sceneId == message.sceneId && !i.isClient);
                    if (identity == null) return;
                    identity.gameObject.SetActive(true);
                }
                else if (prefabsById.TryGetValue(message.assetId, out GameObject prefab))
                    identity = UnityEngine.Object.Instantiate(prefab, message.position, message.rotation).GetComponent<NetworkIdentity>();
                else
                {
                    Debug.LogWarning($"No registered prefab for the object {message.netId} the server spawned");
                    return;
                }
                identity.transform.SetPositionAndRotation(message.position, message.rotation);
                identity.transform.localScale = message.scale;
            }
            identity.ClientSpawn(message);
            if (batch != null) batch.Add(identity);
            else identity.ClientStart();
        }

        static void Unspawn(uint netId, bool destroy)
        {
            if (!spawned.TryGetValue(netId, out NetworkIdentity identity) || identity == null) return;
            identity.ClientUnspawn();
            if (destroy || identity.sceneId == 0) UnityEngine.Object.Destroy(identity.gameObject);
            else identity.gameObject.SetActive(false);
        }

        static void OnTransportDisconnected()
        {
            // A disconnect this client asked for (StopClient) is not reported again.
            if (state == ConnectState.Disconnected || state == ConnectState.None) return;
            state = ConnectState.Disconnected;
            ready = false;
            NetworkManager.singleton.OnClientDisconnectInternal();
        }

        // ---- ready and player ----
        public static bool Ready()
        {
            ready = true;
            connection.isReady = true;
            connection.Send(new ReadyMessage());
            return true;
        }

        public static bool AddPlayer()
        {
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

        // A remote client's copies of the server's objects go: prefab instances are destroyed.
        public static void Shutdown()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToList())
            {
                if (identity == null) continue;
                identity.ClientUnspawn();
                if (!NetworkServer.active && identity.sceneId == 0) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            if (transport != null)
            {
                transport.OnClientDataReceived = null;
                transport.OnClientDisconnected = null;
                transport = null;
            }
            batch = null;
            localPlayer = null;
            ready = false;
            connection = null;
            state = ConnectState.None;
        }
    }
}
