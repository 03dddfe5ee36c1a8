// Stands in for UnityEngine.Social and UnityEngine.SocialPlatforms: no social platform, so nothing authenticates and every call reports failure.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Authentication and reports always fail, where Unity's Editor-local platform authenticates
    /// and reports success.
    /// </summary>
    public interface IAchievement { string id { get; } }

    public interface IScore { long value { get; } }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class NoUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
            public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
        }

        public static ILocalUser localUser { get; } = new NoUser();
        public static void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(new IScore[0]); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public static void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }
    }
}
