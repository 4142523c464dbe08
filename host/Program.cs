/*
 * The start: does the engine's part for the game. It registers the three scenes, boots the engine
 * on the Boot scene with the command line passed through, then runs frames in real time while it
 * reads input lines (see Commands) until the game quits.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            Scenes.Register();
            Engine.Reset();
            Engine.Boot(SceneNames.Boot);
            reader.Start();

            // Between input lines the game runs at its own pace, one frame every frame step.
            var clock = Stopwatch.StartNew();
            double due = 0d;
            while (!Engine.QuitRequested)
            {
                if (lines.TryTake(out string line))
                {
                    if (!Commands.Run(line, Console.WriteLine)) break;
                    clock.Restart();
                    due = 0d;
                    continue;
                }
                Engine.Step();
                due += Engine.FrameSeconds;
                int ahead = (int)((due - clock.Elapsed.TotalSeconds) * 1000d);
                if (ahead > 0) Thread.Sleep(ahead);
            }
            return 0;
        }
    }
}
