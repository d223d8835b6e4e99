// J4 Host, J5 Join, J6 Choose level, J7 Start a level, J8 Play a level directly, J28 Leaving: with a second copy of
// the game joined over TCP where more than one player takes part.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Example;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// Shared network manager singleton; the tests read its room player list, its maximum
    /// connection count, the chosen level and the level data from it.
    /// </summary>
    static GameNetworkManager Manager => GameNetworkManager.instance;
    /// <summary>
    /// Lobby difficulty label, built from the player count and the chosen level's stars; one host
    /// with no saved stars reads "&lt;b&gt;Solo&lt;/b&gt; (1 Player) 0/3 Stars".
    /// </summary>
    static string Difficulty => Find<TMP_Text>("Lobby/Canvas/Difficulty").text;

    /// <summary>
    /// Starts in the Menu scene, clicks Host and waits half a second, so the Lobby scene is up
    /// before any assertion reads it.
    /// </summary>
    void Host()
    {
        Start();
        Run("click Main Menu/Host Button", "wait 0.5");
    }

    [Fact]
    public void HostingOpensTheLobbyWithTheSavedNameAsLeader()
    {
        Host();
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        // Single throws unless exactly one room player exists, so this line also checks that
        // hosting made only the host's own player.
        RoomPlayer host = Manager.RoomPlayers.Single();
        Assert.True(host.isLeader);
        Assert.Equal("DefaultPlayerName", host.DisplayName);
        // The lobby name is the saved player name followed by "'s Lobby".
        Assert.Equal("DefaultPlayerName's Lobby", Find<TMP_Text>("Lobby/Canvas/Lobby Name").text);
        Assert.Equal("<b>Solo</b> (1 Player) 0/3 Stars", Difficulty);
        // A plain host runs over TCP with Telepathy, which the second copies in this class join
        // through.
        Assert.IsType<TelepathyTransport>(Transport.activeTransport);
    }

    [Fact]
    public void ASecondHostOnThisMachineCannotTakeThePort()
    {
        Host();
        // The second copy starts with an empty command, so it waits in its menu until told to
        // host; it tries to host on the port this copy already holds.
        using (var second = new OtherCopy("Joey", ""))
        {
            second.Send("click Main Menu/Host Button");
            // Passing the second copy's output as the message prints its whole log if the expected
            // error text never shows.
            Assert.True(second.Shows("cannot be used"), second.Output);
            // The failed second host leaves this lobby with only its own player.
            Assert.Single(Manager.RoomPlayers);
        }
    }

    [Fact]
    public void SteamWithoutSteamFallsBackToAPlainHost()
    {
        Start();
        // Switches the matchmaking transport to Steam before hosting; the test still expects an
        // active server and the Lobby scene, with FizzySteamworks as the active transport.
        Find<BelveliaMatchmaking>("Network Manager").transport = TransportType.Steam;
        Run("click Main Menu/Host Button", "wait 0.5");
        Assert.True(NetworkServer.active);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Assert.IsType<Mirror.FizzySteam.FizzySteamworks>(Transport.activeTransport);
    }

    [Fact]
    public void ASecondCopyJoinsByLocalhostAndLeavesAgain()
    {
        Host();
        // The joiner's start command connects it to this copy by the name "localhost".
        using (var joiner = new OtherCopy("Joey", "join localhost"))
        {
            // RunUntil keeps this copy's game running until the condition holds or it gives up,
            // and returns whether it held.
            Assert.True(RunUntil(() => Manager.RoomPlayers.Count == 2), joiner.Output);
            Assert.Equal("<b>Duo</b> (2 Players) 0/3 Stars", Difficulty);
            Assert.True(RunUntil(() => Find<TMP_Text>("Lobby/Canvas/Players/Player 2").text == "Joey"), joiner.Output);
            Assert.True(RunUntil(() => joiner.Output.Contains("IP:127.0.0.1")), joiner.Output);
            // The joiner saves the address as typed, not the resolved one, in the preferences file
            // under its own data folder.
            Assert.Contains("\"LastIPv4Used\":\"localhost\"", File.ReadAllText(Path.Combine(joiner.DataPath, "Saves", "PlayerPreferences.txt")));

            // The leader's pick reaches the joiner, whose lobby lists both saved names.
            Run("click Lobby/Canvas/Levels/Level 1");
            // Sees sends "screen" to the joiner and waits until every listed line appears in what
            // it prints back.
            Assert.True(joiner.Sees("screen", "Lobby/Canvas/Difficulty: <b>Duo</b> (2 Players) 0/3 Stars", "Lobby/Canvas/Players/Player 1: DefaultPlayerName",
                "Lobby/Canvas/Players/Player 2: Joey", "Lobby/Canvas/Lobby Name: DefaultPlayerName's Lobby"), joiner.Output);

            // A third copy that leaves again is dropped from the joiner's lobby too.
            using (var third = new OtherCopy("Bob", "join localhost"))
            {
                Assert.True(joiner.Sees("screen", "Lobby/Canvas/Players/Player 3: Bob"), joiner.Output);
                third.Quit();
                // Once the third copy quits, its slot falls back to the placeholder text "Player
                // 3" rather than vanishing.
                Assert.True(joiner.Sees("screen", "Lobby/Canvas/Players/Player 3: Player 3"), joiner.Output);
            }

            // After the joiner quits, the host drops back to one room player, logs a disconnect
            // and shows Solo again.
            joiner.Quit();
            Assert.True(RunUntil(() => Manager.RoomPlayers.Count == 1));
            Assert.Contains("Disconnect", Output);
            Assert.Equal("<b>Solo</b> (1 Player) 0/3 Stars", Difficulty);
        }
    }

    [Fact]
    public void AJoinerIsTurnedAwayWhenTheLobbyIsFullOrALevelRuns()
    {
        Host();
        // The host's own player is already in the lobby, so a limit of 1 leaves no room and the
        // joiner must be refused.
        Manager.maxConnections = 1;
        using (var joiner = new OtherCopy("Joey", "join 127.0.0.1"))
        {
            Assert.True(RunUntil(() => joiner.Output.Contains("Client Disconnected")), joiner.Output);
            // Stripping carriage returns lets the check on "Client Connected" followed by a
            // newline work with either line ending; the joiner must never have logged a completed
            // connection.
            Assert.DoesNotContain("Client Connected\n", joiner.Output.Replace("\r", ""));
            Assert.Single(Manager.RoomPlayers);
        }
        // The limit goes back to 4, so this second refusal can only come from the level having
        // started.
        Manager.maxConnections = 4;
        Run("click Lobby/Canvas/Start Button", "wait 1");
        using (var joiner = new OtherCopy("Joey", "join 127.0.0.1"))
        {
            Assert.True(RunUntil(() => joiner.Output.Contains("Client Disconnected")), joiner.Output);
            Assert.Single(Manager.RoomPlayers);
        }
    }

    [Fact]
    public void AJoinerWhoseHostQuitsGoesBackToTheMenu()
    {
        Host();
        using (var joiner = new OtherCopy("Joey", "join localhost"))
        {
            Assert.True(RunUntil(() => joiner.Output.Contains("Scene loaded: Lobby")), joiner.Output);
            // Stops this copy's game, which is the host the joiner is connected to.
            GameHost.Stop();
            // Only output after the joiner's lobby load counts, so a Menu load from the joiner's
            // own start cannot satisfy the check.
            string AfterLobby() => joiner.Output.Substring(joiner.Output.IndexOf("Scene loaded: Lobby"));
            // Polls the joiner's log every 50 ms for up to 20 seconds without running this copy's
            // stopped game.
            var clock = Stopwatch.StartNew();
            while (!AfterLobby().Contains("Scene loaded: Menu") && clock.Elapsed.TotalSeconds < 20) Thread.Sleep(50);
            Assert.Contains("Client Disconnected", AfterLobby());
            Assert.True(AfterLobby().Contains("Scene loaded: Menu"), joiner.Output);
        }
    }

    [Fact]
    public void ChoosingALevelShowsItsIconAndItsStars()
    {
        // The progression file is written before Start so the game loads 2 solo stars for level 1
        // when it starts.
        Directory.CreateDirectory(Path.Combine(DataPath, "Saves"));
        File.WriteAllText(Path.Combine(DataPath, "Saves", "ProgressionData.txt"),
            "{\"levelProgression\":[{\"levelNumber\":1,\"soloStars\":2}]}");
        Host();
        Run("click Lobby/Canvas/Levels/Level 1");
        Assert.True(Find("Lobby/Canvas/Levels/Level 1/Target Icon").activeSelf);
        // The 2 saved solo stars replace the 0 shown when nothing is saved.
        Assert.Equal("<b>Solo</b> (1 Player) 2/3 Stars", Difficulty);
        Assert.Equal(1, Manager.LevelNumber);
    }

    [Fact]
    public void StartingLoadsTheLevelWithEveryPlayerLoadedIn()
    {
        Host();
        Run("click Lobby/Canvas/Start Button", "wait 1");
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
        // The level data name joins the scene name and the mode for the player count: one player
        // gives "Level 1 Solo".
        Assert.Equal("Level 1 Solo", Manager.levelData.name);
        RoomPlayer host = Manager.RoomPlayers.Single();
        // The single player must be marked both in game and loaded in before the game manager
        // allows the start.
        Assert.True(host.InGame && host.LoadedIn);
        Assert.True(GameManager.instance.CanStartGame);
        // The timer is still at the level's full time, since the game is only ready to start and
        // has not started.
        Assert.Equal(Manager.levelData.LevelTime, GameManager.instance.timeLeft);
        // Find throws ArgumentException for a path it cannot find, so this asserts that the
        // loading page is gone.
        Assert.Throws<ArgumentException>(() => Find("HUD/Loading Page"));
    }

    [Fact]
    public void BothCopiesLoadTheLevelAndTheJoinerPlaysInIt()
    {
        // HostLevelWithJoiner hands back a joined copy whose players are already in Level 1.
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            // Index 1 is the joiner's player as the host sees it; index 0 is the host's own.
            Transform other = Manager.RoomPlayers[1].transform;
            // The host spawns at x = -2.25 and the joiner at x = -0.75, 1.5 apart on the same
            // line.
            Assert.Equal(new Vector3(-2.25f, 0, 0), NetworkClient.localPlayer.transform.position);
            Assert.Equal(new Vector3(-0.75f, 0, 0), other.position);
            Assert.DoesNotContain("Loading", joiner.Recent); // the screen HostLevelWithJoiner saw
            Assert.Throws<ArgumentException>(() => Find("HUD/Loading Page"));

            // The joiner, not the host, opens the shop, so its interaction has to reach the server
            // to start the game.
            joiner.Send("aim Open Sign", "input Interact");
            Assert.True(RunUntil(() => GameManager.instance.GameStarted), joiner.Output);
            Assert.True(joiner.Sees("find Open Sign", "Animator: Flip=True"), joiner.Output); // the server's trigger reaches the joiner
            Assert.True(joiner.Sees("screen", "Popup Notification/Text: Shop Opened!"), joiner.Output);

            joiner.Send("move 1 0 0.6", "aim Iron Ore Box", "input Interact");
            // A positive x on the host shows that the joiner's walk toward the ore box reached the
            // server.
            Assert.True(RunUntil(() => other.position.x > 0), joiner.Output);
            PlayerControl control = other.GetComponent<PlayerControl>();
            // The held ore's owner connection equals the joiner's connection, so the server gave
            // the spawned ore to the joiner.
            Assert.True(RunUntil(() => control.HoldObject != null && control.HoldObject.GetComponent<NetworkIdentity>().connectionToClient == Manager.RoomPlayers[1].connectionToClient), joiner.Output);
            Assert.NotNull(control.HoldObject.GetComponent<Ore>());
        }
    }

    // Mirror's NetworkTransform: what the joiner holds follows its hand on the host; what the host places, the joiner
    // sees there.
    [Fact]
    public void ItemsTheJoinerHoldsAndCraftsStandInTheSamePlaceOnBothCopies()
    {
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            Run("aim Open Sign", "input Interact");
            Assert.True(RunUntil(() => GameManager.instance.GameStarted));
            // The joiner takes ore, moves while holding it, then prints where it sees the ore.
            joiner.Send("move 1 0 0.45", "aim Iron Ore Box", "input Interact", "wait 0.5", "move 0 -1 0.8", "wait 0.5", "find Ore(Clone)");
            Assert.True(joiner.Shows("Ore(Clone) at"), joiner.Output);
            Transform ore = Find("Ore(Clone)").transform;
            // Compares the joiner's printed position with the host's ore position, formatted the
            // same way; z below -1 shows the ore moved with the joiner.
            Assert.True(RunUntil(() => joiner.Recent.Contains("Ore(Clone) at " + ore.position) && ore.position.z < -1), joiner.Output);

            // The joiner throws the ore away, then uses the Work Station with the Handle Tab
            // selected; the final interaction crafts an Item.
            joiner.Send("input Throw 1", "input Throw 0", "hold LeftShift", "key R", "release LeftShift", "wait 1", "aim Leather(Clone)",
                "input Interact", "wait 0.5", "aim Work Station", "input Interact", "wait 0.5", "aim Work Station/Tabs/Handle Tab",
                "input Interact", "wait 0.5", "aim Work Station", "input Interact");
            Vector3 spawn = Find<CraftingStation>("Work Station").spawnPosition.position;
            Item item = null;
            // Waits until the host finds an Item within 0.1 of the station's spawn point, keeping
            // it for the comparison below.
            Assert.True(RunUntil(() => (item = UnityEngine.Object.FindObjectOfType<Item>()) != null && Vector3.Distance(spawn, item.transform.position) < 0.1f), joiner.Output);
            Run("wait 1");
            // The joiner must print the same position string the host has for the crafted item.
            Assert.True(joiner.Sees("find Item(Clone)", "Item(Clone) at " + item.transform.position), joiner.Output);
        }
    }

    [Fact]
    public void AJoinerLeavingMidLevelIsDroppedAndItsOreReturnsToTheServer()
    {
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            // Taken before the joiner leaves, so the test can later check that this component was
            // destroyed.
            PlayerControl control = Manager.RoomPlayers[1].GetComponent<PlayerControl>();
            Run("aim Open Sign", "input Interact");
            Assert.True(RunUntil(() => GameManager.instance.GameStarted));
            joiner.Send("move 1 0 0.6", "aim Iron Ore Box", "input Interact");
            // A non-null owner connection shows the ore in the joiner's hand belongs to a client.
            Assert.True(RunUntil(() => control.HoldObject != null && control.HoldObject.GetComponent<NetworkIdentity>().connectionToClient != null), joiner.Output);
            NetworkIdentity ore = control.HoldObject.GetComponent<NetworkIdentity>();

            joiner.Quit();
            Assert.True(RunUntil(() => Manager.RoomPlayers.Count == 1));
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // the joiner's player object is gone.
            Assert.True(control == null);
            // The ore outlives the joiner's departure, stays a server object and no longer has an
            // owner connection.
            Assert.True(ore != null && ore.isServer);
            Assert.Null(ore.connectionToClient);
            Assert.Contains("Disconnect", Output);
        }
    }

    [Fact]
    public void ALevelPlayedDirectlyHostsItself()
    {
        // Starting directly in Level 1 skips the menu and lobby.
        Start("Level 1");
        Run("wait 0.5");
        Assert.True(NetworkServer.active);
        Assert.True(Manager.AutoHostInEditor && Manager.InGame);
        Assert.Equal("Level 1", Manager.onlineScene);
        Assert.NotNull(NetworkClient.localPlayer);
        // With no lobby, the local player is placed at the level's first spawn point.
        Assert.Equal(Find("Game Manager/Spawn 1").transform.position, NetworkClient.localPlayer.transform.position);
        Assert.DoesNotContain("Exception", Output);
        // Reloading the level must not leave a second network manager; the one AutoHosting left is
        // the manager's parent.
        Manager.ServerChangeScene("Level 1");
        Run("wait 0.5");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameNetworkManager>());
        Assert.Same(Manager.transform.parent.GetComponent<AutoHosting>(), UnityEngine.Object.FindObjectsOfType<AutoHosting>().Single());
    }
}
