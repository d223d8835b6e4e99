// Stand-in for Mirror networking: NetworkIdentity, the component that makes an object networked. The server gives it
// a netId when spawned (NetworkServer.spawned) and each ready client sees it (NetworkClient.spawned): the host's
// local client shares the server's object, a remote client makes its own from the SpawnMessage (a prefab by its
// asset id, a scene object by its scene id). isServer/isClient/hasAuthority follow those tables. The owner
// connection, authority changes, the [SyncVar] fields' state and the OnStart*/OnStop* callbacks of the object's
// NetworkBehaviours are kept here. Runtime state is kept in private fields, so Instantiate does not copy it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        uint id;
        bool authority, notifiedAuthority, clientStarted;
        NetworkConnectionToClient owner;
        object[][] sentState;
        internal ulong sceneId;
        // The name of the prefab this object was made from, as Mirror's asset id.
        [SerializeField] string assetName;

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
        internal Guid assetId => string.IsNullOrEmpty(assetName) ? Guid.Empty : new Guid(MD5.HashData(Encoding.UTF8.GetBytes(assetName)));

        // The editor gives a prefab its asset id when it loads it.
        void OnValidate()
        {
            if (gameObject.isAsset) assetName = name;
        }

        internal static NetworkIdentity Find(uint netId)
        {
            if (netId == 0) return null;
            if (NetworkServer.spawned.TryGetValue(netId, out NetworkIdentity identity) && identity != null) return identity;
            if (NetworkClient.spawned.TryGetValue(netId, out identity) && identity != null) return identity;
            return null;
        }

        // A loaded scene's networked objects stay inactive until they are spawned; each gets an id from its place in
        // the scene, the same in every copy of the game.
        internal static void PrepareSceneObjects(Scene scene)
        {
            foreach (NetworkIdentity identity in Engine.Find<NetworkIdentity>(true).ToList())
            {
                if (identity.gameObject.scene.name != scene.name || identity.id != 0) continue;
                ulong hash = 14695981039346656037;
                foreach (byte b in Encoding.UTF8.GetBytes(scene.name + "/" + identity.transform.Path)) hash = (hash ^ b) * 1099511628211;
                identity.sceneId = hash;
                identity.gameObject.SetActive(false);
            }
        }

        // ---- authority ----
        public bool AssignClientAuthority(NetworkConnection conn)
        {
            if (!isServer || !(conn is NetworkConnectionToClient client))
            {
                Debug.LogWarning($"{name}: authority is given on the server, to a client's connection");
                return false;
            }
            if (owner != null && owner != client)
            {
                Debug.LogWarning($"{name} already belongs to {owner}; take its authority away first");
                return false;
            }
            SetOwner(client);
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (owner == null) return;
            owner.clientOwnedObjects.Remove(this);
            SetOwner(null);
        }

        // The old and the new owner learn of the change through a SpawnMessage for the object they already have.
        void SetOwner(NetworkConnectionToClient conn)
        {
            NetworkConnectionToClient previous = owner;
            TakeOwner(conn);
            if (isClient) NotifyAuthority();
            foreach (NetworkConnectionToClient c in new[] { previous, conn }.Distinct())
                if (NetworkServer.IsReadyRemote(c)) c.Send(SpawnMessageFor(c));
        }

        void TakeOwner(NetworkConnectionToClient conn)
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
        }

        // ---- server ----
        // Takes a netId and runs OnStartServer; the host's client sees it at once if it is ready, remote clients
        // that are ready get a SpawnMessage.
        internal void ServerSpawn(NetworkConnectionToClient conn)
        {
            id = NetworkServer.NextNetId();
            notifiedAuthority = false;
            TakeOwner(conn);
            NetworkServer.spawned[id] = this;
            sentState = NetworkBehaviours.Select(b => SyncVars(b).Select(f => f.GetValue(b)).ToArray()).ToArray();
            Each(b => b.OnStartServer());
            if (!InServer) return;
            if (NetworkServer.localConnection != null && NetworkServer.localConnection.isReady) HostClientSpawn();
            foreach (NetworkConnectionToClient c in NetworkServer.ReadyRemotes()) c.Send(SpawnMessageFor(c));
        }

        internal SpawnMessage SpawnMessageFor(NetworkConnection conn)
        {
            var writer = new NetworkWriter();
            WriteState(writer, null);
            return new SpawnMessage
            {
                netId = id, isLocalPlayer = ReferenceEquals(conn.identity, this), isOwner = owner == conn, sceneId = sceneId,
                assetId = sceneId == 0 ? assetId : Guid.Empty, position = transform.position, rotation = transform.rotation,
                scale = transform.localScale, payload = writer.ToArraySegment(),
            };
        }

        // destroyed: the object goes (ObjectDestroyMessage); else it stays here unspawned (ObjectHideMessage).
        internal void ServerUnspawn(bool destroyed)
        {
            if (!InServer) return;
            foreach (NetworkConnectionToClient c in NetworkServer.ReadyRemotes())
            {
                if (destroyed) c.Send(new ObjectDestroyMessage { netId = id });
                else c.Send(new ObjectHideMessage { netId = id });
            }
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

        // ---- sync vars ----
        static readonly Dictionary<Type, FieldInfo[]> syncVars = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SyncVars(NetworkBehaviour behaviour)
        {
            Type type = behaviour.GetType();
            if (syncVars.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsDefined(typeof(SyncVarAttribute))));
            return syncVars[type] = list.ToArray();
        }

        // Per behaviour with sync vars: its index, a mask of the fields written, their values. With `since` only the
        // fields that differ from it, else all. Returns the values now.
        object[][] WriteState(NetworkWriter writer, object[][] since)
        {
            NetworkBehaviour[] behaviours = NetworkBehaviours;
            var now = new object[behaviours.Length][];
            for (int i = 0; i < behaviours.Length; i++)
            {
                FieldInfo[] fields = SyncVars(behaviours[i]);
                now[i] = fields.Select(f => f.GetValue(behaviours[i])).ToArray();
                ulong mask = 0;
                for (int f = 0; f < fields.Length; f++)
                    if (since == null || !Equals(now[i][f], since[i][f])) mask |= 1UL << f;
                if (mask == 0) continue;
                writer.WriteByte((byte)i);
                writer.WriteULong(mask);
                for (int f = 0; f < fields.Length; f++)
                    if ((mask & (1UL << f)) != 0) RemoteCalls.RemoteProcedureCalls.Serializer(fields[f].FieldType).write(writer, now[i][f]);
            }
            return now;
        }

        // Sends the sync vars changed since the last time to the ready remote clients (the host's client shares them).
        internal void SendState()
        {
            if (!InServer || sentState == null) return;
            var writer = new NetworkWriter();
            object[][] now = WriteState(writer, sentState);
            if (writer.Position == 0) return;
            sentState = now;
            var message = new EntityStateMessage { netId = id, payload = writer.ToArraySegment() };
            foreach (NetworkConnectionToClient c in NetworkServer.ReadyRemotes()) c.Send(message);
        }

        internal void ApplyState(ArraySegment<byte> payload)
        {
            var reader = new NetworkReader(payload);
            NetworkBehaviour[] behaviours = NetworkBehaviours;
            while (reader.Remaining > 0)
            {
                NetworkBehaviour behaviour = behaviours[reader.ReadByte()];
                FieldInfo[] fields = SyncVars(behaviour);
                ulong mask = reader.ReadULong();
                for (int f = 0; f < fields.Length; f++)
                    if ((mask & (1UL << f)) != 0) fields[f].SetValue(behaviour, RemoteCalls.RemoteProcedureCalls.Serializer(fields[f].FieldType).read(reader));
            }
        }

        // ---- client ----
        // The host's local client starts the server's object.
        internal void HostClientSpawn()
        {
            if (InClient || !InServer) return;
            NetworkClient.spawned[id] = this;
            ClientStart();
        }

        // A remote client takes the server's netId, ownership and state for its copy of the object.
        internal void ClientSpawn(SpawnMessage message)
        {
            id = message.netId;
            NetworkClient.spawned[id] = this;
            authority = message.isOwner;
            if (message.isLocalPlayer)
            {
                NetworkClient.localPlayer = this;
                NetworkClient.connection.identity = this;
            }
            ApplyState(message.payload);
        }

        // Authority, then OnStartClient; for an object already started only the authority change.
        internal void ClientStart()
        {
            if (clientStarted) { NotifyAuthority(); return; }
            clientStarted = true;
            NotifyAuthority();
            Each(b => b.OnStartClient());
        }

        internal void ClientUnspawn()
        {
            if (!InClient) return;
            if (authority) { authority = false; NotifyAuthority(); }
            Each(b => b.OnStopClient());
            NetworkClient.spawned.Remove(id);
            clientStarted = false;
            ClearLocalPlayer();
            if (!NetworkServer.active) id = 0;
        }

        void ClearLocalPlayer()
        {
            if (!isLocalPlayer) return;
            NetworkClient.localPlayer = null;
            if (NetworkClient.connection != null && ReferenceEquals(NetworkClient.connection.identity, this)) NetworkClient.connection.identity = null;
        }

        // Destroyed without NetworkServer.Destroy (a scene unload, Object.Destroy): unspawn it as Mirror does.
        void OnDestroy()
        {
            if (InServer) ServerUnspawn(true);
            else ClientUnspawn();
            ClearLocalPlayer();
        }
    }
}
