// Stand-in for Unity's Social API (platform sign-in and leaderboards, an outside service that cannot be had here): nobody is ever signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// The user is never authenticated, and there is no Authenticate method as Unity's
        /// ILocalUser has, so nothing can sign in.
        /// </summary>
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: nobody is signed in, score " + score + " for " + board + " not reported");
            if (callback != null)
            {
                callback(false);
            }
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social: nobody is signed in, no leaderboard to show");
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore[] scores { get; } = new IScore[0];
            public IScore localUserScore
            {
                get { return null; }
            }

            public void LoadScores(Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}
