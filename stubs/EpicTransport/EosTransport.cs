// Stand-in for the Epic Online Services transport for Mirror (EpicTransport): EOS is not available here, so the
// transport is inert: a server on it accepts no remote players (a host still plays locally) and a client's
// connection attempt fails at once, reported through OnClientDisconnected as a failed connect is.
using System;
using Mirror;
using UnityEngine;

namespace EpicTransport
{
    public class EOSSDKComponent : MonoBehaviour { }

    public class EosTransport : Transport
    {
        bool connectFailed;

        public override void ClientConnect(string address)
        {
            Debug.LogWarning("EosTransport: Epic Online Services are not available here; cannot connect to " + address);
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
        public override void ServerStart() =>
            Debug.LogWarning("EosTransport: Epic Online Services are not available here; no remote player can join.");
        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable) { }
        public override void ServerDisconnect(int connectionId) { }
        public override void ServerStop() { }
        public override void Shutdown() => connectFailed = false;
    }
}
