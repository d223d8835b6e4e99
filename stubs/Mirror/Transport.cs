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
