/*
 * Opens the leaderboards from a button. It needs a LeaderboardsManager in the scene and reports an
 * analytics event. When connected it shows the UI at once; otherwise it activates, authenticates
 * and shows the UI from the callback. The static call re-checks the connection itself.
 */
using GooglePlayGames;

using UnityEngine;

public class LeaderboardsButton : MonoBehaviour
{
    public virtual void ShowLeaderboards()
    {
        var leaderboardsManager = FindObjectOfType<LeaderboardsManager>();

        if (leaderboardsManager == null)
        {
            Debug.LogError("Couldn't find LeaderboardsManager.");
            return;
        }

        AnalyticsGateway.ReportEvent("Showing leaderboards");

        if (Cytazo.ConnectionManager.IsConnected())
        {
            ShowLeaderboardsUI();
        }
        else
        {
            // Try to authenticate, then show if successful.
            Cytazo.ConnectionManager.Activate();
            Cytazo.ConnectionManager.Authenticate(() =>
            {
                ShowLeaderboardsUI();
            });
        }
    }

    private void ShowLeaderboardsUI()
    {
        LeaderboardsManager.ShowLeaderboards();
    }
}
