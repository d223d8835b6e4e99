// The start: does the engine's part for the game's scripts. It registers the scenes, loads "Menu" and runs
// frames, reading one command a line from standard input (see README.md). "join <address>" as arguments starts
// a copy that joins a host at that address as a remote client; a scene name ("Level 1") plays that scene directly.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            GameHost.Start(args);
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            // Frames run at their own pace until the next command comes in.
            while (!GameHost.Quit)
            {
                if (lines.TryTake(out string command, TimeSpan.FromSeconds(UnityEngine.Time.Step)))
                    GameHost.Execute(command);
                else if (lines.IsCompleted) GameHost.Execute("quit");
                else GameHost.Frame();
            }
            return 0;
        }
    }
}
