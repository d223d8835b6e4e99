// J29 Messages: the messages that src/Mirror/Mirror.Generated.cs registers carry a joined copy's game. This test's
// copy joins a host started as a second copy of the game, notes every message that reaches it over TCP, and plays
// until each kind has come; what it sends shows in the host's game.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class MessagesTests : GameTest
{
    [Fact]
    public void EveryMessageKindCrossesTheWire()
    {
        using (var host = new OtherCopy("Hosty", ""))
        {
            host.Send("click Main Menu/Host Button");
            Start();
            Assert.True(host.Shows("Scene loaded: Lobby"), host.Output);
            Run("click Main Menu/Join Button", "type Main Menu/Join Menu/IP Page/Address localhost", "click Main Menu/Join Menu/IP Page/Join");
            var received = new HashSet<Type>();
            Transport transport = Transport.activeTransport;
            Action<ArraySegment<byte>, int> deliver = transport.OnClientDataReceived;
            transport.OnClientDataReceived = (data, channel) => { received.Add(MessagePacking.Unpack(data).GetType()); deliver(data, channel); };
            Assert.True(RunUntil(() => GameNetworkManager.instance.RoomPlayers.Count == 2), host.Output);

            Assert.True(host.Sees("screen", "Lobby/Canvas/Players/Player 2: DefaultPlayerName"), host.Output);
            host.Send("click Lobby/Canvas/Start Button");
            Assert.True(RunUntil(() => GameManager.instance != null && GameManager.instance.CanStartGame), host.Output);
            Run("hold LeftShift", "key T", "release LeftShift");
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<Ore>().Any()));
            NetworkCommands.instance.NetworkDestroy(UnityEngine.Object.FindObjectsOfType<Ore>().First().gameObject);
            Run("hold LeftShift", "key K", "release LeftShift");

            Type[] kinds =
            {
                typeof(SceneMessage), typeof(NotReadyMessage), typeof(ObjectSpawnStartedMessage),
                typeof(SpawnMessage), typeof(ObjectSpawnFinishedMessage), typeof(RpcMessage), typeof(EntityStateMessage),
                typeof(ObjectHideMessage), typeof(ObjectDestroyMessage), typeof(NetworkPongMessage),
            };
            Assert.True(RunUntil(() => kinds.All(received.Contains), 20), string.Join(", ", kinds.Except(received)));
            // The server accepted this copy (its first message, handed on before the recording began) ...
            Assert.Contains("Client Connected", Output);
            // ... and Ready, AddPlayer and the commands went the other way: the host made this copy's player and
            // shows its name.
            Assert.True(host.Sees("screen", "Player [connId=1]/Name Tag/Text: DefaultPlayerName"), host.Output);
        }
    }
}
