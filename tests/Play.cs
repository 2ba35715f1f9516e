using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scene afresh, as a new launch does, and plays it by the player's commands.
public sealed class Play
{
    private readonly StringWriter m_log = new StringWriter();

    public Play(int seed = 1, string progress = "Rectangles", string winEffect = "OldEffect", bool keepPrefs = false)
    {
        Engine.Reset();
        if (!keepPrefs)
        {
            PlayerPrefs.DeleteAll();
        }
        GameStatistics.Score = 0;
        AdsController.Instance.AdsLoaded = false;
        UnityEngine.Random.InitState(seed);
        Console.SetOut(m_log);
        Scene = Scene.Build(progress, winEffect);
        Engine.Run(1f);
    }

    public Scene Scene { get; }

    public GameManager Game => Scene.Game;

    // Runs the commands and returns the screen after the last.
    public string Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Scene.Command(command);
        }
        return Scene.Screen();
    }

    // The log since the last call.
    public string Log()
    {
        var text = m_log.ToString();
        m_log.GetStringBuilder().Clear();
        return text;
    }
}
