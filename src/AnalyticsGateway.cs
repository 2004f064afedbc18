/*
 * Sends gameplay, tutorial, screen and achievement events to Unity Analytics and, when the scene
 * has one, to a GoogleAnalyticsV4 object. The component subscribes to OnGameOverRegistered for
 * game-over reporting. Every other method is static and shares the one static tracker reference
 * found in Start. Static calls made before any instance has run Start reach Unity Analytics only.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsGateway : MonoBehaviour
{
    /// <summary>
    /// Static so the static reporters can reach it; null until Start finds one, and null for good
    /// if the scene has none, which is why each Google call is guarded.
    /// </summary>
    [CanBeNull] private static GoogleAnalyticsV4 _googleAnalytics;
    
    #region Event Handling

    private void OnEnable()
    {
        GameEvents.OnGameOverRegistered += HandleGameOverRegistered;
    }

    private void OnDisable()
    {
        GameEvents.OnGameOverRegistered -= HandleGameOverRegistered;
    }

    #endregion
    
    #region Life-Cycle

    private void Start()
    {
        // Looked up once; a tracker added to the scene later is not picked up.
        _googleAnalytics = FindObjectOfType<GoogleAnalyticsV4>();
    }
    
    #endregion
    
    #region Game Over
    
    private void HandleGameOverRegistered(int score)
    {
        var args = new System.Collections.Generic.Dictionary<string, object>
        {
            {"score", score},
        };
        
        // Game over is sent to Unity Analytics twice, as a custom "gameOver" event and as the
        // standard GameOver event, both carrying the same score argument.
        Analytics.CustomEvent("gameOver", args);
        AnalyticsEvent.GameOver(null, args);

        if (_googleAnalytics != null)
        {
            // The score goes in as the event value, with "Score" as the label.
            _googleAnalytics.LogEvent("Gameplay", "Game Over", "Score", score);
        }
    }
    
    #endregion
    
    #region Achievements

    /// <summary>
    /// Called by AchievementManager for each of its thresholds on every report, so these events
    /// count reports, not unlocks.
    /// </summary>
    internal static void ReportAchievement(string name)
    {
        Analytics.CustomEvent(name);

        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Gameplay", "Achievement", name, 1);
        }
    }
    
    #endregion

    #region Custom Event Logging
    
    /// <summary>
    /// Reports a custom event
    /// </summary>
    /// <param name="name"></param>
    public static void ReportEvent(string name)
    {
        Analytics.CustomEvent(name);
        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Custom", "Event", name, 1);
        }
    }
    
    /// <summary>
    /// Reports the player's first interaction
    /// </summary>
    /// <param name="actionId"></param>
    public static void FirstInteraction(string actionId)
    {
        // Only the Google event is named "FirstInteraction"; the actionId goes to Unity Analytics
        // alone.
        AnalyticsEvent.FirstInteraction(actionId, null);
        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Custom", "Event", "FirstInteraction", 1);
        }
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// Reports tutorial was started
    /// </summary>
    public static void TutorialStart()
    {
        AnalyticsEvent.TutorialStart(null, null);
        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Custom", "Tutorial", "Start", 1);
        }
    }

    /// <summary>
    /// Reports a tutorial step
    /// </summary>
    /// <param name="actionId"></param>
    public static void TutorialStep(int actionId)
    {
        // Unlike the other tutorial calls, steps go only to Unity Analytics.
        AnalyticsEvent.TutorialStep(actionId, null, null);
    }

    /// <summary>
    /// Reports tutorial was successfully completed
    /// </summary>
    public static void TutorialComplete()
    {
        AnalyticsEvent.TutorialComplete(null, null);
        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Custom", "Tutorial", "Complete", 1);
        }
    }

    /// <summary>
    /// Reports tutorial was skipped
    /// </summary>
    public static void TutorialSkip()
    {
        AnalyticsEvent.TutorialSkip(null, null);
        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Custom", "Tutorial", "Skip", 1);
        }
    }

    #endregion

    #region Gameplay

    /// <summary>
    /// Reports gameplay was started
    /// </summary>
    public static void GameplayStart()
    {
        AnalyticsEvent.GameStart(null);
        if (_googleAnalytics != null)
        {
            _googleAnalytics.LogEvent("Custom", "Event", "GameplayStart", 1);
        }
    }

    #endregion

    #region UI Screens
    
    /// <summary>
    /// Reports the game was paused
    /// </summary>
    public static void Pause()
    {
        // Pause and Unpause are recorded as screen visits with no arguments and are not mirrored
        // to Google.
        AnalyticsEvent.ScreenVisit("Pause", null);
    }

    /// <summary>
    /// Reports the game was unpaused
    /// </summary>
    public static void Unpause()
    {
        AnalyticsEvent.ScreenVisit("Unpause", null);
    }

    /// <summary>
    /// Reports a restart from a screen
    /// </summary>
    /// <param name="fromScreen"></param>
    public static void Restart(string fromScreen)
    {
        // E.g. Restart("GameOver") sends screen visit "Restart" with from_screen "GameOver", and
        // Google category "ScreenVisit", action "Restart", label "GameOver".
        VisitScreen("Restart", fromScreen);
    }

    /// <summary>
    /// Reports visitation to a screen
    /// </summary>
    public static void VisitScreen(string screenId, string fromScreen)
    {
        var args = new System.Collections.Generic.Dictionary<string, object>
        {
            {"from_screen", fromScreen},
        };
        
        AnalyticsEvent.ScreenVisit(screenId, args);
        
        if (_googleAnalytics != null)
        {
            // The Google action is the screen and the label is where the visit came from.
            _googleAnalytics.LogEvent("ScreenVisit", screenId, fromScreen, 1);
        }
    }

    #endregion
}
