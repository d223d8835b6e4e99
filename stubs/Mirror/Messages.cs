// Stand-in for Mirror networking: the network message types that Mirror.Generated.cs reads and writes. Ready,
// NotReady, AddPlayer and Scene messages travel between a host and a remote client over the transport.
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

    // Frames on the wire: a ushort message id, then the message written by its registered Writer<T>.
    internal static class MessagePacking
    {
        const ushort Accept = 1, Ready = 2, NotReady = 3, AddPlayer = 4, Scene = 5;

        static ushort Id(object message) => message switch
        {
            AcceptMessage _ => Accept,
            ReadyMessage _ => Ready,
            NotReadyMessage _ => NotReady,
            AddPlayerMessage _ => AddPlayer,
            SceneMessage _ => Scene,
            _ => throw new ArgumentException($"{message.GetType()} is not sent over the transport"),
        };

        internal static ArraySegment<byte> Pack<T>(T message) where T : struct, NetworkMessage
        {
            var writer = new NetworkWriter();
            writer.WriteUShort(Id(message));
            if (!(message is AcceptMessage)) writer.Write(message);
            return writer.ToArraySegment();
        }

        // Returns null for an unknown id.
        internal static object Unpack(ArraySegment<byte> data)
        {
            var reader = new NetworkReader(data);
            switch (reader.ReadUShort())
            {
                case Accept: return new AcceptMessage();
                case Ready: return reader.Read<ReadyMessage>();
                case NotReady: return reader.Read<NotReadyMessage>();
                case AddPlayer: return reader.Read<AddPlayerMessage>();
                case Scene: return reader.Read<SceneMessage>();
                default: return null;
            }
        }
    }
}
