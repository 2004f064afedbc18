/*
 * Reports score-based achievement progress to the social platform when a game ends. HandleGameOver
 * stores the score and calls ConnectionManager.Activate and Authenticate; its callback reports at
 * once if IsConnected is true, and otherwise subscribes HandleConnected to OnConnected.
 * HandleConnected reports the stored _score. Every report path authenticates again before
 * ReportAllAchievementsProgress sends four threshold achievements.
 */
using Cytazo;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Last game-over score, kept for the deferred HandleConnected path; a later game over
    /// overwrites it before the connection arrives.
    /// </summary>
    private int _score;
    
    #region Event Handling

    private void OnEnable()
    {
        GameEvents.OnGameOverCompleted += HandleGameOver;
        GameEvents.OnScoreIncreased += HandleScoreIncreased;
    }

    private void HandleScoreIncreased(int score)
    {
    }

    private void OnDisable()
    {
        GameEvents.OnGameOverCompleted -= HandleGameOver;
        GameEvents.OnScoreIncreased -= HandleScoreIncreased;
        
        // Drops any pending deferred report so it can't fire while this component is disabled.
        if (ConnectionManager.OnConnected != null)
        {
            ConnectionManager.OnConnected -= HandleConnected;
        }
    }

    #endregion

    #region Score and Achievement Handling
    
    private void HandleGameOver(int score)
    {
        _score = score;

        ConnectionManager.Activate();
        ConnectionManager.Authenticate(() =>
        {
            if (ConnectionManager.IsConnected())
            {
                HandleFinalScoreRegistered(score);
            }
            else
            {
                // Defers reporting until a connection is established, using the stored score; one
                // subscription however many game overs come first.
                ConnectionManager.OnConnected -= HandleConnected;
                ConnectionManager.OnConnected += HandleConnected;
            }
        });
    }

    private void HandleConnected()
    {
        // Unsubscribes before reporting, so each deferral reports at most once.
        ConnectionManager.OnConnected -= HandleConnected;
        HandleFinalScoreRegistered(_score);
    }

    private void HandleFinalScoreRegistered(int score)
    {
        ConnectionManager.Activate();
        ConnectionManager.Authenticate(() =>
        {
            ReportAllAchievementsProgress(score);
        });
        
    }
    
    /// <summary>
    /// Progress is score over each threshold, e.g. score 120 gives 2.4, 1.2, 0.6 and 0.4.
    /// </summary>
    private void ReportAllAchievementsProgress(int score)
    {
        ReportAchievement("YOUR_ACHIEVEMENT_ID_SCORE_50", score / 50f);
        ReportAchievement("YOUR_ACHIEVEMENT_ID_SCORE_100", score / 100f);
        ReportAchievement("YOUR_ACHIEVEMENT_ID_SCORE_200", score / 200f);
        ReportAchievement("YOUR_ACHIEVEMENT_ID_SCORE_300", score / 300f);
    }

    private void ReportAchievement(string name, float progress)
    {
        // Analytics gets an event on every call, whatever the progress, including zero.
        AnalyticsGateway.ReportAchievement(name);
        
        // Clamps to 1, scales to a percentage and rounds up: 0.6 gives 60, 2.4 gives 100, and
        // 0.001 gives 1.
        double value = Mathf.Ceil(Mathf.Min(progress, 1) * 100);
        
        Social.ReportProgress(name, value, result => {
            Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
        });

        // Reaching several thresholds in one report calls ShowAchievementsUI once for each.
        if (progress >= 1)
        {
            Social.ShowAchievementsUI();
        }
    }
    
    #endregion
}
