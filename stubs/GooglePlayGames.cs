// Stand-in for the Google Play Games plug-in (a sign-in service): one local player who is always
// signed in. Achievements and scores are kept in memory for the run and printed on request.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public bool authenticated;
        /// <summary>
        /// Unlocked achievement ids, and the best score on each leaderboard.
        /// </summary>
        public readonly HashSet<string> achievements = new HashSet<string>();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static void Activate() { Social.Active = Instance; }

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (progress >= 100) achievements.Add(achievementID);
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
            callback(true);
        }

        public void ShowLeaderboardUI() { Console.WriteLine("[leaderboard] " + string.Join(", ", scores.Select(s => s.Key + ": best " + s.Value))); }

        public void ShowAchievementsUI() { Console.WriteLine("[achievements] " + string.Join(", ", achievements)); }
    }
}

// Named by the scripts' using directive; nothing in it is called.
namespace GooglePlayGames.BasicApi
{
}
