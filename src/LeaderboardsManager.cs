/*
 * Submits each game-over score to one leaderboard and opens the leaderboard UI. While enabled it
 * listens for the game-over-completed event, stores the score and reports it, logging success or
 * failure to analytics. The static ShowLeaderboards opens the Play Games UI when connected;
 * otherwise, if a score is stored, it authenticates, posts that score again and then opens the UI.
 */
using GooglePlayGames;

using UnityEngine;

public class LeaderboardsManager : MonoBehaviour
{
    private static string GooglePlayServicesLeaderboardId = "YOUR_LEADERBOARD_ID";

    /// <summary>
    /// Static so the static ShowLeaderboards can read it; it stays 0 until the first game over.
    /// </summary>
    private static int lastScore;

    private void OnEnable()
    {
        GameEvents.OnGameOverCompleted += HandleGameOver;
    }

    private void OnDisable()
    {
        GameEvents.OnGameOverCompleted -= HandleGameOver;
    }

    private void HandleGameOver(int score)
    {
        lastScore = score;

        Social.ReportScore(score, GooglePlayServicesLeaderboardId, (success) =>
        {
            if (success)
            {
                AnalyticsGateway.ReportEvent("Successfully reported score to leaderboards");
            }
            else
            {
                Debug.LogError("Failed to report score to leaderboards");
                AnalyticsGateway.ReportEvent("Failed to report score to leaderboards");
            }
        });
    }

    public virtual void ShowLeaderboardUI()
    {
        ShowLeaderboards();
    }

    public static void ShowLeaderboards()
    {
        AnalyticsGateway.ReportEvent("Showing leaderboards");

        if (Cytazo.ConnectionManager.IsConnected())
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GooglePlayServicesLeaderboardId);
        }
        else if (lastScore > 0)
        {
            Cytazo.ConnectionManager.Activate();
            Cytazo.ConnectionManager.Authenticate(() =>
            {
                Social.ReportScore(lastScore, GooglePlayServicesLeaderboardId, (success) =>
                {
                    if (success)
                    {
                        Debug.Log("Successfully posted score to leaderboards.");
                    }
                    else
                    {
                        Debug.LogError("Failed to post score to leaderboards.");
                    }
                });

                Social.ShowLeaderboardUI();
            });
        }
    }
}
