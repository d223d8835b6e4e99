// J20 Results, J21 Faint and revive, J27 Client check, J30 Debug keys.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EndgameTests : GameTest
{
    static GameManager Game => GameManager.instance;
    static GameObject Player => NetworkClient.localPlayer.gameObject;
    static PlayerControl Control => Player.GetComponent<PlayerControl>();
    static RoomPlayer Room => Player.GetComponent<RoomPlayer>();
    static string Text(string path) => Find<TMP_Text>(path).text;
    /// <summary>
    /// True if any active object's name or full hierarchy path equals the argument.
    /// </summary>
    static bool Active(string path) => EngineHost.Objects.Any(g => g.activeInHierarchy && (g.name == path || EngineHost.PathOf(g.transform) == path));
    /// <summary>
    /// Read from disk on each access, so it shows what was actually saved. Progression is kept per
    /// player count: (1, 1) holds solo and (1, 2) holds the two-player stars, as the Band test
    /// shows.
    /// </summary>
    static int SavedSoloStars => SaveSystem.Load<ProgressionData>("ProgressionData").GetLevelProgressionStars(1, 1);
    /// <summary>
    /// Only components under a root whose name ends in "(Clone)", which leaves out objects placed
    /// in the scene.
    /// </summary>
    static IEnumerable<T> Spawned<T>() where T : Component => Object.FindObjectsOfType<T>().Where(c => c.transform.root.name.EndsWith("(Clone)"));

    /// <summary>
    /// Left Shift is held only around the single key press, so each shortcut is exactly one press.
    /// </summary>
    static void Shortcut(string key) => Run("hold LeftShift", "key " + key, "release LeftShift");

    // Level 1 played directly, with the clock started by the debug keys.
    static void PlayLevel() { Start("Level 1"); Run("wait 2"); Shortcut("RightShift"); }
    static bool ResultsShown => Active("Result Menu/Panel");
    static ResultStar[] Stars => Find("Result Menu/Panel/Stars").GetComponentsInChildren<ResultStar>();

    [Fact]
    public void ResultsShowStarsSaveThemAndReturnEveryoneToTheLobby()
    {
        Start();
        // Hosting alone and pressing Start runs a normal solo game, with no other copy joined.
        Run("click Main Menu/Host Button", "wait 1", "click Lobby/Canvas/Start Button", "wait 2");
        Shortcut("RightShift");
        Game.points = 320;
        Shortcut("L");
        while (!ResultsShown) Run("");
        var shown = new List<int>();
        // The points on screen are sampled over four frames. They must never drop, start above 0
        // and stay below 320, which shows the counter climbing rather than jumping.
        for (int i = 0; i < 4; i++) { Run(""); shown.Add(int.Parse(Text("Result Menu/Panel/Points"))); }
        Assert.True(shown.SequenceEqual(shown.OrderBy(p => p)) && shown[0] > 0 && shown[3] < 320, string.Join(",", shown));
        Run("wait 2");

        Assert.Equal("320", Text("Result Menu/Panel/Points"));
        Assert.Equal("Solo", Text("Result Menu/Panel/Difficulty"));
        // At 320 points the first two of the three stars fill, both in the animator and in the
        // fill image.
        Assert.Equal(new[] { true, true, false }, Stars.Select(s => s.GetComponent<Animator>().GetBool("Fill")));
        Assert.Equal(new[] { true, true, false }, Stars.Select(s => s.fillImage.enabled));
        Assert.Equal("Receptionist - DefaultPlayerName", Text("Result Menu/Panel/Awards/Receptionist"));
        // The two stars are saved to the solo progression and also added to the total in the
        // player stats file.
        Assert.Equal(2, SavedSoloStars);
        Assert.Equal(2f, SaveSystem.Load<PlayerStats>("PlayerStatsData").TotalStarsEarned.value);

        Run("click Result Menu/Panel/Return Button");
        // After the click the button reads "Returning..." until the lobby loads.
        Assert.Equal("Returning...", Text("Result Menu/Panel/Return Button/Text"));
        Run("wait 3");
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Assert.False(Room.InGame);
        // Back in the lobby, the difficulty line shows the stars just saved.
        Assert.Equal("<b>Solo</b> (1 Player) 2/3 Stars", Text("Lobby/Canvas/Difficulty"));
    }

    [Fact]
    public void TwoPlayersPlayAsABandAndTheirStarsAreKeptForTwo()
    {
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            Shortcut("RightShift");
            Game.points = 460;
            Shortcut("L");
            Run("wait 2");
            Assert.Equal("Band", Text("Result Menu/Panel/Difficulty"));
            Assert.All(Stars, s => Assert.True(s.fillImage.enabled));
            var saved = SaveSystem.Load<ProgressionData>("ProgressionData");
            // With two players the stars are saved under the two-player count only; the solo entry
            // stays at 0.
            Assert.Equal((0, 3), (saved.GetLevelProgressionStars(1, 1), saved.GetLevelProgressionStars(1, 2)));
            // The joiner sees the results too; only the host can take everyone back.
            Assert.True(joiner.Sees("screen", "Result Menu/Panel/Difficulty: Band", "Result Menu/Panel/Return Button/Text: Waiting on host"), joiner.Output);
            joiner.Send("click Result Menu/Panel/Return Button");
            // The joiner's click is refused, because the button is not interactable on a client.
            Assert.True(joiner.Shows("Result Menu/Panel/Return Button is not interactable"), joiner.Output);

            Run("click Result Menu/Panel/Return Button", "wait 3");
            Assert.Equal("<b>Duo</b> (2 Players) 3/3 Stars", Text("Lobby/Canvas/Difficulty"));
            Assert.True(joiner.Sees("screen", "Lobby/Canvas/Players/Player 2: Joey", "Lobby/Canvas/Players/Player 1: DefaultPlayerName"), joiner.Output);
            // Both room players are still present after returning to the lobby.
            Assert.Equal(2, GameNetworkManager.instance.RoomPlayers.Count);
            Assert.DoesNotContain("second player", Output);

            // Started again from the new lobby, the pair plays the duo's level and the joiner's ping still answers.
            Run("click Lobby/Canvas/Start Button");
            Assert.True(RunUntil(() => Game != null && Game.CanStartGame), joiner.Output);
            // A lobby of two starts the level's duo data.
            Assert.Equal("Level 1 Duo", Game.levelData.name);
            Run("wait 3");
            // The game is not paused, so the joiner is still answering after the reload.
            Assert.False(Game.GamePaused);
        }
    }

    [Fact]
    public void AWorseResultKeepsTheSavedStarsAndNoStarSaysOhNo()
    {
        // Two stars are saved before the level starts, so a worse result can be shown not to lower
        // them.
        var saved = new ProgressionData();
        saved.UpdateLevelProgression(1, 1, 2);
        saved.SaveData();
        PlayLevel();
        Game.points = 150; // thresholds are exceeded, not met
        Shortcut("L");
        Run("wait 2");
        // A result with no star gets the "Oh No..." title.
        Assert.Equal("Oh No...", Text("Result Menu/Panel/Title"));
        Assert.All(Stars, s => Assert.False(s.fillImage.enabled));
        Assert.Equal(2, SavedSoloStars);
    }

    [Fact]
    public void TheLevelEndsWhenTheClockRunsOut()
    {
        PlayLevel();
        // With half a second left on the clock, the level ends and prints "Level Done" within two
        // seconds.
        Game.timeLeft = 0.5f;
        Run("wait 2");
        Assert.Contains("Level Done", Output);
        Assert.True(ResultsShown);
    }

    [Fact]
    public void TheThirdFailedOrderEndsTheLevel()
    {
        PlayLevel();
        // Each call with false counts one failed order. After two of them the HUD marks two of its
        // three slots.
        Game.OnOrderCompleted(new OrderData(), false, 0f);
        Game.OnOrderCompleted(new OrderData(), false, 0f);
        Run("wait 2");
        Assert.False(ResultsShown);
        Assert.Equal("x x -", Text("HUD/Errors"));
        Game.OnOrderCompleted(new OrderData(), false, 0f);
        Run("wait 2");
        Assert.True(ResultsShown);
    }

    [Fact]
    public void AClientsReturnButtonWaitsOnTheHost()
    {
        PlayLevel();
        var menu = Find<ResultMenu>("Result Menu");
        // Opened with false as its first argument, the result menu acts as a client's: its return
        // button waits on the host.
        Game.StartCoroutine(menu.OpenResultMenu(false, 0f));
        Run("", "click Result Menu/Panel/Return Button");
        Assert.Equal("Waiting on host", Text("Result Menu/Panel/Return Button/Text"));
        Assert.Contains("is not interactable", Output);
    }

    [Fact]
    public void WalkingIntoTheKillBoxFaintsThePlayerWhoStandsAgain()
    {
        PlayLevel();
        // The player walks into the kill box and stays; about five seconds later they faint.
        Run("move -1 0 1.5", "wait 5.5");
        Assert.Equal("Oh no...", Text("HUD/Death HUD/Panel/Text"));
        int left = int.Parse(Text("HUD/Death HUD/Panel/Timer"));
        // The timer starts between 1 and 4 and drops by one each second.
        Assert.InRange(left, 1, 4);
        Assert.True(Active("Ragdoll(Clone)"));
        // While fainted, a ragdoll is shown and the CharacterController is off.
        Assert.False(Player.GetComponent<CharacterController>().enabled);
        Run("wait 1");
        Assert.Equal((left - 1).ToString(), Text("HUD/Death HUD/Panel/Timer"));

        Run("wait 5");
        Assert.False(Active("HUD/Death HUD/Panel"));
        Assert.False(Active("Ragdoll(Clone)"));
        // After the timer, the player stands again at the first spawn point, with x matched to one
        // decimal place. The faint is also counted in the stats.
        Assert.Equal(Game.SpawnLocations[0].position.x, Player.transform.position.x, 1);
        Assert.Equal(1f, SaveData.instance.playerStats.Faints.value);
    }

    [Fact]
    public void LeavingTheKillBoxBeforeItsTimerStopsIt()
    {
        PlayLevel();
        // The player leaves the kill box before its five seconds are up, so deathTime stays 0 and
        // no ragdoll appears.
        Run("move -1 0 1.5", "move 1 0 2", "wait 6");
        Assert.Equal(0f, Control.deathTime);
        Assert.False(Active("Ragdoll(Clone)"));
    }

    [Fact]
    public void FaintingThrowsWhatWasHeldAndCountsForTheAwards()
    {
        PlayLevel();
        Run("aim Tutorial Book", "input Interact");
        Assert.Equal("Tutorial Book", Control.HoldObject.name);
        // Shift+K faints the player at once, and the held book is thrown from their hands.
        Shortcut("K");
        Assert.Null(Control.HoldObject);
        Assert.Equal("Oh No...", Text("HUD/Death HUD/Panel/Text"));
        Shortcut("L"); // the faint is this round's gain: the clumsiest player's award
        Run("wait 2");
        Assert.Equal("1 Faints", Text("Result Menu/Panel/Awards/Faints/Count"));
    }

    [Fact]
    public void AJoinerWhoFaintsIsSeenAsARagdollAndStandsAgain()
    {
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            // The joiner's player as this copy, the host, sees it.
            Transform other = GameNetworkManager.instance.RoomPlayers[1].transform;
            joiner.Send("move 0 -1 0.4", "move -1 0 1.8", "wait 6"); // the kill box takes five seconds
            // The host sees the joiner's ragdoll and a popup with the joiner's name.
            Assert.True(RunUntil(() => Active("Ragdoll(Clone)") && Active("Popup Notification/Text") && Text("Popup Notification/Text") == "Joey Fainted!"), joiner.Output);
            // The joiner then stands again at the second spawn point.
            Assert.True(RunUntil(() => !Active("Ragdoll(Clone)") && Vector3.Distance(other.position, Game.SpawnLocations[1].position) < 0.1f), joiner.Output);
        }
    }

    // The host stands in the kill box while the joiner walks through it: the joiner leaving does not stop the host's
    // timer.
    [Fact]
    public void AJoinerLeavingTheKillBoxLeavesTheHostsTimerRunning()
    {
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            // The joiner walks into the kill box and out again while the host walks in and stays.
            joiner.Send("move 0 -1 0.4", "move -1 0 1.8", "move 1 0 1.8");
            Run("move -1 0 1.5");
            Assert.True(RunUntil(() => Control.deathTime > 0, 10), joiner.Output);
        }
    }

    // J27: a joiner that stops answering pauses the host's game until it answers again; a host that stops answering
    // pauses the joiner's.
    [Fact]
    public void TheGamePausesWhileTheOtherCopyStopsAnswering()
    {
        using (OtherCopy joiner = HostLevelWithJoiner())
        {
            NetworkIdentity other = GameNetworkManager.instance.RoomPlayers[1].netIdentity;
            // Frames run until the host's room player is tracking the joiner among its clients.
            Assert.True(RunUntil(() => Room.clients.ContainsKey(other)), joiner.Output);
            Run("wait 1");
            Assert.False(Game.GamePaused); // the joiner answers each ping
            // Stopping the joiner's process pauses the host within five seconds: the time scale
            // goes to 0 and the disconnect page names the joiner.
            joiner.Signal("STOP");
            Assert.True(RunUntil(() => Game.GamePaused, 5));
            Assert.Contains("PAUSE THE GAME", Output);
            Assert.StartsWith("Waiting for Joey to reconnect...", Text("HUD/Disconnect Page/Text"));
            Assert.Equal(0f, Time.timeScale);
            joiner.Signal("CONT");
            Assert.True(RunUntil(() => !Game.GamePaused && Time.timeScale == 1f, 10));

            // The joiner runs 1.5 s on its own while the host runs no frames, so the joiner sees
            // its host stop answering.
            joiner.Send("wait 1.5", "screen");
            Thread.Sleep(2500); // this copy, the host, runs no frames meanwhile
            Assert.True(joiner.Shows("HUD/Disconnect Page/Text: Waiting to reconnect..."), joiner.Output);

            // The host quits meanwhile: back in its menu, the joiner's own game runs again.
            Example.GameHost.Stop();
            Assert.True(joiner.Shows("Scene loaded: Menu"), joiner.Output);
            joiner.Send("click Main Menu/Host Button", "wait 1", "click Lobby/Canvas/Start Button", "wait 3", "find Loading Page");
            Assert.True(joiner.Shows("HUD/Loading Page at"), joiner.Output);
            Assert.Matches(@"HUD/Loading Page at \(.*\) inactive", joiner.Recent);
        }
    }

    // With three players, the one that answers is paused with the host while the other does not answer.
    [Fact]
    public void AJoinerThatAnswersStaysPausedWhileAnotherDoesNot()
    {
        Start();
        Run("click Main Menu/Host Button", "wait 0.5");
        using (var joey = new OtherCopy("Joey", "join localhost"))
        {
            Assert.True(RunUntil(() => Text("Lobby/Canvas/Players/Player 2") == "Joey"), joey.Output);
            using (var bob = new OtherCopy("Bob", "join localhost"))
            {
                Assert.True(RunUntil(() => Text("Lobby/Canvas/Players/Player 3") == "Bob"), bob.Output);
                Run("click Lobby/Canvas/Start Button");
                // Frames run until the host tracks both joiners as clients.
                Assert.True(RunUntil(() => Game != null && Game.CanStartGame && Room.clients.Count == 2), bob.Output);
                Run("wait 2");
                bob.Signal("STOP");
                Assert.True(RunUntil(() => Game.GamePaused, 5));
                // Joey is answering, yet Joey still shows the page waiting for Bob while Bob is
                // stopped.
                Assert.True(joey.Sees("screen", "HUD/Disconnect Page/Text: Waiting for Bob to reconnect..."), joey.Output);
                bob.Signal("CONT");
                Assert.True(RunUntil(() => !Game.GamePaused, 10), joey.Output);
            }
        }
    }

    [Fact]
    public void APauseIsLiftedWhileEveryClientAnswers()
    {
        PlayLevel();
        // A solo game has no other copy to wait for, so two frames after PauseGame the pause is
        // lifted and the time scale is back at 1.
        Game.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        Run("", "");
        Assert.False(Game.GamePaused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ShiftShortcutsStartTheClockToggleTheHudAndCallCustomers()
    {
        Start("Level 1");
        // Without Shift held, these keys neither start the clock nor call a customer.
        Run("wait 2", "key RightShift", "key O");
        Assert.False(Game.GameStarted);
        Assert.Empty(Object.FindObjectsOfType<Customer>());
        Shortcut("RightShift");
        Assert.True(Game.GameStarted);
        // Shift+H turns the HUD's time text off, and pressing it again turns it back on.
        Shortcut("H");
        Assert.False(Find<TMP_Text>("HUD/Time").enabled);
        Shortcut("H");
        Assert.True(Find<TMP_Text>("HUD/Time").enabled);
        Shortcut("O");
        // Shift+O calls exactly one customer.
        Assert.Single(Object.FindObjectsOfType<Customer>());
        Shortcut("G"); // the player's test order, a custom one
        Run("wait 1");
        Assert.Equal(2, Object.FindObjectsOfType<Customer>().Length);
    }

    [Fact]
    public void ShiftRAndTSpawnRefinedAndRawMaterials()
    {
        PlayLevel();
        Shortcut("R");
        Shortcut("T");
        Run("wait 1");
        // Between them, the two keys spawn two refined and three raw materials. The types are
        // sorted so the check does not depend on spawn order.
        Assert.Equal(new[] { "DeerLeather", "Iron" }, Spawned<RefinedMaterial>().Select(m => m.materialType.ToString()).OrderBy(t => t));
        Assert.Equal(new[] { "CopperOre", "IronOre", "RawDeerLeather" }, Spawned<RawMaterial>().Select(m => m.materialType.ToString()).OrderBy(t => t));
    }

    [Fact]
    public void ShiftESpawnsAComponentAndShiftVComparesTheHeldItemWithTheAimedOne()
    {
        PlayLevel();
        Shortcut("E");
        Run("wait 1", "aim Item(Clone)", "input Interact");
        Control.HoldObject.name = "Held Item"; // to tell the two apart
        Shortcut("E");
        Run("wait 1", "aim Item(Clone)", "input Look 0 0"); // the second one
        // Nothing is compared before Shift+V. It then prints a score for the held item against the
        // aimed one.
        Assert.DoesNotContain("Score: ", Output);
        Shortcut("V");
        Assert.Contains("Score: ", Output);
    }
}
