/*
 * Runs one round of play: it sizes the camera to the screen, spawns sink and source nodes on
 * timers, keeps score, and plays the game-over sequence. Start scales the camera and its size cap
 * by a ratio from the viewport diagonal, keeps the inspector values as defaults and subscribes to
 * remote settings, which may override them later. StartSpawns begins two spawn coroutines and the
 * slow zoom-out, and both loops end once isGameOver is set. Spawn values depend on unlock times
 * shifted by LevelStartController's offset and avoid repeating the previous value of the same
 * kind.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

using Supernode;

public class LevelController : MonoBehaviour
{
    public float sinkSpawnTimeout = 15f;
    public float sourceSpawnTimeout = 30f;
    /// <summary>
    /// Radius, in world units, of the empty circle GetNodePosition looks for around a new node.
    /// </summary>
    public float minSpawnDistanceToOthers = 1.0f;
    [Space]

    public float zoomOutSpeed = 0.01f;
    /// <summary>
    /// Ceiling for the camera's orthographic size during the zoom-out; multiplied by
    /// cameraSizeAdjustment in Start.
    /// </summary>
    public float maxCameraSize = 10f;

    [Space]
    public Text scoreText;
    public CanvasGroup gameOverMenu;

    [Space]
    public Sprite negativeSprite;
    public Sprite negativeRimSprite;

    [Space]
    public GameObject audioController;

    /// <summary>
    /// Every value handed out is appended here; only the last entry is read, to reject an immediate
    /// repeat.
    /// </summary>
    private List<int> sinkValues = new List<int>();
    private List<int> sourceValues = new List<int>();

    /// <summary>
    /// Set by HandleGameOver; ends both spawn loops and blocks SpawnSource.
    /// </summary>
    [HideInInspector]
    public bool isGameOver;

    /// <summary>
    /// Set by StartSpawns; gates the zoom-out in Update and scoring in IncreaseScore.
    /// </summary>
    private bool isSpawning;
    private int score;

    /// <summary>
    /// Ratio applied to the camera size, its cap and the zoom speed so the view fits the screen;
    /// never below 0.75.
    /// </summary>
    private float cameraSizeAdjustment;

    /// <summary>
    /// Inspector values captured in Start and used as fallbacks when a remote settings key is
    /// missing.
    /// </summary>
    private float _defaultSinkSpawnTimeout;
    private float _defaultSourceSpawnTimeout;
    private float _defaultMinSpawnDistanceToOthers;
    private float _defaultZoomOutSpeed;
    private float _defaultMaxCameraSize;

    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Creates an audio controller from the prefab only if the scene has none, and calls
        // HandleStartGame on it.
        if (FindObjectOfType<AudioController>() == null)
        {
            var audioController = Instantiate(this.audioController).GetComponent<AudioController>();
            audioController.HandleStartGame();
        }
    }

    void Start()
    {
        // World positions of viewport corners (0,0) and (1,1); their distance is the visible
        // diagonal in world units.
        float normalizedUnitDistance = Vector3.Distance(Camera.main.ViewportToWorldPoint(Vector3.zero), Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)));

        // A diagonal of 11.32 units gives 1.0; a diagonal of 22.64 gives 0.5, which the next line
        // raises to 0.75.
        this.cameraSizeAdjustment = 11.32f / normalizedUnitDistance;
        this.cameraSizeAdjustment = Mathf.Max(this.cameraSizeAdjustment, 0.75f);
        Debug.Log("Camera size adjustment: " + this.cameraSizeAdjustment);

        // Both the current size and the cap are scaled, so the zoom-out range keeps its
        // proportions.
        Camera.main.orthographicSize *= this.cameraSizeAdjustment;
        this.maxCameraSize *= this.cameraSizeAdjustment;
        Debug.Log("Camera size adjustment: " + this.cameraSizeAdjustment + ", start size: " + Camera.main.orthographicSize + ", end size: " + this.maxCameraSize);

        // Taken after maxCameraSize was scaled, so _defaultMaxCameraSize is already in adjusted
        // units.
        this._defaultSinkSpawnTimeout = this.sinkSpawnTimeout;
        this._defaultSourceSpawnTimeout = this.sourceSpawnTimeout;
        this._defaultMinSpawnDistanceToOthers = this.minSpawnDistanceToOthers;
        this._defaultZoomOutSpeed = this.zoomOutSpeed;
        this._defaultMaxCameraSize = this.maxCameraSize;

        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    /// <summary>
    /// Reapplies every tunable from remote settings, falling back to the captured defaults for
    /// missing keys.
    /// </summary>
    private void HandleRemoteUpdate()
    {
        AnalyticsGateway.ReportEvent("RemoteSettingsUpdate");
        this.sinkSpawnTimeout = RemoteSettings.GetFloat("sinkSpawnTimeout", this._defaultSinkSpawnTimeout);
        this.sourceSpawnTimeout = RemoteSettings.GetFloat("sourceSpawnTimeout", this._defaultSourceSpawnTimeout);
        this.minSpawnDistanceToOthers = RemoteSettings.GetFloat("minSpawnDistanceToOthers", this._defaultMinSpawnDistanceToOthers);
        this.zoomOutSpeed = RemoteSettings.GetFloat("zoomOutSpeed", this._defaultZoomOutSpeed);
        // The remote value is in unadjusted units, so the default is divided back out and the
        // result multiplied in. With adjustment 0.75 and a stored default of 7.5, a missing key
        // gives 10, then 10 * 0.75 = 7.5.
        this.maxCameraSize = RemoteSettings.GetFloat("maxCameraSize", this._defaultMaxCameraSize / this.cameraSizeAdjustment) * this.cameraSizeAdjustment;
    }

    void Update()
    {
        // Grows only while spawning and below the cap; the last step can pass the cap by one
        // frame's increment.
        if (isSpawning && Camera.main.orthographicSize < maxCameraSize)
        {
            // Time.deltaTime follows timeScale, so the zoom slows and stops as the game-over tween
            // brings timeScale to 0.
            Camera.main.orthographicSize += this.zoomOutSpeed * Time.deltaTime * this.cameraSizeAdjustment;
        }
    }

    /// <summary>
    /// Sinks spawn right away; sources spawn only after the first source wait.
    /// </summary>
    public void StartSpawns()
    {
        isSpawning = true;

        StartCoroutine(SpawnSinksCoroutine());
        StartCoroutine(SpawnSourcesCoroutine());
    }

    IEnumerator SpawnSinksCoroutine()
    {
        // The wait is built once, so a remote update to the timeout does not change a loop that is
        // already running.
        var wait = new WaitForSeconds(this.sinkSpawnTimeout);

        while (!isGameOver)
        {
            SpawnSink();
            yield return wait;
        }
    }

    IEnumerator SpawnSourcesCoroutine()
    {
        var wait = new WaitForSeconds(this.sourceSpawnTimeout);

        while (!isGameOver)
        {
            // Waits before spawning; SpawnSource rechecks isGameOver because the flag can change
            // during the wait.
            yield return wait;

            SpawnSource();
        }
    }

    public SinkNode SpawnSink()
    {
        var nodePosition = GetNodePosition();
        int nextValue = GetNextSinkValue();
        return SpawnSink(nextValue, nodePosition);
    }

    public SinkNode SpawnSink(int value, Vector2 position)
    {
        // Kills running camera tweens before resetting the background, so the flash starts from
        // the base color; two yoyo loops go to the tint and back in 0.2 s in total.
        Camera.main.DOKill();
        Camera.main.backgroundColor = Settings.GetInstance().almostWhiteColor;
        Camera.main.DOColor(Color.Lerp(Settings.GetInstance().uiColor, Camera.main.backgroundColor, 0.95f), 0.1f).SetLoops(2, LoopType.Yoyo);

        AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().newSinkSound);

        // The prefab comes from Settings; the instance goes under the sink container and gets its
        // value through its Node component.
        var node = Instantiate(Settings.GetInstance().sinkNode, position, Quaternion.identity);
        node.transform.parent = Settings.GetInstance().sinkNodeContainer.transform;

        var nodeScript = node.GetComponent<Node>();
        nodeScript.value = value;

        return node.GetComponent<SinkNode>();
    }

    public void SpawnSource()
    {
        // No source is created after game over, even by a coroutine that was mid-wait.
        if (isGameOver) return;

        var nodePosition = GetNodePosition();
        int nextValue = GetNextSourceValue();
        SpawnSource(nextValue, nodePosition);
    }

    public Node SpawnSource(int value, Vector2 position)
    {
        AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().newSourceSound);

        var node = Instantiate(Settings.GetInstance().sourceNode, position, Quaternion.identity);

        // Negative values swap the body sprite and the rim sprite on the first child, and tint the
        // rim with the line color.
        if (value < 0)
        {
            node.GetComponent<SpriteRenderer>().sprite = this.negativeSprite;

            var rim = node.transform.GetChild(0).GetComponent<SpriteRenderer>();
            rim.sprite = this.negativeRimSprite;
            rim.color = Settings.GetInstance().lineColor;
        }

        node.transform.parent = Settings.GetInstance().nodeContainer.transform;

        var nodeScript = node.GetComponent<Node>();
        nodeScript.value = value;

        Camera.main.DOKill();
        Camera.main.backgroundColor = Settings.GetInstance().almostWhiteColor;
        // Flashes the background toward the value's color, mixed 85% toward the base color.
        Camera.main.DOColor(Color.Lerp(Settings.GetInstance().GetColorForValue(value), Camera.main.backgroundColor, 0.85f), 0.1f).SetLoops(2, LoopType.Yoyo);

        return nodeScript;
    }

    /// <summary>
    /// Samples random viewport points kept within 10–90% horizontally and 15–85% vertically, and
    /// returns the first one with no collider within minSpawnDistanceToOthers. Otherwise it returns
    /// the sample whose nearest collider was farthest away. The origin is returned only if every
    /// hit lay at distance 0.
    /// </summary>
    public Vector3 GetNodePosition()
    {
        Vector3 spawnPosition = Vector3.zero;

        bool foundPosition = false;
        int attempts = 0;

        float maximumDistanceToOthers = 0f;

        // Post-increment: success on the first try leaves attempts at 1, and using up all 750
        // tries leaves it at 751.
        while (!foundPosition && attempts++ < 750)
        {
            var xPosition = Random.Range(0.1f, 0.9f);
            var yPosition = Random.Range(0.15f, 0.85f);
            var screenPoint = new Vector3(xPosition, yPosition, 1f);
            var worldPoint = Camera.main.ViewportToWorldPoint(screenPoint);
            // Viewport z of 1 puts the point one unit in front of the camera; z is then reset to
            // the 2D plane.
            worldPoint.z = 0;

            Collider2D[] others = Physics2D.OverlapCircleAll(worldPoint, this.minSpawnDistanceToOthers);

            if (others == null || others.Length == 0)
            {
                spawnPosition = worldPoint;
                foundPosition = true;
            }
            else
            {
                var nearestDistance = float.MaxValue;
                foreach (var other in others)
                {
                    // Measured to each collider's transform position, not to its edge.
                    nearestDistance = Mathf.Min(nearestDistance, Vector2.Distance(other.transform.position, worldPoint));
                }

                if (nearestDistance > maximumDistanceToOthers)
                {
                    spawnPosition = worldPoint;
                    maximumDistanceToOthers = nearestDistance;
                }
            }
        }
        
        if (attempts >= 500)
        {
            Debug.LogWarning("Couldn't find source position. Max distance: " + maximumDistanceToOthers);
        }

        return spawnPosition;
    }

    /// <summary>
    /// Draws an integer from 4 to 12 (the upper bound of Random.Range is exclusive) and accepts it
    /// once its unlock time plus the level start offset has passed and it differs from the last
    /// sink value. After 500 failed tries the last draw is used anyway.
    /// </summary>
    private int GetNextSinkValue()
    {
        bool found = false;
        int attempts = 0;
        int nextValue = 0;

        while (!found && attempts++ < 500)
        {
            nextValue = Random.Range(4, 13);

            // Indexed by the value itself, so the table needs entries up to index 12.
            float t = Settings.GetInstance().timeOfSinkUnlocks[nextValue];
            t += this.GetComponent<LevelStartController>().levelStartTimeOffset;

            float now = Time.timeSinceLevelLoad;

            if (t <= now)
            {
                found = true;
            }

            // The repeat check overrides the unlock: with last sink 5, a fresh draw of 5 is
            // rejected even though it is unlocked.
            if (this.sinkValues.Count > 0 && this.sinkValues[this.sinkValues.Count - 1] == nextValue)
            {
                found = false;
            }
        }

        if (attempts >= 500)
        {
            Debug.LogWarning("Couldn't find sink value");
        }

        // Recorded even when the search ran out of tries.
        this.sinkValues.Add(nextValue);

        return nextValue;
    }

    /// <summary>
    /// First rolls for a -1 source with negativeSourceProbability, which is kept only if its unlock
    /// time has passed and the last source was not -1. Otherwise it draws from 1 to 5 under the
    /// same unlock and no-repeat rules as sinks.
    /// </summary>
    private int GetNextSourceValue()
    {
        bool found = false;
        int attempts = 0;
        int nextValue = 0;

        bool rollForNegativeSource = Random.value < Settings.GetInstance().negativeSourceProbability;

        if (rollForNegativeSource)
        {
            nextValue = -1;
            found = true;

            // Value -1 reads index 1.
            float t = Settings.GetInstance().timeOfNegativeSourceUnlocks[nextValue * -1];
            t += this.GetComponent<LevelStartController>().levelStartTimeOffset;

            float now = Time.timeSinceLevelLoad;
            if (now < t ||
                (this.sourceValues.Count > 0 && this.sourceValues[this.sourceValues.Count - 1] == nextValue))
            {
                found = false;
            }
        }

        // Skipped entirely when the negative roll was accepted.
        while (!found && attempts++ < 500)
        {
            nextValue = Random.Range(1, 6);

            float t = Settings.GetInstance().timeOfSourceUnlocks[nextValue];
            t += this.GetComponent<LevelStartController>().levelStartTimeOffset;

            float now = Time.timeSinceLevelLoad;

            if (t <= now)
            {
                found = true;
            }

            if (this.sourceValues.Count > 0 && this.sourceValues[this.sourceValues.Count - 1] == nextValue)
            {
                found = false;
            }
        }

        if (attempts >= 500)
        {
            Debug.LogWarning("Couldn't find source value");
        }

        this.sourceValues.Add(nextValue);

        return nextValue;
    }

    /// <summary>
    /// Rejection sampling: draws again until the sample lies within [min, max], so a narrow range
    /// far from the mean can take many loops.
    /// </summary>
    public static float NextGaussian(float mean, float standard_deviation, float min, float max)
    {
        float x;
        do
        {
            x = NextGaussian(mean, standard_deviation);
        } while (x < min || x > max);

        return x;
    }

    public static float NextGaussian(float mean, float standard_deviation)
    {
        return mean + NextGaussian() * standard_deviation;
    }

    /// <summary>
    /// Marsaglia polar method: picks a point uniformly inside the unit disk, then scales v1 by
    /// sqrt(-2 ln s / s) to get one standard normal sample; the second one from v2 is not used.
    /// </summary>
    public static float NextGaussian()
    {
        float v1, v2, s;
        do
        {
            v1 = 2.0f * UnityEngine.Random.Range(0f, 1f) - 1.0f;
            v2 = 2.0f * UnityEngine.Random.Range(0f, 1f) - 1.0f;
            s = v1 * v1 + v2 * v2;
        } while (s >= 1.0f || s == 0f);

        s = Mathf.Sqrt((-2.0f * Mathf.Log(s)) / s);

        return v1 * s;
    }

    /// <summary>
    /// Ignored before spawning starts. SetUpdate(true) keeps these UI tweens running on unscaled
    /// time even after timeScale reaches 0.
    /// </summary>
    public void IncreaseScore()
    {
        if (!isSpawning) return;

        if (score == 0)
        {
            scoreText.DOFade(1.0f, 3.0f).SetUpdate(true);
        }

        score += 1;
        scoreText.text = score.ToString();

        // Finishes any running punch first so quick points don't stack scale offsets.
        scoreText.transform.DOComplete();
        scoreText.transform.DOPunchScale(Vector3.one * 0.3f, 0.5f, 1, 1f).SetUpdate(true);

        GameEvents.Dispatch(GameEvents.OnScoreIncreased, score);
    }

    /// <summary>
    /// The guard makes repeated calls do nothing. In real seconds: at 0 it disables sinks, fades
    /// the background and brings timeScale to 0 over 3 s; at 1.5 it starts clearing the field; at 3
    /// the menu fades in with the score; at 4.5 OnGameOverCompleted fires, which
    /// LeaderboardsManager uses to report the score.
    /// </summary>
    public IEnumerator HandleGameOver()
    {
        if (isGameOver) yield break;
        isGameOver = true;

        GameEvents.Dispatch(GameEvents.OnGameOverRegistered, score);

        var sinks = FindObjectsOfType<SinkNode>();
        foreach (SinkNode sink in sinks)
        {
            if (sink == null)
            {
                continue;
            }

            // Disabling the component stops its Unity update callbacks while the object stays in
            // place.
            sink.enabled = false;
        }

        Camera.main.DOKill();
        Camera.main.DOColor(Settings.GetInstance().almostWhiteColor, 3.5f).SetDelay(1.0f);

        AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().gameOverSound);
        // Runs on unscaled time, so the tween keeps going as it drives timeScale to 0.
        DOTween.To(() => Time.timeScale, (x) => Time.timeScale = x, 0.0f, 3f).SetUpdate(true);

        scoreText.DOFade(0.0f, 3.0f).SetUpdate(true);

        // Realtime waits keep counting after timeScale has reached 0.
        yield return new WaitForSecondsRealtime(1.5f);

        StartCoroutine(ClearField());

        yield return new WaitForSecondsRealtime(1.5f);

        this.gameOverMenu.gameObject.SetActive(true);
        this.gameOverMenu.alpha = 0.0f;
        this.gameOverMenu.DOFade(1.0f, 3.0f).SetUpdate(true);

        // Expects an active GameOverMenuController, which can be found now that the menu object
        // was activated above.
        var gameOverMenuController = FindObjectOfType<GameOverMenuController>();
        gameOverMenuController.ShowScore(this.score);

        yield return new WaitForSecondsRealtime(1.5f);

        GameEvents.Dispatch(GameEvents.OnGameOverCompleted, score);
    }

    /// <summary>
    /// Tweens out charge items, flings every live node away from the screen center, then deletes
    /// edges one at a time with short real-time pauses.
    /// </summary>
    public IEnumerator ClearField()
    {
        var items = FindObjectsOfType<ChargeItem>();
        foreach (ChargeItem item in items)
        {
            item.TweenOutAndDestroy();
        }

        var nodes = FindObjectsOfType<Node>();
        foreach (Node item in nodes)
        {
            if (item == null || item.isDeleted)
            {
                continue;
            }
            // Marked first, so ShowInactive and later passes skip this node.
            item.isDeleted = true;

            // Each node moves 10 units straight away from the viewport center; a node exactly at
            // the center gets a zero direction and stays put.
            var center = Camera.main.ViewportToWorldPoint(Vector2.one * 0.5f);
            var direction = item.transform.position - center;
            direction.z = 0;
            direction.Normalize();

            var targetPosition = item.transform.position + direction * 10;

            // Speed-based, so 1.5 is units per second and the 10-unit move lasts about 6.7 s after
            // a 1.5–2 s delay; shrinking starts 1 s after that delay and lasts 6 s.
            var tween = item.transform.DOMove(targetPosition, 1.5f).SetSpeedBased(true).SetDelay(Random.Range(0.0f, 0.5f) + 1.5f).SetUpdate(true).SetEase(Ease.InBack);
            item.transform.DOScale(Vector3.zero, 6.0f).SetDelay(tween.Delay() + 1.0f).SetUpdate(true).SetEase(Ease.OutQuad);
        }

        var edges = FindObjectsOfType<Edge>();
        foreach (Edge item in edges)
        {
            // Waits before each edge and then rechecks for null, since the edge may have been
            // destroyed during the pause.
            yield return new WaitForSecondsRealtime(Random.Range(0.05f, 0.1f));

            if (item == null)
            {
                continue;
            }

            item.DeleteEdge(false);
        }
    }
}
