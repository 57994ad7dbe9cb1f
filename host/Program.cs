using System;
using System.Globalization;
using UnityEngine;

// Does Unity's part: the scenes' objects (Scenes), the first scene's object with CoreLoopBehaviour, and the player loop.
public static class Program
{
    private const float kFrameLength = 0.1f;
    private const int kDefaultFrames = 600;

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : kDefaultFrames;
        float frameLength = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : kFrameLength;

        Scenes.Install();
        new GameObject("CoreLoop").AddComponent<CoreLoopBehaviour>();

        EngineLoop.Run(frames, frameLength);
        EngineLoop.Quit();
        Console.WriteLine("Ran {0} frames, {1:0.0} s of game time.", frames, Time.time);
        return 0;
    }
}
