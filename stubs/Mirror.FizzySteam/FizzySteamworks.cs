// Stand-in for the FizzySteamworks transport for Mirror (Mirror.FizzySteam): Steam is not running here, so the
// transport is inert: a server on it accepts no remote players (a host still plays locally) and a client's
// connection attempt fails at once, reported through OnClientDisconnected as a failed connect is.
using System;
using UnityEngine;

namespace Mirror.FizzySteam
{
    public class FizzySteamworks : Transport
    {
        bool connectFailed;

        public override void ClientConnect(string address)
        {
            Debug.LogWarning("FizzySteamworks: Steam is not running; cannot connect to " + address);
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
        public override void ServerStart() => Debug.LogWarning("FizzySteamworks: Steam is not running; no remote player can join.");
        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable) { }
        public override void ServerDisconnect(int connectionId) { }
        public override void ServerStop() { }
        public override void Shutdown() => connectFailed = false;
    }
}
