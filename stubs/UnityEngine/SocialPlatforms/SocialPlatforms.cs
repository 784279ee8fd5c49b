// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the device's
// own platform (Game Center's part) with one local player whom sign-in signs in. Score and
// achievement reports are recorded; the platform's UIs print that they opened.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface IAchievement
    {
        string id { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The platform of the device: one local player, and the reports it was sent.</summary>
    public class Local : ISocialPlatform
    {
        protected class Player : ILocalUser
        {
            public string userName { get { return "Player"; } }
            public string id { get { return "local-player"; } }
            public bool authenticated { get; set; }
            public Texture2D image { get { return authenticated ? new Texture2D(96, 96) : null; } }
            public void Authenticate(Action<bool, string> callback) { authenticated = true; callback(true, null); }
        }

        protected readonly Player player = new Player();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public ILocalUser localUser { get { return player; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // Each board keeps only the latest score reported, even a lower one. The score is
            // recorded even when the player is not signed in, and the callback then gets false.
            scores[board] = score;
            callback(player.authenticated);
        }

        public void ReportProgress(string achievementID, double percent, Action<bool> callback)
        {
            progress[achievementID] = percent;
            callback(player.authenticated);
        }

        public void ShowAchievementsUI() { Console.WriteLine(GetType().Name + ": achievements UI opened"); }
        public void ShowLeaderboardUI() { Console.WriteLine(GetType().Name + ": leaderboard UI opened"); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        static Social() { StandIn.Player.Restarted += () => Active = new Local(); }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
