// Stands in for the engine's player loop and static services: Time, Input, Screen, Application, PlayerPrefs, Debug, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>What the engine does around the scripts: scenes, the frame loop, input and the log. The host program drives it.</summary>
    public static class EngineHost
    {
        /// <summary>
        /// Each Frame call advances the clock by the fixed FrameTime rather than real elapsed time,
        /// sends no FixedUpdate and steps no physics or rendering; within the frame, Start, Update,
        /// due coroutines, LateUpdate, end-of-frame coroutines, a pending scene load and then
        /// destroys follow in that order.
        /// </summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<GameObject> toDestroy = new List<GameObject>();
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static int pendingScene = -1;
        private static bool sceneFirstFrame;
        internal static int activeScene;

        public static float FrameTime = 1f / 30f;
        public static Action<string> LogSink = Console.WriteLine;
        public static string DataPath = ".";
        public static bool DebugBuild;
        public static bool QuitRequested { get; internal set; }

        internal static Vector3 mouse;
        internal static bool held, down, up;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static GameObject pressed;
        private static Vector3 pressedAt;
        private static bool dragSent;

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static string SceneName(int index) => scenes[index].name;

        public static void Log(string line) => LogSink(line);

        /// <summary>The pointer for the next frame, in pixels from the bottom left; pressing and releasing last one frame.</summary>
        public static void Pointer(Vector3 pixel, bool isHeld)
        {
            down = isHeld && !held;
            up = !isHeld && held;
            held = isHeld;
            mouse = pixel;
        }

        /// <summary>A key pressed for the next frame.</summary>
        public static void Key(KeyCode key) => keys.Add(key);

        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
            Screen.current = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }

        /// <summary>A fresh launch: every object of an earlier run dropped without callbacks, services signed out,
        /// clocks, time scale and volume at their defaults, a PlayerPrefs folder and a seed; then scene 0 loads.</summary>
        public static void Reset(string dataPath, int seed)
        {
            foreach (var go in objects) go.destroyed = true;
            objects.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            DG.Tweening.DOTween.KillAll();
            RemoteSettings.Reset();
            Social.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Time.time = Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
            DataPath = dataPath;
            Random.InitState(seed);
            QuitRequested = false;
            held = down = up = false;
            keys.Clear();
            pendingScene = -1;
            LoadNow(0);
            ProcessDestroys();
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => o.activeInHierarchy);

        private static bool Doomed(GameObject go) => go.doomed || (go.transform.parent != null && Doomed(go.transform.parent.gameObject));

        private static List<Behaviour> LiveBehaviours() =>
            LiveObjects().Where(go => !Doomed(go)).SelectMany(go => go.components.OfType<Behaviour>()).ToList();

        private static bool Runs(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy && !Doomed(b.gameObject);

        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            SendPointerEvents();
            for (int pass = 0; pass < 8; pass++)
            {
                var fresh = LiveBehaviours().Where(b => !b.started && b.enabled).ToList();
                if (fresh.Count == 0) break;
                foreach (var b in fresh)
                {
                    if (b.started || !Runs(b)) continue;
                    b.started = true;
                    b.Send("Start");
                }
            }
            var live = LiveBehaviours().Where(b => b.started).ToList();
            foreach (var b in live) if (Runs(b)) b.Send("Update");
            foreach (var c in coroutines.ToList()) if (!c.done && c.OwnerAlive && c.Due) c.Step();
            foreach (var b in live) if (Runs(b)) b.Send("LateUpdate");
            foreach (var c in coroutines.ToList()) if (!c.done && c.OwnerAlive && c.atEndOfFrame) c.Step();
            coroutines.RemoveAll(c => c.done || !c.OwnerAlive);

            if (sceneFirstFrame)
            {
                sceneFirstFrame = false;
                RemoteSettings.Raise();
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadNow(index);
            }
            ProcessDestroys();
            down = up = false;
            keys.Clear();
        }

        /// <summary>As the event system with the node prefabs' event triggers: a press on a collider that then moves
        /// sends OnBeginDrag once to that object's components.</summary>
        private static void SendPointerEvents()
        {
            var camera = Camera.main;
            if (camera == null) return;
            if (down)
            {
                pressed = Physics2D.OverlapPoint(camera.ScreenToWorldPoint(mouse))?.gameObject;
                pressedAt = mouse;
                dragSent = false;
            }
            else if (held && !dragSent && pressed != null && mouse != pressedAt)
            {
                dragSent = true;
                foreach (var b in pressed.components.OfType<Behaviour>().ToList()) b.Send("OnBeginDrag");
            }
        }

        internal static void RequestScene(int index) => pendingScene = index;

        private static void LoadNow(int index)
        {
            foreach (var root in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) DestroyNow(root);
            activeScene = index;
            Time.timeSinceLevelLoad = 0;
            sceneFirstFrame = true;
            scenes[index].build();
        }

        internal static void ScheduleDestroy(GameObject go)
        {
            if (go.doomed || go.destroyed) return;
            go.doomed = true;
            toDestroy.Add(go);
        }

        private static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var go in batch) DestroyNow(go);
            }
        }

        private static IEnumerable<GameObject> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Subtree(c.gameObject)));

        /// <summary>OnDisable, then OnDestroy, for the object and its children; then they compare equal to null.</summary>
        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var all = Subtree(go).ToList();
            foreach (var g in all.Where(g => g.activeInHierarchy).ToList())
                foreach (var b in g.components.OfType<Behaviour>().ToList()) b.Deactivate();
            foreach (var g in all)
                foreach (var b in g.components.OfType<Behaviour>().Where(b => b.awoken).ToList()) b.Send("OnDestroy");
            go.transform.parent?.children.Remove(go.transform);
            foreach (var g in all)
            {
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        /// <summary>Marks a tree built by the host as a prefab asset: it takes no part in the frame loop and is never found.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            root.prefab = true;
            return root;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// Only Escape is defined, with the same value as in Unity.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static Vector3 mousePosition => EngineHost.mouse;
        /// <summary>
        /// Only button 0 is tracked, so other buttons always give false, while Unity reports them
        /// too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && EngineHost.down;
        public static bool GetMouseButtonUp(int button) => button == 0 && EngineHost.up;
        public static bool GetKeyDown(KeyCode key) => EngineHost.keys.Contains(key);
        /// <summary>"Cancel" is bound to Escape.</summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Cancel" && GetKeyDown(KeyCode.Escape);
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        internal static ScreenOrientation current = ScreenOrientation.LandscapeLeft;
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi { get; internal set; } = 320;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }

        /// <summary>Turning between portrait and landscape swaps width and height.</summary>
        public static ScreenOrientation orientation
        {
            get => current;
            set
            {
                current = value;
                if ((value == ScreenOrientation.Portrait) == width > height) (width, height) = (height, width);
            }
        }
    }

    public static class Application
    {
        public static string persistentDataPath => EngineHost.DataPath;
        /// <summary>Ends the host's loop.</summary>
        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>
        /// The address is only logged instead of being opened as Unity does.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Log("[url] " + url);
    }

    /// <summary>Kept as key=value lines in a file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values = new Dictionary<string, int>();
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        private static Dictionary<string, int> Values
        {
            get
            {
                if (loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Each SetInt rewrites the whole file at once, while Unity keeps changes in memory
            // until PlayerPrefs.Save or a normal quit; only ints are stored.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => EngineHost.DebugBuild;
        public static void Log(object message) => EngineHost.Log(message?.ToString());
        public static void LogWarning(object message) => EngineHost.Log("warning: " + message);
        public static void LogError(object message) => EngineHost.Log("error: " + message);
        public static void LogException(Exception exception) => EngineHost.Log("exception: " + exception);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>A load happens at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);
        /// <summary>
        /// A name that was never registered gives index -1, which RequestScene stores as no pending
        /// load, so the call is silently dropped, while Unity logs an error.
        /// </summary>
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(EngineHost.SceneIndex(sceneName));
        /// <summary>
        /// Returns nothing and loads at the end of the frame like LoadScene, whereas Unity gives
        /// back an AsyncOperation and loads over later frames.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);
        public static Scene GetActiveScene() =>
            new Scene { name = EngineHost.SceneName(EngineHost.activeScene), buildIndex = EngineHost.activeScene };
    }
}
