// Stands in for the Google Play Games plug-in: sign-in always succeeds; leaderboards and achievements are kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Sign-in never prompts or fails here, scores and achievement percentages keep only their
    /// highest value in memory, and the Show…UI calls print them instead of opening the Google Play
    /// Games screens.
    /// </summary>
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        private bool signedIn;

        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled { get; set; }
        internal static void Reset() => Instance = null;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this the platform that Social goes to.</summary>
        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;
        public bool authenticated => signedIn;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            EngineHost.Log("[social] signed in");
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn)
            {
                bestScores[board] = Math.Max(score, bestScores.GetValueOrDefault(board));
                EngineHost.Log($"[social] score {score} posted to {board}");
            }
            callback(signedIn);
        }

        public void ReportProgress(string achievementID, double percent, Action<bool> callback)
        {
            if (signedIn)
            {
                progress[achievementID] = Math.Max(percent, progress.GetValueOrDefault(achievementID));
                EngineHost.Log($"[social] achievement {achievementID} at {percent}%");
            }
            callback(signedIn);
        }

        public void ShowAchievementsUI() =>
            EngineHost.Log("[social] achievements:" + string.Concat(progress.Select(p => $" {p.Key} {p.Value}%")));

        public void ShowLeaderboardUI() =>
            EngineHost.Log("[social] leaderboards:" + string.Concat(bestScores.Select(p => $" {p.Key} best {p.Value}")));

        public void ShowLeaderboardUI(string leaderboardId) =>
            EngineHost.Log($"[social] leaderboard {leaderboardId}: best {bestScores.GetValueOrDefault(leaderboardId)}");
    }
}
