using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scene afresh, as a new launch does, and plays it by the player's commands.
public sealed class Play
{
    private readonly StringWriter m_log = new StringWriter();

    public Play(int seed = 1, int level = 0, string progress = "Rectangles", string winEffect = "OldEffect", bool keepPrefs = false)
    {
        Engine.Reset();
        if (!keepPrefs)
        {
            PlayerPrefs.DeleteAll();
            GameStatistics.Level = level;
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

    public UiState State => Scene.Ui.State;

    public string Screen => Scene.Screen();

    // The active ring's groups, as the screen shows them.
    public string Groups => Screen.Split('\n').First(l => l.StartsWith("ring ")).Split(": ")[1].Trim();

    public T Field<T>(object target, string name) => (T)Scene.Get(target, name);

    // Runs the commands and returns the screen after the last.
    public string Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Scene.Command(command);
        }
        return Screen;
    }

    // Repeats the command until done says so; fails after max times.
    public void Until(Func<bool> done, string command = "tap", int max = 40)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < max, "not reached after " + max + " of " + command + ":\n" + Screen);
            Do(command);
        }
    }

    // The log since the last call.
    public string Log()
    {
        var text = m_log.ToString();
        m_log.GetStringBuilder().Clear();
        return text;
    }

    public static List<Segment> Segments(RingInstance ring) => (List<Segment>)Scene.Get(ring, "m_segments");
}
