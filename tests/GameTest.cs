// Starts the game as the example does, in a data folder of its own, and captures what it prints.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Example;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Console.SetOut(log);
    }

    protected string Output => log.ToString();
    protected static void Start(params string[] args) => GameHost.Start(args);
    protected static void Run(params string[] commands) { foreach (string c in commands) GameHost.Execute(c); }
    protected static GameObject Find(string path) => GameHost.Find(path);
    protected static T Find<T>(string path) => GameHost.Find(path).GetComponent<T>();

    // Walks the local player with move commands, along x first (the spawn points stand in a row along x), to
    // within 0.1 of x, z.
    protected static void WalkTo(float x, float z)
    {
        for (int i = 0; i < 100; i++)
        {
            Vector3 d = new Vector3(x, 0, z) - NetworkClient.localPlayer.transform.position;
            if (new Vector2(d.x, d.z).magnitude < 0.1f) return;
            bool alongX = Math.Abs(d.x) > 0.07f;
            float dist = alongX ? d.x : d.z, t = Math.Clamp(Math.Abs(dist) / 4f, 1 / 60f, 0.5f);
            Run(alongX ? $"move {Math.Sign(dist)} 0 {t}" : $"move 0 {Math.Sign(dist)} {t}");
        }
    }

    // Runs frames in real time (another copy of the game runs beside this one) until the condition holds.
    protected static bool RunUntil(Func<bool> condition, float seconds = 20)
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

    // A second copy of the game, started as a user starts it ("join localhost" joins this one), in a data folder of
    // its own where its player's name is saved. Commands go to its standard input, as a user types them.
    protected sealed class OtherCopy : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int mark;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-copy-" + Guid.NewGuid().ToString("N"));
        public string Output { get { lock (output) return output.ToString(); } }
        public string Recent => Output.Substring(mark);

        public OtherCopy(string playerName, string args)
        {
            Directory.CreateDirectory(Path.Combine(DataPath, "Saves"));
            File.WriteAllText(Path.Combine(DataPath, "Saves", "PlayerPreferences.txt"), "{\"Name\":\"" + playerName + "\"}");
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(GameHost).Assembly.Location}\" {args}")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.Environment["GAME_DATA_PATH"] = DataPath;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        // What it prints from now on is what Shows looks at.
        public void Send(params string[] commands)
        {
            mark = Output.Length;
            foreach (string c in commands) process.StandardInput.WriteLine(c);
        }

        // Runs this copy's frames until the other copy has printed the text since the last Send.
        public bool Shows(string text, float seconds = 20) => RunUntil(() => Output.IndexOf(text, mark, StringComparison.Ordinal) >= 0, seconds);

        // Sends the command again each second, as a user looks again, until the other copy has printed every text.
        public bool Sees(string command, params string[] texts)
        {
            for (int i = 0; i < 20; i++)
            {
                Send(command);
                if (RunUntil(() => texts.All(Recent.Contains), 1)) return true;
            }
            return false;
        }

        // Stops (STOP) or resumes (CONT) the process, as a frozen machine would.
        public void Signal(string signal) => Process.Start("kill", $"-{signal} {process.Id}").WaitForExit();

        public void Quit()
        {
            Send("quit");
            RunUntil(() => process.HasExited);
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }
    }

    // Hosts, lets a second copy (player "Joey") join, and once its name shows starts Level 1 with both loaded in.
    protected static OtherCopy HostLevelWithJoiner()
    {
        Start();
        Run("click Main Menu/Host Button", "wait 0.5");
        var joiner = new OtherCopy("Joey", "join localhost");
        Assert.True(RunUntil(() => Find<TMPro.TMP_Text>("Lobby/Canvas/Players/Player 2").text == "Joey"), joiner.Output);
        Run("click Lobby/Canvas/Start Button");
        Assert.True(RunUntil(() => GameManager.instance != null && GameManager.instance.CanStartGame), joiner.Output);
        // Both GameManagers set up the level a second after they start; the joiner's frames may run behind this copy's.
        joiner.Send("wait 1.5", "screen");
        Run("wait 1.5");
        Assert.True(joiner.Shows("HUD/Time: 5:00"), joiner.Output);
        return joiner;
    }

    // Quits as a user does, then starts again in the same data folder.
    protected void Restart(params string[] args)
    {
        GameHost.Stop();
        EngineHost.Reset();
        Start(args);
    }

    public void Dispose()
    {
        GameHost.Stop();
        EngineHost.Reset();
        Console.SetOut(console);
        Directory.Delete(DataPath, true);
    }
}
