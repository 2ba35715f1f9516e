// The start: builds the scene, runs the frame loop and takes the player's commands from standard
// input, one a line, printing the screen after each.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string progress = "Rectangles", winEffect = "OldEffect", prefs = "playerprefs.txt";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--seed":
                    UnityEngine.Random.InitState(int.Parse(args[i + 1]));
                    break;
                case "--prefs":
                    prefs = args[i + 1];
                    break;
                case "--progress":
                    progress = args[i + 1];
                    break;
                case "--win-effect":
                    winEffect = args[i + 1];
                    break;
                default:
                    Console.Error.WriteLine("usage: [--seed N] [--prefs FILE] [--progress Rectangles|Rings|RingsWithNumbers] [--win-effect OldEffect|UpEffect|ParticleEffect]");
                    return;
            }
        }
        PlayerPrefs.UseFile(prefs);
        var scene = Scene.Build(progress, winEffect);
        Engine.Run(1f);
        Console.WriteLine(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!scene.Command(line))
            {
                return;
            }
            Console.WriteLine(scene.Screen());
        }
        Engine.Quit();
    }
}
