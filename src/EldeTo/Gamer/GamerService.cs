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
    }
}
