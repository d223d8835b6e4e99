// Stand-in for Mirror networking: the connections. NetworkConnectionToClient is the server's end of a remote client
// (messages go out through the transport), NetworkConnectionToServer the remote client's end; the Local* pair joins
// the host's server and local client inside one process: what one sends waits in the other's queue until the
// network update at the start of the next frame hands it on, as the host's messages do in Mirror.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public const int LocalConnectionId = 0;
        public readonly int connectionId;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }
        public readonly HashSet<NetworkIdentity> clientOwnedObjects = new HashSet<NetworkIdentity>();
        internal readonly Queue<byte[]> queue = new Queue<byte[]>();

        internal NetworkConnection(int connectionId) { this.connectionId = connectionId; }

        public abstract void Disconnect();

        public void Send<T>(T message) where T : struct, NetworkMessage => Deliver(MessagePacking.Pack(message));
        internal abstract void Deliver(ArraySegment<byte> data);

        // The messages queued before this update, handed to the receiving side.
        internal void Drain(Action<ArraySegment<byte>> receive)
        {
            for (int n = queue.Count; n > 0 && queue.Count > 0; n--) receive(new ArraySegment<byte>(queue.Dequeue()));
        }

        internal void DestroyOwnedObjects()
        {
            foreach (NetworkIdentity owned in clientOwnedObjects.ToList())
                if (owned != null) NetworkServer.Destroy(owned.gameObject);
            clientOwnedObjects.Clear();
        }

        public override string ToString() => $"connection({connectionId})";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        internal bool disconnectRequested;

        public NetworkConnectionToClient(int connectionId) : base(connectionId) { }

        // Closes the client's connection; the transport then reports it and the server runs OnServerDisconnect.
        public override void Disconnect()
        {
            isReady = false;
            disconnectRequested = true;
            NetworkServer.transport?.ServerDisconnect(connectionId);
        }

        internal override void Deliver(ArraySegment<byte> data) => NetworkServer.transport?.ServerSend(connectionId, data);
    }

    public class LocalConnectionToClient : NetworkConnectionToClient
    {
        internal LocalConnectionToServer connectionToServer;

        public LocalConnectionToClient() : base(LocalConnectionId) { }

        // As in Mirror, the host's own connection is only set not ready; the host keeps running.
        public override void Disconnect()
        {
            isReady = false;
            connectionToServer.isReady = false;
            NetworkClient.ready = false;
        }

        internal override void Deliver(ArraySegment<byte> data) => queue.Enqueue(data.ToArray());
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(0) { }

        public override void Disconnect()
        {
            isReady = false;
            NetworkClient.ready = false;
            NetworkClient.transport?.ClientDisconnect();
        }

        internal override void Deliver(ArraySegment<byte> data) => NetworkClient.transport?.ClientSend(data);
    }

    public class LocalConnectionToServer : NetworkConnectionToServer
    {
        internal LocalConnectionToClient connectionToClient;

        public override void Disconnect() => connectionToClient.Disconnect();

        internal override void Deliver(ArraySegment<byte> data) => queue.Enqueue(data.ToArray());
    }
}
