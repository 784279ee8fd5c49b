/*
 * Each static call forwards to Current, the IGamerService that BaseService has selected. Current
 * is checked for null first, so a call made before any gamer service is selected does nothing and
 * raises no error.
 */
namespace EldeTo.Gamer
{
    /// <summary>
    /// Static front for the selected gamer service; without one the calls do nothing.
    /// </summary>
    public class GamerService : BaseService<IGamerService>
    {
        public static void OpenLeaderboardUI()
        {
            if (Current != null)
                Current.OpenLeaderboardUI();
        }

        public static void OpenAchievementUI()
        {
            if (Current != null)
                Current.OpenAchievementUI();
        }

        /// <summary>
        /// The score goes on with a null callback, so a caller of this front cannot learn whether
        /// the service took it.
        /// </summary>
        public static void ReportScore(string leaderboardId, double score)
        {
            if (Current != null)
                Current.ReportScore(leaderboardId, score, null);
        }

        public static void PlayGame()
        {
            if (Current != null)
                Current.PlayGame();
        }

        public static void StopGame()
        {
            if (Current != null)
                Current.StopGame();
        }
    }
}
