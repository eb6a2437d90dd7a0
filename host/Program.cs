// The example host: plays Unity's part. It loads Splash, runs frames in real time and runs the
// commands read from stdin between frames (see Commands); end of input quits.
// Usage: dotnet run --project host [WIDTH HEIGHT] < commands.txt
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Screen.width = args.Length == 2 ? int.Parse(args[0]) : 1280;
        Screen.height = args.Length == 2 ? int.Parse(args[1]) : 720;
        Levels.RegisterAll();
        Engine.LoadLevel("Splash");

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Enqueue(line);
            lines.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        while (true)
        {
            string line;
            if (lines.TryDequeue(out line) && !Commands.Run(line, Console.Out))
                break;
            Engine.Frame();
            Thread.Sleep(10);
        }
        // As the game quits: OnApplicationQuit and OnDestroy for what is left.
        Engine.Reset();
    }
}
