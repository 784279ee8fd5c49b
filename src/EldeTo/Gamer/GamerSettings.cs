using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo.Gamer
{
    public enum GamerServiceType
    {
        GooglePlayGames,
        GameCenter
    }

    public enum ScoreSubmit
    {
        Always,
        Better
    }

    public enum ScoreSortOrder
    {
        HighToLow,
        LowToHigh
    }

    public enum AchievementSubmit
    {
        Everytime,
        Complete
    }

    public enum AchievementSubmissionType
    {
        None,
        DaysPlayed,
        GameStarts,
        TimePlayed
    }

    /// <summary>
    /// The id a leaderboard or achievement has on one gamer service.
    /// </summary>
    [Serializable]
    public class GamerServiceData
    {
        public GamerServiceType Service;
        public string Id;
    }

    /// <summary>
    /// A leaderboard or achievement: its id in the game and its ids on the gamer services.
    /// </summary>
    [Serializable]
    public class GamerEntry
    {
        public string Id;
        public List<GamerServiceData> Services = new List<GamerServiceData>();

        public GamerServiceData GetServiceData(GamerServiceType service)
        {
            return Services.Find(s => s.Service == service);
        }
    }

    [Serializable]
    public class GamerLeaderboard : GamerEntry
    {
        public bool Clamp;
        public float MinValue;
        public float MaxValue;
        public int Decimals;
        public ScoreSubmit Submit;
        public ScoreSortOrder SortOrder;

        /// <summary>
        /// The best score sent; kept under Id, in the leaderboard's fixed-point form, for the
        /// better-only rule.
        /// </summary>
        public float Value
        {
            set { PlayerPrefs.SetInt(Id, (int)Math.Round(value * Math.Pow(10, Decimals))); }
        }
    }

    [Serializable]
    public class GamerAchievement : GamerEntry
    {
        public float MinValue;
        public float MaxValue;
        public AchievementSubmit Submit;
        public AchievementSubmissionType SubmissionType;

        /// <summary>
        /// The last value and percentage the service confirmed, kept across runs.
        /// </summary>
        public float Value
        {
            get { return PlayerPrefs.GetFloat("GamerAchievement." + Id + ".Value", 0); }
            set { PlayerPrefs.SetFloat("GamerAchievement." + Id + ".Value", value); }
        }

        public float Percentage
        {
            get { return PlayerPrefs.GetFloat("GamerAchievement." + Id + ".Percentage", 0); }
            set { PlayerPrefs.SetFloat("GamerAchievement." + Id + ".Percentage", value); }
        }
    }

    /// <summary>
    /// The game's leaderboards and achievements with their ids on each gamer service
    /// (Resources/GamerSettings).
    /// </summary>
    public class GamerSettings : ScriptableObject
    {
        public GamerServiceType ActiveService;
        public bool ShowNotifications;
        public bool UseCustomLeaderboardUI;
        public bool UseCustomAchievementUI;
        public List<GamerLeaderboard> Leaderboards = new List<GamerLeaderboard>();
        public List<GamerAchievement> Achievements = new List<GamerAchievement>();

        public static GamerSettings Settings
        {
            get { return Resources.Load<GamerSettings>("GamerSettings"); }
        }

        public GamerLeaderboard GetLeaderboard(string id)
        {
            return Leaderboards.Find(l => l.Id == id);
        }

        public GamerAchievement GetAchievement(string id)
        {
            return Achievements.Find(a => a.Id == id);
        }

        public GamerAchievement FindWithServiceId(string serviceId)
        {
            return Achievements.Find(a => a.GetServiceData(ActiveService) != null && a.GetServiceData(ActiveService).Id == serviceId);
        }
    }
}
