// Stand-in for Mirror networking: Transport, the base of the components that carry bytes between server and
// clients. The server and client set the On* callbacks; a transport raises them from its *EarlyUpdate methods,
// which the NetworkManager calls on the main thread each frame.
using System;
using UnityEngine;

namespace Mirror
{
    public static class Channels
    {
        public const int Reliable = 0;
    }

    public abstract class Transport : MonoBehaviour
    {
        public static Transport activeTransport;

        public Action OnClientConnected;
        public Action<ArraySegment<byte>, int> OnClientDataReceived;
        public Action OnClientDisconnected;
        public Action<int> OnServerConnected;
        public Action<int, ArraySegment<byte>, int> OnServerDataReceived;
        public Action<int> OnServerDisconnected;

        public abstract void ClientConnect(string address);
        public abstract void ClientSend(ArraySegment<byte> segment, int channelId = Channels.Reliable);
        public abstract void ClientDisconnect();
        public abstract void ServerStart();
        public abstract void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable);
        public abstract void ServerDisconnect(int connectionId);
        public abstract void ServerStop();
        public abstract void Shutdown();

        public virtual void ClientEarlyUpdate() { }
        public virtual void ServerEarlyUpdate() { }

        public virtual void OnApplicationQuit() => Shutdown();
    }
}

namespace Mirror
{
    // The stand-ins' transports over services that are not available here (Steam, Epic): a server on one accepts no
    // remote players (a host still plays locally) and a client's connection attempt fails at once, reported through
    // OnClientDisconnected as a failed connect is.
    public abstract class UnavailableTransport : Transport
    {
        bool connectFailed;
        protected abstract string Unavailable { get; }

        public override void ClientConnect(string address)
        {
            Debug.LogWarning($"{GetType().Name}: {Unavailable}; cannot connect to {address}");
            connectFailed = true;
        }

        public override void ClientEarlyUpdate()
        {
            if (!connectFailed) return;
            connectFailed = false;
            OnClientDisconnected?.Invoke();
        }

        public override void ClientSend(ArraySegment<byte> segment, int channelId = Channels.Reliable) { }
        public override void ClientDisconnect() => connectFailed = false;
        public override void ServerStart() => Debug.LogWarning($"{GetType().Name}: {Unavailable}; no remote player can join.");
        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable) { }
        public override void ServerDisconnect(int connectionId) { }
        public override void ServerStop() { }
        public override void Shutdown() => connectFailed = false;
    }
}
