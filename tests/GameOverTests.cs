/*
 * Lets a level run down to its game over and checks what follows: the alarm and energy bar, the
 * slowdown to a full stop, the menu's scores, the stored best score, and the social, sharing and
 * analytics lines in the host log. Most tests reach the end through PlayUntilGameOver. One test
 * dispatches the game-over event directly with a chosen score.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Energy, the game over and what follows it: menu, best score, leaderboards, achievements, analytics, sharing.</summary>
public class GameOverTests : GameTest
{
    public GameOverTests() => StartLevel();

    private GameOverMenuController Menu => Object.FindObjectOfType<GameOverMenuController>();

    [Fact]
    public void ADrainingSinkSoundsTheAlarmThenEndsTheGame()
    {
        var sink = FirstSink;
        var warning = sink.GetComponentInChildren<FollowPosition>().GetComponent<SpriteRenderer>();
        // By 82 level seconds the unfed first sink shows its low-power alert, and the sprite under
        // its FollowPosition child fades in step with it. The camera background also leaves the
        // settings' almost-white colour.
        RunTo(82);
        Assert.True(sink.lowPowerAlert.gameObject.activeSelf);
        Assert.True(sink.lowPowerAlert.color.a > 0);
        Assert.Equal(sink.lowPowerAlert.color.a, warning.color.a);
        Assert.True(Logged("[audio] Alarm"));
        Assert.True(Logged("[haptic] Warning"));
        Assert.NotEqual(Supernode.Settings.GetInstance().almostWhiteColor, Camera.main.backgroundColor);

        RunUntil(() => Level.isGameOver);
        Assert.Equal(0f, sink.sliderEnergyLeft.fillAmount);
        Run("wait 1");
        // One second after game over, time is slowed but not stopped. Five seconds later it is
        // stopped, every node is deleted and no edge is left.
        Assert.InRange(Time.timeScale, 0.01f, 0.99f);
        Run("wait 5");
        Assert.Equal(0f, Time.timeScale);
        Assert.All(All<Node>(), n => Assert.True(n.isDeleted));
        Assert.Empty(All<Edge>());
        Assert.True(Level.gameOverMenu.gameObject.activeSelf);
        // No charge reached a sink, so both scores read "0". The -1 default shows that BestScore
        // was actually written as 0.
        Assert.Equal(("0", "0"), (Menu.currentScore.text, Menu.bestScore.text));
        Assert.Equal(0, PlayerPrefs.GetInt("BestScore", -1));
        Assert.True(Logged("[audio] Game over"));

        // Once the game is over, Escape no longer opens the pause menu.
        Run("key Escape");
        Assert.False(Object.FindObjectOfType<PauseController>().pauseMenu.gameObject.activeSelf);
    }

    [Fact]
    public void TheGameOverMenuRestartsALevelThatEndsAgainAndGoesToTheMainMenu()
    {
        PlayUntilGameOver();
        var first = Level;
        Run("press Restart", "wait 2");
        Assert.True(first == null);
        Assert.Equal(1f, Time.timeScale);
        // The replacement level starts over with a single sink and normal time.
        Assert.False(Level.isGameOver);
        Assert.Single(All<SinkNode>());

        PlayUntilGameOver();
        Assert.True(Level.gameOverMenu.gameObject.activeSelf);
        Run("press Main menu", "wait 2");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheBestScoreIsKeptAcrossGamesAndRestarts()
    {
        FeedFirstSink();
        PlayUntilGameOver();
        // Feeding the first sink earns a positive score, and as the first game on this data it
        // also becomes the best.
        int best = int.Parse(Menu.currentScore.text);
        Assert.True(best > 0);
        Assert.Equal(best.ToString(), Menu.bestScore.text);

        Run("press Restart", "wait 2");
        PlayUntilGameOver();
        // The next unfed game scores 0 while the best keeps the earlier score.
        Assert.Equal(("0", best.ToString()), (Menu.currentScore.text, Menu.bestScore.text));

        // Launch starts a new Host on the same data folder, so reading BestScore there shows the
        // value was persisted and not only held in memory.
        Launch();
        Assert.Equal(best, PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void TheGameOverPostsTheScoreReportsAchievementsAndSavesAScreenshotToShare()
    {
        PlayUntilGameOver();
        Assert.True(Logged("[social] score 0 posted to YOUR_LEADERBOARD_ID"));
        // A score of 0 reports each score achievement at 0%, and with none reached the
        // achievements screen never opens.
        foreach (var goal in new[] { 50, 100, 200, 300 })
            Assert.True(Logged($"[social] achievement YOUR_ACHIEVEMENT_ID_SCORE_{goal} at 0%"));
        Assert.False(Logged("[social] achievements:"));

        var path = Object.FindObjectOfType<SharingController>().ScreenshotPath();
        Assert.True(File.Exists(path));
        Run("press Share");
        // The share line must begin with the saved screenshot's path followed by a space.
        Assert.Contains(Host.Log, line => line.StartsWith("[share] " + path + " "));

        Run("press Leaderboards");
        Assert.Equal("[social] leaderboard YOUR_LEADERBOARD_ID: best 0", Host.Log.Last());
    }

    [Fact]
    public void ReachedAchievementsOpenTheAchievementsScreenOnceEach()
    {
        // Score 150 reaches the 100 goal and reports partial progress on the others: 150/200 gives
        // 75% and 150/300 gives 50%. Both 50 and 100 are reached, and the screen opens once for
        // each, which makes two lines.
        GameEvents.Dispatch(GameEvents.OnGameOverCompleted, 150);
        Assert.True(Logged("[social] achievement YOUR_ACHIEVEMENT_ID_SCORE_100 at 100%"));
        Assert.True(Logged("[social] achievement YOUR_ACHIEVEMENT_ID_SCORE_200 at 75%"));
        Assert.True(Logged("[social] achievement YOUR_ACHIEVEMENT_ID_SCORE_300 at 50%"));
        Assert.Equal(2, Count("[social] achievements:"));
    }

    [Fact]
    public void EventsReachTheAnalyticsServiceAndGoogleAnalytics()
    {
        // The level started by the constructor has already sent the game-start event to both
        // services.
        Assert.True(Logged("[analytics] game_start"));
        Assert.True(Logged("[ga] Custom / Event / GameplayStart / 1"));
        Run("press Pause", "press Resume");
        Assert.True(Logged("[analytics] screen_visit screen_name=Pause"));
        PlayUntilGameOver();
        Assert.True(Logged("[analytics] gameOver score=0"));
        Assert.True(Logged("[ga] Gameplay / Game Over / Score / 0"));
        Assert.True(Logged("[ga] Gameplay / Achievement / YOUR_ACHIEVEMENT_ID_SCORE_50 / 1"));
    }
}
