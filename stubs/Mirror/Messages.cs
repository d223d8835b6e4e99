// Stand-in for Mirror networking: the network message types that Mirror.Generated.cs reads and writes, and how they
// are framed. Between a host and a remote client they travel over the transport; the host's own client and server
// hand the same bytes to each other through a queue.
using System;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    public struct ReadyMessage : NetworkMessage { }
    public struct NotReadyMessage : NetworkMessage { }
    public struct AddPlayerMessage : NetworkMessage { }

    public struct SceneMessage : NetworkMessage
    {
        public string sceneName;
        public SceneOperation sceneOperation;
        public bool customHandling;
    }

    public struct CommandMessage : NetworkMessage
    {
        public uint netId;
        public int componentIndex;
        public int functionHash;
        public ArraySegment<byte> payload;
    }

    public struct RpcMessage : NetworkMessage
    {
        public uint netId;
        public int componentIndex;
        public int functionHash;
        public ArraySegment<byte> payload;
    }

    public struct SpawnMessage : NetworkMessage
    {
        public uint netId;
        public bool isLocalPlayer;
        public bool isOwner;
        public ulong sceneId;
        public Guid assetId;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public ArraySegment<byte> payload;
    }

    public struct ObjectSpawnStartedMessage : NetworkMessage { }
    public struct ObjectSpawnFinishedMessage : NetworkMessage { }
    public struct ObjectDestroyMessage : NetworkMessage { public uint netId; }
    public struct ObjectHideMessage : NetworkMessage { public uint netId; }

    public struct EntityStateMessage : NetworkMessage
    {
        public uint netId;
        public ArraySegment<byte> payload;
    }

    public struct NetworkPingMessage : NetworkMessage { public double clientTime; }

    public struct NetworkPongMessage : NetworkMessage
    {
        public double clientTime;
        public double serverTime;
    }

    // The server's answer once OnServerConnect kept a remote connection: the joining side then runs OnClientConnect.
    internal struct AcceptMessage : NetworkMessage { }

    // Frames on the wire: a ushort message id (the type's place in this list), then the message written by its
    // registered Writer<T>.
    internal static class MessagePacking
    {
        static readonly Type[] types =
        {
            typeof(AcceptMessage), typeof(ReadyMessage), typeof(NotReadyMessage), typeof(AddPlayerMessage), typeof(SceneMessage),
            typeof(CommandMessage), typeof(RpcMessage), typeof(SpawnMessage), typeof(ObjectSpawnStartedMessage),
            typeof(ObjectSpawnFinishedMessage), typeof(ObjectDestroyMessage), typeof(ObjectHideMessage),
            typeof(EntityStateMessage), typeof(NetworkPingMessage), typeof(NetworkPongMessage),
        };

        internal static ArraySegment<byte> Pack<T>(T message) where T : struct, NetworkMessage
        {
            var writer = new NetworkWriter();
            writer.WriteUShort((ushort)Array.IndexOf(types, typeof(T)));
            if (!(message is AcceptMessage)) writer.Write(message);
            return writer.ToArraySegment();
        }

        // Returns null for an unknown id.
        internal static object Unpack(ArraySegment<byte> data)
        {
            var reader = new NetworkReader(data);
            ushort id = reader.ReadUShort();
            if (id >= types.Length) return null;
            return id == 0 ? new AcceptMessage() : RemoteCalls.RemoteProcedureCalls.Serializer(types[id]).read(reader);
        }
    }
}
