// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (platform leaderboards, not available here).
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's TimeScope also has Today, and its values are in a different order.
    /// </summary>
    public enum TimeScope
    {
        AllTime,
        Week
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface IScore
    {
        string formattedValue { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        TimeScope timeScope { get; set; }
        IScore[] scores { get; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }
}
