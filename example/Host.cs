using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the game: registers the scenes, starts at scene 0, runs 30 frames a game second and
/// turns the input commands (look, wait, drag, tap, key, press, quit) into pointer, key and button events.
/// </summary>
public class Host
{
    public const int FramesPerSecond = 30;

    /// <summary>Every log line of this game, as printed.</summary>
    public readonly List<string> Log = new List<string>();

    static Host()
    {
        EngineHost.RegisterScene("Menu", Scenes.Menu);
        EngineHost.RegisterScene("Gameplay", Scenes.Gameplay);
    }

    /// <summary>A new launch of the game with its PlayerPrefs, screenshots and remote settings in dataPath, on a
    /// screen of that size and density; the log also goes to echo.</summary>
    public Host(string dataPath, int seed = 1, TextWriter echo = null, int width = 1280, int height = 720, float dpi = 320)
    {
        EngineHost.LogSink = line =>
        {
            Log.Add(line);
            echo?.WriteLine(line);
        };
        EngineHost.FrameTime = 1f / FramesPerSecond;
        MMVibrationManager.SDKVersion = 28;
        EngineHost.SetScreen(width, height, dpi);
        ResetStatics(typeof(LevelController).Assembly);
        EngineHost.Reset(dataPath, seed);
        Frames(1);
    }

    private static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>The game's static fields back to the values they had at the first launch, as each run of the app
    /// starts with them; lists are copied, so none is shared between runs.</summary>
    private static void ResetStatics(Assembly game)
    {
        object Copy(object value) =>
            value is IList list && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), list) : value;
        initialStatics ??= game.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => Copy(f.GetValue(null)));
        foreach (var (field, value) in initialStatics) field.SetValue(null, Copy(value));
    }

    public void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            output.Write(Execute(line));
        }
    }

    /// <summary>Runs one command; returns what it shows (look's screen, or what went wrong).</summary>
    public string Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        try
        {
            float N(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "look": Frames(1); return Look();
                case "wait": Wait(N(1)); return "";
                case "drag": Drag(N(1), N(2), N(3), N(4)); return "";
                case "tap": Tap(N(1), N(2)); return "";
                case "key": Key(Enum.Parse<KeyCode>(words[1], true)); return "";
                case "press": return Press(string.Join(" ", words.Skip(1)));
                case "quit": Application.Quit(); return "";
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
        }
        return "? " + line + " (look | wait SECONDS | drag X1 Y1 X2 Y2 | tap X Y | key Escape | press NAME | quit)\n";
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++) EngineHost.Frame();
    }

    public void Wait(float seconds) => Frames(Math.Max(1, (int)Math.Round(seconds * FramesPerSecond)));

    private void PointerFrame(float x, float y, bool held)
    {
        EngineHost.Pointer(new Vector3(x, y, 0), held);
        Frames(1);
    }

    /// <summary>Press at one point, move to the other over five frames, hold a frame, release.</summary>
    public void Drag(float x1, float y1, float x2, float y2)
    {
        PointerFrame(x1, y1, true);
        for (int i = 1; i <= 5; i++) PointerFrame(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, true);
        PointerFrame(x2, y2, true);
        PointerFrame(x2, y2, false);
    }

    public void Tap(float x, float y)
    {
        PointerFrame(x, y, true);
        PointerFrame(x, y, false);
    }

    public void Key(KeyCode key)
    {
        EngineHost.Key(key);
        Frames(1);
    }

    /// <summary>A touch on a button or toggle shown on screen: pointer in, click, a tenth of a second, pointer out.</summary>
    public string Press(string name)
    {
        var button = Scenes.Buttons.FirstOrDefault(b => b.name.Equals(name, StringComparison.OrdinalIgnoreCase) && b.owner.activeInHierarchy);
        if (button == null) return "no button " + name + " on screen\n";
        foreach (var call in new[] { button.hoverIn, button.click })
        {
            try { call?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        Frames(3);
        button.hoverOut?.Invoke();
        Frames(1);
        return "";
    }

    private static string Pixel(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        return $"({Math.Round(p.x)}, {Math.Round(p.y)})";
    }

    private static string Describe(Node node)
    {
        var kind = node.GetComponent<SinkNode>() != null ? "sink" : node.GetComponent<SourceNode>() != null ? "source" : "node";
        return $"{kind} {node.value} at {Pixel(node.transform.position)}";
    }

    /// <summary>The screen as text: scene, texts, menus shown, nodes, links, sinks, time scale and buttons.</summary>
    public string Look()
    {
        var s = new StringBuilder();
        s.AppendLine($"scene {SceneManager.GetActiveScene().name}, screen {Screen.width}x{Screen.height}, " +
                     $"time scale {Time.timeScale:0.##}, volume {AudioListener.volume:0.##}");
        foreach (var group in UnityEngine.Object.FindObjectsOfType<CanvasGroup>())
            s.AppendLine($"  menu {group.name}, alpha {group.alpha:0.##}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.color.a > 0.01f))
            s.AppendLine($"  text {text.name}: {text.text}");
        foreach (var node in UnityEngine.Object.FindObjectsOfType<Node>())
        {
            var sink = node.GetComponent<SinkNode>();
            s.Append("  " + Describe(node));
            if (sink != null) s.Append($", energy {sink.sliderEnergyLeft.fillAmount:0.00}, items {sink.itemsReceivedCount}/{sink.numItems}");
            s.AppendLine(node.isDeleted ? ", going" : "");
        }
        foreach (var edge in UnityEngine.Object.FindObjectsOfType<Edge>())
            s.AppendLine(edge.end == null ? $"  link from {Describe(edge.start)} being drawn" : $"  link {Describe(edge.start)} -> {Describe(edge.end)}");
        int charges = UnityEngine.Object.FindObjectsOfType<ChargeItem>().Length;
        int marks = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name.StartsWith("Removal mark"));
        if (charges + marks > 0) s.AppendLine($"  charges {charges}, removal marks {marks}");
        var buttons = Scenes.Buttons.Where(b => b.owner.activeInHierarchy).Select(b => b.name).Distinct();
        s.AppendLine("  buttons: " + string.Join(", ", buttons));
        return s.ToString();
    }
}
