using UnityEngine;

/// <summary>
/// Starts the level: records when it began, starts the spawns and reports the start.
/// </summary>
public class LevelStartController : MonoBehaviour
{
    /// <summary>
    /// Time since the scene loaded at the level start; unlock times and source lifetimes count from it.
    /// </summary>
    [HideInInspector]
    public float levelStartTimeOffset;

    void Start()
    {
        levelStartTimeOffset = Time.timeSinceLevelLoad;

        GetComponent<LevelController>().StartSpawns();

        AnalyticsGateway.GameplayStart();
    }
}
