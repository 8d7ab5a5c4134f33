// Stand-in for Unity's Social API (Google Play Games sign-in, achievements and leaderboards) on a machine without a Google account.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Whether sign-in can succeed; false on this machine unless a test turns it on.</summary>
        public static bool signInAvailable;
        public static readonly List<(string id, double progress)> reportedProgress = new List<(string, double)>();
        public static readonly List<(long score, string board)> reportedScores = new List<(long, string)>();
        public static int leaderboardShown, achievementsShown;
        static LocalUser user = new LocalUser();
        public static ILocalUser localUser => user;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Achievement progress: " + achievementID + " " + progress);
            reportedProgress.Add((achievementID, progress));
            // Reports success whether or not the user signed in, rather than leaving the outcome
            // to the active social platform.
            Engine.Safe(() => callback?.Invoke(true));
        }
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Score reported: " + score + " to " + board);
            reportedScores.Add((score, board));
            Engine.Safe(() => callback?.Invoke(true));
        }
        public static void ShowLeaderboardUI() { Debug.Log("Leaderboard shown"); leaderboardShown++; }
        public static void ShowAchievementsUI() { Debug.Log("Achievements shown"); achievementsShown++; }

        internal static void ResetState()
        {
            signInAvailable = false;
            reportedProgress.Clear();
            reportedScores.Clear();
            leaderboardShown = achievementsShown = 0;
            user = new LocalUser();
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                // The result comes only from the signInAvailable flag, whereas Unity signs in
                // through the active social platform.
                authenticated = signInAvailable;
                Debug.Log(authenticated ? "Signed in to Google Play Games" : "Sign-in failed: no Google account on this machine");
                Engine.Safe(() => callback?.Invoke(authenticated));
            }
        }
    }
}
