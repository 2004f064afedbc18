/*
 * Menu and Gameplay are the two builders, and Host registers them by scene name. Root makes each
 * top-level object and queues it in roots. Child and the Ui helpers hang everything else beneath
 * those roots or beneath prefabs. Activate switches the queued roots on only after every component
 * has been wired, then empties the queue. Prefabs come from EngineHost.MakePrefab and never enter
 * that queue. Each builder first clears Buttons, so the list then holds only the current scene's
 * buttons; Host.Press and Host.Look read it and skip any entry whose owner is not active in the
 * hierarchy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Supernode;

/// <summary>
/// Builds in code what the game's two scenes and their prefabs hold: every object inactive while its fields are
/// set, then activated, as a scene load has every field set before Awake. Art and sounds are blank named placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>A button or toggle: its name, the object it sits on, and the calls its scene makes.</summary>
    public class Button
    {
        public string name;
        public GameObject owner;
        /// <summary>
        /// Any of the three may stay null, because Host.Press invokes each one with a null check.
        /// Several builders assign click or the hover calls only after UiButton has returned the
        /// Button.
        /// </summary>
        public Action click, hoverIn, hoverOut;
    }

    /// <summary>
    /// Filled by UiButton in creation order. Host.Press takes the first entry whose name matches
    /// case-insensitively and whose owner is active, so where two buttons share a name, only one
    /// that is currently shown can be pressed.
    /// </summary>
    public static readonly List<Button> Buttons = new List<Button>();
    /// <summary>
    /// Top-level objects built since the last Activate, waiting to be switched on together.
    /// </summary>
    private static readonly List<GameObject> roots = new List<GameObject>();

    private static readonly Color almostWhite = new Color(0.96f, 0.96f, 0.95f);
    private static readonly Color lineColor = new Color(0.2f, 0.2f, 0.25f);
    private static readonly Color uiColor = new Color(0.3f, 0.3f, 0.35f);

    private static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // The object is inactive from the start, so components added to it or to its children hold
        // off Awake and OnEnable until Activate. That is why an init callback in Add can set
        // fields first.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    private static GameObject Child(GameObject parent, string name, float scale = 1)
    {
        var go = new GameObject(name);
        // Parenting through the transform makes the child follow the root's active state. The
        // child itself stays active and comes up when its root does.
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one * scale;
        return go;
    }

    private static GameObject Prefab(string name) => EngineHost.MakePrefab(new GameObject(name));

    private static void Activate()
    {
        foreach (var root in roots) root.SetActive(true);
        // Emptied so the next scene build queues only its own roots and never switches this
        // scene's objects again.
        roots.Clear();
    }

    private static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        var c = go.AddComponent<T>();
        // Runs right after AddComponent, while a scene object is still inactive under its root,
        // which is how fields get their values before the component's Awake.
        init?.Invoke(c);
        return c;
    }

    /// <summary>
    /// Placeholders that carry only a name.
    /// </summary>
    private static Sprite Art(string name) => new Sprite { name = name };
    private static AudioClip Sound(string name) => new AudioClip { name = name };

    private static SpriteRenderer SpriteChild(GameObject parent, string name, float scale = 1)
    {
        var sprite = Add<SpriteRenderer>(Child(parent, name, scale));
        sprite.sprite = Art(name);
        return sprite;
    }

    private static Image UiImage(GameObject parent, string name, Color color)
    {
        var image = Add<Image>(Child(parent, name));
        image.color = color;
        return image;
    }

    private static Text UiText(GameObject parent, string name, string text, float alpha = 1)
    {
        var t = Add<Text>(Child(parent, name));
        t.text = text;
        t.color = new Color(uiColor.r, uiColor.g, uiColor.b, alpha);
        return t;
    }

    private static Button UiButton(GameObject parent, string name, Action click = null)
    {
        // The owner is a fresh child of the parent, so hover and click calls set later act on that
        // child's own components.
        var button = new Button { name = name, owner = Child(parent, name), click = click };
        // ImageColorTween on the Start button later fetches this Image with GetComponent.
        Add<Image>(button.owner);
        Buttons.Add(button);
        return button;
    }

    private static GameObject Camera()
    {
        var camera = Root("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(camera, c => c.backgroundColor = almostWhite);
        Add<AudioListener>(camera);
        // The scene's post-processing profile asset, with its bloom.
        var profile = new PostProcessingProfile { name = "Bloom" };
        // Only bloom intensity is set on the profile. The BloomController added next on the same
        // camera is the one the Start click fades out.
        profile.bloom.settings = new BloomModel.Settings { bloom = new BloomModel.BloomSettings { intensity = 1.2f } };
        Add<PostProcessingBehaviour>(camera, p => p.profile = profile);
        Add<BloomController>(camera);
        return camera;
    }

    private static GameObject Canvas()
    {
        var canvas = Root("Canvas");
        Add<CanvasScaler>(canvas);
        Add<PlatformDependentCanvasScale>(canvas);
        return canvas;
    }

    private static AudioSource Source(GameObject go, string clip, float volume = 1) =>
        Add<AudioSource>(go, s => { s.clip = Sound(clip); s.volume = volume; });

    private static GameObject AudioControllerPrefab()
    {
        // Each call builds a new prefab, so Menu's factory and Gameplay's LevelController get
        // separate ones. All four AudioSources sit on the prefab object itself, one per role.
        var prefab = Prefab("AudioController");
        Add<AudioController>(prefab, a =>
        {
            a.menuMusicSource = Source(prefab, "Menu music", 0.8f);
            a.gameplayMusicSource = Source(prefab, "Gameplay music", 0.8f);
            a.occasionalMelody = Source(prefab, "Melody", 0.6f);
            a.soundSource = Source(prefab, null);
            a.spawnSounds = new[] { Sound("Spawn 1"), Sound("Spawn 2"), Sound("Spawn 3") };
            a.swallowSounds = new[] { Sound("Swallow 1"), Sound("Swallow 2") };
            a.newSinkSound = Sound("New sink");
            a.newSourceSound = Sound("New source");
            a.newIntermediateNodeSound = Sound("New node");
            a.attachEdgeSound = Sound("Attach link");
            a.arriveToIntermediateNodeSound = Sound("Charge arrives");
            a.sinkCompleteSound = Sound("Sink complete");
            a.alarmSound = Sound("Alarm");
            a.nodeRemovalSound = Sound("Node removal");
            a.linkRemovalSound = Sound("Link removal");
            a.gameOverSound = Sound("Game over");
        });
        return prefab;
    }

    /// <summary>The analytics and social services, kept across scenes; a later copy destroys itself.
    /// AchievementManager comes first, so its sign-in at game over lets the score report that follows go through.</summary>
    private static void Services()
    {
        var services = Root("Services");
        // The target is the Services root itself, so all four service components added below stay
        // together on it.
        Add<DontDestroyOnLoad>(services, d => d.target = services);
        Add<AchievementManager>(services);
        Add<LeaderboardsManager>(services);
        Add<AnalyticsGateway>(services);
        Add<GoogleAnalyticsV4>(services);
    }

    public static void Menu()
    {
        // Drops the previous scene's buttons, whose owners belong to the scene being replaced.
        Buttons.Clear();
        // The camera is built first, and its bloom handle is kept for the Start click below.
        var bloom = Camera().GetComponent<BloomController>();
        // The AudioController prefab is not placed in the scene; the factory only receives its
        // transform.
        Add<SingletonFactory>(Root("AudioController factory"), f => f._Target = AudioControllerPrefab().transform);
        Services();

        var canvas = Canvas();
        // All five controllers share the canvas object. The buttons below call their methods
        // directly rather than through UI events.
        var config = Add<GameConfigurationController>(canvas);
        var menu = Add<MenuController>(canvas);
        var leaderboards = Add<LeaderboardsButton>(canvas);
        var exit = Add<ExitButton>(canvas);
        var link = Add<OpenHyperlink>(canvas);

        var menuGroup = Child(canvas, "Menu");
        menu.menuCanvasGroup = Add<CanvasGroup>(menuGroup);
        menu.colorsImage = UiImage(menuGroup, "Colours", Color.white);
        Add<RotateImage>(menu.colorsImage.gameObject);
        UiText(menuGroup, "Title", "Connect the charges");

        var start = UiButton(menuGroup, "Start");
        var colour = Add<ImageColorTween>(start.owner, t => t.target = start.owner.GetComponent<Image>());
        var punch = Add<ButtonAnimations>(start.owner);
        start.hoverIn = colour.OnHoverIn;
        start.hoverOut = colour.OnHoverOut;
        // The click runs in this order: the punch, then the bloom fade, then StartGame, so both
        // effects are started before the game start runs.
        start.click = () =>
        {
            punch.PunchScale();
            bloom.BloomFadeOut();
            menu.StartGame();
        };
        UiButton(menuGroup, "Instructions", menu.ShowInstructions);
        UiButton(menuGroup, "Leaderboards", leaderboards.ShowLeaderboards);
        UiButton(menuGroup, "Privacy policy", () => link.OpenURL("https://example.org/privacy"));
        UiButton(menuGroup, "Exit", exit.Quit);

        var orientation = UiButton(menuGroup, "Orientation");
        var toggle = Add<Toggle>(orientation.owner);
        var persistentToggle = Add<PersistentToggle>(orientation.owner, p =>
        {
            p.graphicMain = UiImage(orientation.owner, "Portrait icon", uiColor);
            p.graphic = UiImage(orientation.owner, "Landscape icon", uiColor);
            p.getInitialStateObject = config;
            // nameof ties this string to the real method, so renaming IsOrientationLandscape
            // changes it here as well.
            p.getInitialStateMethod = nameof(GameConfigurationController.IsOrientationLandscape);
        });
        orientation.click = () =>
        {
            // The Toggle is flipped first and the new value is passed to both PersistentToggle and
            // the config, so they see the same state. Starting from off, two presses pass true and
            // then false.
            toggle.isOn = !toggle.isOn;
            persistentToggle.OnToggle(toggle.isOn);
            config.SetOrientationLandscape(toggle.isOn);
        };

        var audio = UiButton(menuGroup, "Audio");
        var slider = Add<PersistentToggleSlider>(audio.owner, s =>
        {
            s.toggleGraphic = UiImage(audio.owner, "Knob", uiColor);
            s._LeftGraphic = UiImage(audio.owner, "On", uiColor);
            s._RightGrapic = UiImage(audio.owner, "Off", uiColor);
            s._ActiveColor = new Color(0.2f, 0.7f, 0.4f);
            s._HoverColor = Color.gray;
            s.getInitialStateObject = config;
            s.getInitialStateMethod = nameof(GameConfigurationController.IsAudioOn);
        });
        // OnToggle and the two hover methods take no arguments, so they bind directly to the
        // Button's calls.
        audio.click = slider.OnToggle;
        audio.hoverIn = slider.OnHoverIn;
        audio.hoverOut = slider.OnHoverOut;

        // One panel for touch screens, one for the mouse; the markers say which this device shows.
        var touchMarker = Child(canvas, "Touch marker");
        Add<MobileSpecificObject>(touchMarker);
        var mouseMarker = Child(canvas, "Mouse marker");
        mouseMarker.SetActive(false);
        // Both arrays list touch first and mouse second, so each marker sits at the same index as
        // its panel. The mouse marker starts inactive, while the touch marker stays active.
        menu.instructionsPanelPlatformMarkers = new[] { touchMarker, mouseMarker };
        menu.instructionsPanels = new[] { Panel(canvas, "Touch instructions", menu), Panel(canvas, "Mouse instructions", menu) };
        Activate();
    }

    private static CanvasGroup Panel(GameObject canvas, string name, MenuController menu)
    {
        var panel = Child(canvas, name);
        UiText(panel, "Text", "Drag from a source to make a node; feed each sink charges of its value; tap a link to remove it.");
        // Both panels register a button named Close. Host.Press only matches one whose owner is
        // active in the hierarchy, so the Close on the panel being shown is the one pressed.
        UiButton(panel, "Close", menu.HideInstructions);
        panel.SetActive(false);
        return Add<CanvasGroup>(panel);
    }

    /// <summary>A node prefab, or a node placed under a parent: sprite, collider (larger on mobile) and Node.</summary>
    private static GameObject NodePrefab(string name, float scale, GameObject parent = null)
    {
        // With a parent, the node becomes a live scene object under that parent; without one, it
        // becomes a prefab.
        var prefab = parent == null ? Prefab(name) : Child(parent, name);
        // Set again here because Child was called with its scale argument left at 1.
        prefab.transform.localScale = Vector3.one * scale;
        Add<SpriteRenderer>(prefab, s => s.sprite = Art(name));
        // The radius is 0.5 in local units, before any platform resize. Under Source's scale of
        // 0.7 that is 0.35 world units, and under Sink's 0.9 it is 0.45.
        Add<CircleCollider2D>(prefab, c => c.radius = 0.5f);
        Add<PlatformDependentColliderSize>(prefab, p => p.isBoxCollider = false);
        Add<Node>(prefab);
        return prefab;
    }

    private static GameObject SourceObject(GameObject parent = null)
    {
        var prefab = NodePrefab("Source", 0.7f, parent);
        SpriteChild(prefab, "Rim").color = lineColor;
        // A scale of 1.2 on top of the source's 0.7 gives 0.84 world units, slightly wider than
        // the node it rings.
        var progress = SpriteChild(prefab, "Spawn progress", 1.2f);
        Add<TextMesh>(Child(prefab, "Value"));
        Add<SourceNode>(prefab, s => s.spawnProgressbar = progress);
        return prefab;
    }

    private static GameObject SinkPrefab()
    {
        var prefab = NodePrefab("Sink", 0.9f);
        Add<TextMesh>(Child(prefab, "Value"));
        var sink = Add<SinkNode>(prefab);
        sink.lowPowerAlert = SpriteChild(prefab, "Low power alert");
        // The alert starts transparent and inactive. The warning sign is a separate child placed
        // 0.8 above the node.
        sink.lowPowerAlert.color = Color.clear;
        sink.lowPowerAlert.gameObject.SetActive(false);
        var warning = SpriteChild(prefab, "Warning sign");
        warning.transform.localPosition = new Vector3(0, 0.8f, 0);
        Add<FollowPosition>(warning.gameObject, f => f.target = sink.lowPowerAlert);
        sink.circleEffect = SpriteChild(prefab, "Circle effect");
        sink.circleEffect.gameObject.SetActive(false);
        var canvas = Child(prefab, "Sink canvas");
        // Host.Look reports this image's fillAmount as the sink's energy.
        sink.sliderEnergyLeft = UiImage(canvas, "Energy", Color.red);
        sink.sliderItemsReceived = UiImage(canvas, "Items", uiColor);
        sink.particleSystemRefill = Add<ParticleSystem>(Child(prefab, "Refill particles"));
        return prefab;
    }

    private static GameObject IntermediatePrefab()
    {
        var prefab = NodePrefab("Node", 0.5f);
        Add<TextMesh>(Child(prefab, "Value"));
        Add<IntermediateNode>(prefab, n => n.signInactive = SpriteChild(prefab, "Inactive sign").gameObject);
        return prefab;
    }

    private static GameObject EdgePrefab()
    {
        var prefab = Prefab("Edge");
        Add<Edge>(prefab, e =>
        {
            // The LineRenderer sits on the edge object itself. The two connectors are separate
            // children that share one name.
            e.lineRenderer = Add<LineRenderer>(prefab);
            e.connectors = new[] { SpriteChild(prefab, "Connector", 0.3f).gameObject, SpriteChild(prefab, "Connector", 0.3f).gameObject };
        });
        return prefab;
    }

    private static GameObject SpritePrefab(string name, float scale = 1)
    {
        var prefab = Prefab(name);
        prefab.transform.localScale = Vector3.one * scale;
        Add<SpriteRenderer>(prefab, s => s.sprite = Art(name));
        return prefab;
    }

    private static GameObject RingPrefab()
    {
        var prefab = Prefab("Ring");
        Add<LineRenderer>(prefab, l =>
        {
            l.SetPositions(new Vector3[4]);
            // The ring uses the line colour at half alpha.
            l.startColor = l.endColor = new Color(lineColor.r, lineColor.g, lineColor.b, 0.5f);
        });
        return prefab;
    }

    /// <summary>
    /// Splits a 0xRRGGBB value into three channels from 0 to 1, with alpha left at 1. For example,
    /// 0xFF8000 gives (1, 0.502, 0).
    /// </summary>
    private static Color Rgb(int hex) => new Color((hex >> 16 & 255) / 255f, (hex >> 8 & 255) / 255f, (hex & 255) / 255f);

    public static void Gameplay()
    {
        // As in Menu, the list restarts with this scene's buttons only.
        Buttons.Clear();
        Camera();
        var settings = Add<Settings>(Root("Settings"), s =>
        {
            // Values 1 to 12 each have a colour; slot 7 is also the negative sources' colour.
            s.palette = new[]
            {
                Rgb(0xE74C3C), Rgb(0xF39C12), Rgb(0xF1C40F), Rgb(0x2ECC71), Rgb(0x1ABC9C), Rgb(0x3498DB),
                Rgb(0x9B59B6), Rgb(0x34495E), Rgb(0xE67E22), Rgb(0x16A085), Rgb(0x8E44AD), Rgb(0xC0392B),
            };
            s.lineColor = lineColor;
            s.uiColor = uiColor;
            s.electricityColor = Rgb(0xF1C40F);
            s.almostWhiteColor = almostWhite;
            // Seconds after the level start at which each value is unlocked, indexed by value.
            s.timeOfSinkUnlocks = new float[] { 0, 0, 0, 0, 0, 0, 60, 90, 120, 150, 180, 240, 300 };
            // Sources follow the same indexing as sinks. For sinks, value 7 waits 60 seconds and
            // values up to 6 are available at once; here values 0 to 2 are available at once, and
            // value 3 waits 45 seconds.
            s.timeOfSourceUnlocks = new float[] { 0, 0, 0, 45, 90, 150 };
            // This array has two entries, so index 1 is reached after 60 seconds.
            s.timeOfNegativeSourceUnlocks = new float[] { 0, 60 };
            // The four containers are roots of their own, so they come up with the rest of the
            // scene at Activate.
            s.lineContainer = Root("Lines");
            s.nodeContainer = Root("Nodes");
            s.sinkNodeContainer = Root("Sinks");
            s.itemContainer = Root("Items");
            s.lineMaterial = new Material { name = "Line" };
            s.intermediateNode = IntermediatePrefab();
            s.sinkNode = SinkPrefab();
            s.sourceNode = SourceObject();
            s.item = SpritePrefab("Charge", 0.3f);
            // ChargeItem is added to the charge prefab itself, and Host.Look counts ChargeItem
            // objects as charges.
            Add<ChargeItem>(s.item);
            s.connector = SpritePrefab("Connector", 0.3f);
            s.edge = EdgePrefab();
        });

        var canvas = Canvas();
        var gameOverMenuController = Add<GameOverMenuController>(canvas);
        var level = Root("Level");
        var levelController = Add<LevelController>(level, l =>
        {
            // At alpha 0 the score stays out of Host.Look, which lists only texts above 0.01
            // alpha, until something raises it.
            l.scoreText = UiText(canvas, "Score", "0", alpha: 0);
            l.negativeSprite = Art("Negative source");
            l.negativeRimSprite = Art("Negative rim");
            // A new AudioController prefab, separate from the one Menu hands to its factory.
            l.audioController = AudioControllerPrefab();
        });
        // This must share the Level object with LevelController, because its Start calls
        // GetComponent<LevelController>().StartSpawns().
        Add<LevelStartController>(level);
        var pause = Add<PauseController>(level);
        // Host.Look counts sprites whose names start with "Removal mark", which covers copies of
        // this prefab.
        Add<LineClickListener>(level, l => l.edgeRemovalIcon = SpritePrefab("Removal mark", 0.4f));
        var speed = Add<GameSpeedController>(level);
        Add<SharingController>(level);

        // The source placed in the scene: it never expires, and its tick plays the spawn sound and launches a ring.
        var coordinator = SourceObject(settings.nodeContainer);
        coordinator.GetComponent<Node>().value = 1;
        coordinator.GetComponent<SourceNode>().isDesignatedGlobalCoordinator = true;
        Add<ExpandingRings>(coordinator, r => r.LineRendererPrefab = RingPrefab());

        UiButton(canvas, "Pause", pause.Pause);
        SpeedToggle(canvas, "Speed x2", speed.SetSpeedX2);
        SpeedToggle(canvas, "Speed x4", speed.SetSpeedX4);
        UiButton(canvas, "Speed normal", speed.SetSpeedNormal);

        var pauseMenu = Child(canvas, "Pause menu");
        pause.pauseMenu = Add<CanvasGroup>(pauseMenu);
        UiText(pauseMenu, "Paused", "Paused");
        UiButton(pauseMenu, "Resume", pause.Unpause);
        UiButton(pauseMenu, "Restart", pause.RestartLevelFromPauseMenu);
        // The pause menu passes "Pause" to GoToMainMenu, while the game over menu's button uses
        // the default argument.
        UiButton(pauseMenu, "Main menu", () => gameOverMenuController.GoToMainMenu("Pause"));
        // Hidden at start. Its Resume, Restart and Main menu buttons match in Host.Press only
        // while it is shown, which keeps them apart from the game over menu's Restart and Main
        // menu.
        pauseMenu.SetActive(false);

        var gameOverMenu = Child(canvas, "Game over menu");
        levelController.gameOverMenu = Add<CanvasGroup>(gameOverMenu);
        gameOverMenuController.currentScore = UiText(gameOverMenu, "Score", "0");
        gameOverMenuController.bestScore = UiText(gameOverMenu, "Best score", "0");
        UiButton(gameOverMenu, "Restart", gameOverMenuController.RestartLevel);
        UiButton(gameOverMenu, "Main menu", () => gameOverMenuController.GoToMainMenu());
        var leaderboards = UiButton(gameOverMenu, "Leaderboards");
        // Here LeaderboardsButton and ScreenshotButton sit on their own buttons, whereas Menu puts
        // LeaderboardsButton on the canvas.
        leaderboards.click = Add<LeaderboardsButton>(leaderboards.owner).ShowLeaderboards;
        var share = UiButton(gameOverMenu, "Share");
        share.click = Add<ScreenshotButton>(share.owner).HandleShareRequested;
        gameOverMenu.SetActive(false);
        Activate();
    }

    private static void SpeedToggle(GameObject canvas, string name, Action<bool> call)
    {
        var button = UiButton(canvas, name);
        var toggle = Add<Toggle>(button.owner);
        // Flips the toggle and passes the new state on. Starting from off, the first press sends
        // true and the second sends false.
        button.click = () =>
        {
            toggle.isOn = !toggle.isOn;
            call(toggle.isOn);
        };
    }
}
