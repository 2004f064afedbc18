using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new game per test, through the example's scenes and input commands. Engine state is static, so tests run one at
/// a time; kept objects (audio, services) carry over as they would between games. A test fails if its run logged an
/// exception.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    private readonly List<Host> launches = new List<Host>();
    protected Host Host => launches.Last();

    protected GameTest() => Launch();

    /// <summary>Starts the program again, by default on the same data folder.</summary>
    protected void Launch(string data = null, int width = 1280, int height = 720, float dpi = 320) =>
        launches.Add(new Host(data ?? Data, width: width, height: height, dpi: dpi));

    public void Dispose()
    {
        var exceptions = launches.SelectMany(h => h.Log).Where(line => line.StartsWith("exception:")).ToList();
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
        foreach (var folder in new[] { Data, Data + "-tablet" })
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    protected void Run(params string[] commands)
    {
        foreach (var command in commands) Assert.Equal("", Host.Execute(command));
    }

    /// <summary>From the main menu into a level: with this seed, its source is at (360, 640) and its first sink, of
    /// value 4, at (136, 610).</summary>
    protected void StartLevel() => Run("press Start", "wait 2");

    /// <summary>Runs until the level has been loaded for that many game seconds.</summary>
    protected void RunTo(float levelSeconds)
    {
        while (Time.timeSinceLevelLoad < levelSeconds - 0.001f) Host.Frames(1);
    }

    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    protected static LevelController Level => UnityEngine.Object.FindObjectOfType<LevelController>();
    protected static Node Coordinator => All<SourceNode>().Single(s => s.isDesignatedGlobalCoordinator).GetComponent<Node>();
    protected static SinkNode FirstSink => All<SinkNode>().First();

    protected static string At(Node node)
    {
        var p = Camera.main.WorldToScreenPoint(node.transform.position);
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    /// <summary>The live node nearest to a pixel point.</summary>
    protected static Node NodeAt(float x, float y) => All<Node>().Where(n => !n.isDeleted)
        .OrderBy(n => Vector3.Distance(Camera.main.WorldToScreenPoint(n.transform.position), new Vector3(x, y, 0))).First();

    protected void Link(Node from, Node to) => Run($"drag {At(from)} {At(to)}");

    /// <summary>Drags from a node into empty space and returns the node made there.</summary>
    protected Node Extend(Node from, float x, float y)
    {
        Run(FormattableString.Invariant($"drag {At(from)} {x} {y}"));
        return NodeAt(x, y);
    }

    protected int Count(string logged) => Host.Log.Count(line => line.Contains(logged));
    protected bool Logged(string logged) => Count(logged) > 0;

    protected void RunUntil(Func<bool> done, float seconds = 60)
    {
        for (int i = 0; i < seconds * Host.FramesPerSecond && !done(); i++) Host.Frames(1);
        Assert.True(done());
    }

    /// <summary>Lets the level run until a sink is empty, then until the game-over menu has shown the score.</summary>
    protected void PlayUntilGameOver()
    {
        RunUntil(() => Level.isGameOver, 200);
        Run("wait 6");
    }

    /// <summary>A node of value 4 made from the source's ones, linked into the first sink, of value 4.</summary>
    protected Node FeedFirstSink()
    {
        var a = Extend(Coordinator, 520, 800);
        var b = Extend(Coordinator, 360, 450);
        Link(a, b);
        var c = Extend(Coordinator, 200, 800);
        var d = Extend(Coordinator, 560, 560);
        Link(c, d);
        Link(d, b);
        Link(b, FirstSink.GetComponent<Node>());
        Assert.Equal(4, b.value);
        return b;
    }
}
