/*
 * Declares the gamer service on top of login. It offers play statistics, renaming, the native
 * leaderboard and achievement screens, start and stop of play time, and score and progress reports
 * that answer through callbacks.
 */
using System;

namespace EldeTo.Gamer
{
    /// <summary>
    /// Leaderboards, achievements and play statistics of the signed-in gamer.
    /// </summary>
    public interface IGamerService : IBaseService, ILoginService
    {
        /// <summary>
        /// These match the DaysPlayed, GameStarts and TimePlayed choices of
        /// AchievementSubmissionType.
        /// </summary>
        int DaysPlayed { get; }
        int TimePlayed { get; }
        int GameStarts { get; }
        void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback);
        void OpenAchievementUI();
        void OpenLeaderboardUI();
        /// <summary>
        /// PlayGame and StopGame bracket the time a level is played. WordSnackGameManager calls
        /// them at level start, on pause and resume, and at level end.
        /// </summary>
        void PlayGame();
        void StopGame();
        void ReportProgress(string achievementId, float value, Action<bool> callback);
        void ReportScore(string leaderboardId, double score, Action<bool> callback);
    }
}
