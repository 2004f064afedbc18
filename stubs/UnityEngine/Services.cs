// Stands in for the engine's services: Analytics, RemoteSettings, Social (with its platform interfaces) and the PostProcessing profile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    /// <summary>Every event is logged as "[analytics] name key=value ...".</summary>
    public static class Analytics
    {
        /// <summary>
        /// Nothing is sent anywhere and no result comes back: the engine's CustomEvent and the
        /// AnalyticsEvent helpers return an AnalyticsResult, which here is void.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) =>
            EngineHost.Log("[analytics] " + customEventName +
                           string.Concat((eventData ?? new Dictionary<string, object>()).Select(p => $" {p.Key}={p.Value}")));
    }

    public static class AnalyticsEvent
    {
        private static void Send(string name, IDictionary<string, object> data, params (string key, object value)[] fields)
        {
            var all = new Dictionary<string, object>();
            foreach (var (key, value) in fields) if (value != null) all[key] = value;
            foreach (var p in data ?? new Dictionary<string, object>()) all[p.Key] = p.Value;
            Analytics.CustomEvent(name, all);
        }

        public static void GameStart(IDictionary<string, object> eventData = null) => Send("game_start", eventData);
        public static void GameOver(object levelIndexOrName = null, IDictionary<string, object> eventData = null) =>
            Send("game_over", eventData, ("level", levelIndexOrName));
        public static void FirstInteraction(string actionId = null, IDictionary<string, object> eventData = null) =>
            Send("first_interaction", eventData, ("action_id", actionId));
        public static void ScreenVisit(string screenName, IDictionary<string, object> eventData = null) =>
            Send("screen_visit", eventData, ("screen_name", screenName));
        public static void TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_start", eventData, ("tutorial_id", tutorialId));
        public static void TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_step", eventData, ("step_index", stepIndex), ("tutorial_id", tutorialId));
        public static void TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_complete", eventData, ("tutorial_id", tutorialId));
        public static void TutorialSkip(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_skip", eventData, ("tutorial_id", tutorialId));
    }
}

namespace UnityEngine
{
    /// <summary>Reads key=value lines from remote-settings.txt in persistentDataPath; the engine raises Updated
    /// once after each scene's first frame.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        private static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Reset() => Updated = null;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            values.TryGetValue(key, out var s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;

        internal static void Raise()
        {
            var path = Path.Combine(Application.persistentDataPath, "remote-settings.txt");
            // Lines without '=' are dropped and a repeated key keeps its last value; a missing
            // file empties every value, so GetFloat then gives each caller its default.
            values = File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).Where(p => p.Length == 2)
                    .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.Last()[1].Trim())
                : new Dictionary<string, string>();
            foreach (var handler in Updated?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { ((UpdatedEventHandler)handler)(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>Goes to the active platform; until one is activated every request fails.</summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new NoPlatform();
        internal static void Reset() => Active = new NoPlatform();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

        private class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback(false);
            public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
            public void ShowAchievementsUI() { }
            public void ShowLeaderboardUI() { }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>The game only names this namespace.</summary>
    public static class GameCenterPlatform { }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    /// <summary>An asset shared by reference.</summary>
    public class PostProcessingProfile : Object
    {
        public BloomModel bloom = new BloomModel();
    }

    public class BloomModel
    {
        public Settings settings { get; set; }

        public struct Settings
        {
            public BloomSettings bloom;
        }

        public struct BloomSettings
        {
            public float intensity;
        }
    }
}
