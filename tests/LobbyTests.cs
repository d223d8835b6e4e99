// J4 Host, J5 Join, J6 Choose level, J7 Start a level, J8 Play a level directly, J28 Leaving.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Example;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : GameTest
{
    static GameNetworkManager Manager => GameNetworkManager.instance;
    static string Difficulty => Find<TMP_Text>("Lobby/Canvas/Difficulty").text;

    void Host()
    {
        Start();
        Run("click Main Menu/Host Button", "wait 0.5");
    }

    // Runs frames in real time (the other copy of the game runs beside this one) until the condition holds.
    static bool RunUntil(Func<bool> condition, float seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            GameHost.Frame();
            Thread.Sleep(15);
        }
        return true;
    }

    // A second copy of the game started with "join <address>", in a data folder of its own.
    sealed class Joiner : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-join-" + Guid.NewGuid().ToString("N"));
        public string Output { get { lock (output) return output.ToString(); } }

        public Joiner(string address)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(GameHost).Assembly.Location}\" join {address}")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.Environment["GAME_DATA_PATH"] = DataPath;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public void Quit()
        {
            process.StandardInput.WriteLine("quit");
            process.WaitForExit(20000);
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }
    }

    [Fact]
    public void HostingOpensTheLobbyWithTheSavedNameAsLeader()
    {
        Host();
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        RoomPlayer host = Manager.RoomPlayers.Single();
        Assert.True(host.isLeader);
        Assert.Equal("DefaultPlayerName", host.DisplayName);
        Assert.Equal("DefaultPlayerName's Lobby", Find<TMP_Text>("Lobby/Canvas/Lobby Name").text);
        Assert.Equal("<b>Solo</b> (1 Player) 0/3 Stars", Difficulty);
        Assert.IsType<TelepathyTransport>(Transport.activeTransport);
    }

    [Fact]
    public void SteamWithoutSteamFallsBackToAPlainHost()
    {
        Start();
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
        using (var joiner = new Joiner("localhost"))
        {
            Assert.True(RunUntil(() => Manager.RoomPlayers.Count == 2), joiner.Output);
            Assert.Equal("<b>Duo</b> (2 Players) 0/3 Stars", Difficulty);
            Assert.True(RunUntil(() => joiner.Output.Contains("Scene loaded: Lobby")), joiner.Output);
            Assert.Contains("IP:127.0.0.1", joiner.Output);
            Assert.Contains("\"LastIPv4Used\":\"localhost\"", File.ReadAllText(Path.Combine(joiner.DataPath, "Saves", "PlayerPreferences.txt")));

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
        Manager.maxConnections = 1;
        using (var joiner = new Joiner("127.0.0.1"))
        {
            Assert.True(RunUntil(() => joiner.Output.Contains("Client Disconnected")), joiner.Output);
            Assert.DoesNotContain("Client Connected\n", joiner.Output.Replace("\r", ""));
            Assert.Single(Manager.RoomPlayers);
        }
        Manager.maxConnections = 4;
        Run("click Lobby/Canvas/Start Button", "wait 1");
        using (var joiner = new Joiner("127.0.0.1"))
        {
            Assert.True(RunUntil(() => joiner.Output.Contains("Client Disconnected")), joiner.Output);
            Assert.Single(Manager.RoomPlayers);
        }
    }

    [Fact]
    public void AJoinerWhoseHostQuitsGoesBackToTheMenu()
    {
        Host();
        using (var joiner = new Joiner("localhost"))
        {
            Assert.True(RunUntil(() => joiner.Output.Contains("Scene loaded: Lobby")), joiner.Output);
            GameHost.Stop();
            string AfterLobby() => joiner.Output.Substring(joiner.Output.IndexOf("Scene loaded: Lobby"));
            var clock = Stopwatch.StartNew();
            while (!AfterLobby().Contains("Scene loaded: Menu") && clock.Elapsed.TotalSeconds < 20) Thread.Sleep(50);
            Assert.Contains("Client Disconnected", AfterLobby());
            Assert.True(AfterLobby().Contains("Scene loaded: Menu"), joiner.Output);
        }
    }

    [Fact]
    public void ChoosingALevelShowsItsIconAndItsStars()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "Saves"));
        File.WriteAllText(Path.Combine(DataPath, "Saves", "ProgressionData.txt"),
            "{\"levelProgression\":[{\"levelNumber\":1,\"soloStars\":2}]}");
        Host();
        Run("click Lobby/Canvas/Levels/Level 1");
        Assert.True(Find("Lobby/Canvas/Levels/Level 1/Target Icon").activeSelf);
        Assert.Equal("<b>Solo</b> (1 Player) 2/3 Stars", Difficulty);
        Assert.Equal(1, Manager.LevelNumber);
    }

    [Fact]
    public void StartingLoadsTheLevelWithEveryPlayerLoadedIn()
    {
        Host();
        Run("click Lobby/Canvas/Start Button", "wait 1");
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
        Assert.Equal("Level 1 Solo", Manager.levelData.name);
        RoomPlayer host = Manager.RoomPlayers.Single();
        Assert.True(host.InGame && host.LoadedIn);
        Assert.True(GameManager.instance.CanStartGame);
        Assert.Equal(Manager.levelData.LevelTime, GameManager.instance.timeLeft);
        Assert.Throws<ArgumentException>(() => Find("HUD/Loading Page"));
    }

    [Fact]
    public void ALevelPlayedDirectlyHostsItself()
    {
        Start("Level 1");
        Run("wait 0.5");
        Assert.True(NetworkServer.active);
        Assert.True(Manager.AutoHostInEditor && Manager.InGame);
        Assert.Equal("Level 1", Manager.onlineScene);
        Assert.NotNull(NetworkClient.localPlayer);
        Manager.ServerChangeScene("Level 1");
        Run("wait 0.5");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameNetworkManager>());
        Assert.Same(Manager.transform.parent.GetComponent<AutoHosting>(), UnityEngine.Object.FindObjectsOfType<AutoHosting>().Single());
    }
}
