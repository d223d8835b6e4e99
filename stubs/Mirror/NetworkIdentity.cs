// Stand-in for Mirror networking: NetworkIdentity, the component that makes an object networked. The server gives it
// a netId when spawned (NetworkServer.spawned) and the host's local client sees it once ready
// (NetworkClient.spawned); isServer/isClient/hasAuthority follow those tables. The owner connection, authority
// changes and the OnStart*/OnStop* callbacks of the object's NetworkBehaviours run when Mirror runs them. Runtime
// state is kept in private fields, so Instantiate does not copy it.
using System;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        uint id;
        bool authority, notifiedAuthority;
        NetworkConnectionToClient owner;
        internal bool sceneObject;

        bool InServer => id != 0 && NetworkServer.spawned.TryGetValue(id, out NetworkIdentity i) && ReferenceEquals(i, this);
        bool InClient => id != 0 && NetworkClient.spawned.TryGetValue(id, out NetworkIdentity i) && ReferenceEquals(i, this);

        public uint netId => InServer || InClient ? id : 0;
        public bool isServer => InServer;
        public bool isClient => InClient;
        public bool isLocalPlayer => ReferenceEquals(NetworkClient.localPlayer, this);
        public bool hasAuthority => InClient && authority;
        public NetworkConnectionToClient connectionToClient => InServer ? owner : null;
        public NetworkConnection connectionToServer => isLocalPlayer ? NetworkClient.connection : null;
        public NetworkBehaviour[] NetworkBehaviours => GetComponents<NetworkBehaviour>();

        internal static NetworkIdentity Find(uint netId)
        {
            if (netId == 0) return null;
            if (NetworkServer.spawned.TryGetValue(netId, out NetworkIdentity identity) && identity != null) return identity;
            if (NetworkClient.spawned.TryGetValue(netId, out identity) && identity != null) return identity;
            return null;
        }

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            if (!isServer)
            {
                Debug.LogError($"AssignClientAuthority can only be called on the server for spawned objects: {gameObject}");
                return false;
            }
            if (!(conn is NetworkConnectionToClient client))
            {
                Debug.LogError($"AssignClientAuthority for {gameObject} owner cannot be null. Use RemoveClientAuthority() instead.");
                return false;
            }
            if (owner != null && owner != client)
            {
                Debug.LogError($"AssignClientAuthority for {gameObject} already has an owner. Use RemoveClientAuthority() first.");
                return false;
            }
            SetOwner(client);
            if (isClient) NotifyAuthority();
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (!isServer)
            {
                Debug.LogError($"RemoveClientAuthority can only be called on the server for spawned objects: {gameObject}");
                return;
            }
            if (owner != null && ReferenceEquals(owner.identity, this))
            {
                Debug.LogError("RemoveClientAuthority cannot remove authority for a player object");
                return;
            }
            if (owner == null) return;
            owner.clientOwnedObjects.Remove(this);
            SetOwner(null);
            if (isClient) NotifyAuthority();
        }

        void SetOwner(NetworkConnectionToClient conn)
        {
            owner = conn;
            conn?.clientOwnedObjects.Add(this);
            // Only the host's own client holds authority in this process; a remote owner holds it on its side.
            authority = conn is LocalConnectionToClient;
        }

        void Each(Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour behaviour in NetworkBehaviours)
            {
                try { callback(behaviour); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void NotifyAuthority()
        {
            bool now = hasAuthority;
            if (now == notifiedAuthority) return;
            notifiedAuthority = now;
            if (now) Each(b => b.OnStartAuthority());
            else Each(b => b.OnStopAuthority());
        }

        // Server side: takes a netId and runs OnStartServer; the host's client sees it at once if it is ready.
        internal void ServerSpawn(NetworkConnectionToClient conn)
        {
            id = NetworkServer.NextNetId();
            notifiedAuthority = false;
            SetOwner(conn);
            NetworkServer.spawned[id] = this;
            Each(b => b.OnStartServer());
            if (InServer && NetworkServer.localConnection != null && NetworkServer.localConnection.isReady) HostClientSpawn();
        }

        // The host's local client starts the object: authority, OnStartClient, then OnStartLocalPlayer.
        internal void HostClientSpawn()
        {
            if (InClient || !InServer) return;
            NetworkClient.spawned[id] = this;
            NotifyAuthority();
            Each(b => b.OnStartClient());
            if (isLocalPlayer) Each(b => b.OnStartLocalPlayer());
        }

        internal void ClientUnspawn()
        {
            if (!InClient) return;
            if (authority) { authority = false; NotifyAuthority(); }
            Each(b => b.OnStopClient());
            NetworkClient.spawned.Remove(id);
            ClearLocalPlayer();
        }

        void ClearLocalPlayer()
        {
            if (!isLocalPlayer) return;
            NetworkClient.localPlayer = null;
            if (NetworkClient.connection != null && ReferenceEquals(NetworkClient.connection.identity, this)) NetworkClient.connection.identity = null;
        }

        internal void ServerUnspawn()
        {
            if (!InServer) return;
            ClientUnspawn();
            Each(b => b.OnStopServer());
            NetworkServer.spawned.Remove(id);
            if (owner != null)
            {
                owner.clientOwnedObjects.Remove(this);
                if (ReferenceEquals(owner.identity, this)) owner.identity = null;
            }
            owner = null;
            authority = false;
            id = 0;
        }

        // Destroyed without NetworkServer.Destroy (a scene unload, Object.Destroy): unspawn it as Mirror does.
        void OnDestroy()
        {
            if (InServer) ServerUnspawn();
            else ClientUnspawn();
            ClearLocalPlayer();
        }
    }
}
