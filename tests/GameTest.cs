// Starts the game as the example does, in a data folder of its own, and captures what it prints.
using System;
using System.IO;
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
