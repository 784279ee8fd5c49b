/*
 * Exercises the gamer, social, promotion and economy services against Unity's local social
 * platform, which keeps what was sent in its scores and progress dictionaries. Score and
 * achievement names are sent under platform ids with a "CgkI_" prefix. Reports answer through a
 * callback with true or false, which the tests catch in a nullable bool that is reset between
 * calls.
 */
using System;
using System.IO;
using System.Linq;
using EldeTo;
using EldeTo.Economy;
using EldeTo.Gamer;
using EldeTo.Promotion;
using EldeTo.Services;
using EldeTo.Social;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
    public class GamerTests
    {
        /// <summary>
        /// Reading the platform's recorded scores and progress needs the local platform to be the
        /// active one.
        /// </summary>
        static Local Platform { get { return (Local)UnityEngine.Social.Active; } }

        static IGamerService Gamer { get { return GamerService.Current; } }

        /// <summary>
        /// Boots a fresh or given data folder, then waits 1.1 seconds past the main scene so the
        /// automatic login has finished before the checks.
        /// </summary>
        static void BootLoggedIn(string data = null)
        {
            Play.BootToMain(data);
            Play.Run("wait 1.1");
        }

        [Fact]
        public void OptionsButtonsOpenTheGamerServiceUIs()
        {
            BootLoggedIn();
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            // Console output is captured only around the presses and restored in finally, so a
            // failing press cannot leave later tests writing into this buffer.
            Console.SetOut(console);
            try { Play.Run("press WordMainDialog.PlayGame", "press OptionsDialog.Show", "press OptionsDialog.ShowLeaderboard", "press OptionsDialog.ShowAchievements"); }
            finally { Console.SetOut(previous); }
            Assert.Contains("PlayGamesPlatform: leaderboard UI opened", console.ToString());
            Assert.Contains("PlayGamesPlatform: achievements UI opened", console.ToString());
        }

        [Fact]
        public void ScoresAreClampedAndSentOnlyWhenBetter()
        {
            BootLoggedIn();
            bool? sent = null;
            // 12 is sent. 5 is below the stored best, so it is refused with false. 1e9 is clamped
            // to 100000 before it is sent.
            Gamer.ReportScore("levels", 12, ok => sent = ok);
            Assert.True(sent);
            Assert.Equal(12, Platform.scores["CgkI_levels"]);
            sent = null;
            Gamer.ReportScore("levels", 5, ok => sent = ok);
            Assert.False(sent);
            Assert.Equal(12, Platform.scores["CgkI_levels"]);
            Gamer.ReportScore("levels", 1e9, ok => sent = ok);
            Assert.Equal(100000, Platform.scores["CgkI_levels"]);
        }

        [Fact]
        public void AchievementsSendTheirPercentAndCompleteOnesOnlyAtTheEnd()
        {
            BootLoggedIn();
            // 3.5 days is sent as 50 percent, which puts the goal at 7 days: 3.5 / 7 * 100 = 50.
            Gamer.ReportProgress("days_played", 3.5f, null);
            Assert.Equal(50, Platform.progress["CgkI_days"]);
            bool? sent = null;
            // A partial count of 5 starts is not sent and answers false. 10 starts sends 100
            // percent.
            Gamer.ReportProgress("game_starts", 5, ok => sent = ok);
            Assert.False(sent);
            Assert.False(Platform.progress.ContainsKey("CgkI_starts"));
            Gamer.ReportProgress("game_starts", 10, null);
            Assert.Equal(100, Platform.progress["CgkI_starts"]);
        }

        [Fact]
        public void PlayedLevelsCountStartsDaysAndTimeAcrossRunsAndSolvedOnesReachTheLeaderboard()
        {
            string data = Play.BootToMain();
            // The first run plays 31 seconds and pauses, which counts one day played: 100 / 7
            // percent of the days goal.
            Play.Run("press WordMainDialog.PlayGame", "wait 31", "pause");
            Assert.Equal(100 / 7f, (float)Platform.progress["CgkI_days"], 3);
            Play.BootToMain(data);
            // The second run adds 31 more seconds and a solved level. The test expects 2 starts,
            // still 1 day, time near 60 seconds, and the time goal sent as TimePlayed / 36
            // percent.
            Play.Run("press WordMainDialog.PlayGame", "wait 31");
            foreach (string word in Play.Levels()[0]) Play.Trace(word);
            Assert.Equal(1, Platform.scores["CgkI_levels"]);
            Assert.Equal(2, Gamer.GameStarts);
            Assert.Equal(1, Gamer.DaysPlayed);
            Assert.InRange(Gamer.TimePlayed, 58, 62);
            Assert.False(Platform.progress.ContainsKey("CgkI_days"));
            Assert.Equal(Gamer.TimePlayed / 36f, (float)Platform.progress["CgkI_time"], 3);
        }

        [Fact]
        public void SocialLoginGivesAProfileAndLogsOutAndOtherServicesAnswerTheirWay()
        {
            BootLoggedIn();
            Assert.True(SocialService.IsLoggedIn);
            Assert.Equal("local-player", SocialService.Profile.UserId);
            Assert.Equal("Player", UserProfile.Get("local-player").Name);
            // After logout, both score and progress reports answer false instead of reaching the
            // platform.
            SocialService.Logout();
            Assert.False(UnityEngine.Social.localUser.authenticated);
            Assert.False(SocialService.IsLoggedIn);
            bool? sent = null;
            Gamer.ReportScore("levels", 12, ok => sent = ok);
            Assert.False(sent);
            sent = null;
            Gamer.ReportProgress("game_starts", 10, ok => sent = ok);
            Assert.False(sent);

            var localGamer = UnityEngine.Object.FindObjectOfType<LocalGamerService>();
            // With LoginResponse false, the login fails with ServiceNotReady by 15.1 seconds. With
            // true, it completes at once without any wait.
            localGamer.LoginResponse = false;
            ServiceError failed = null;
            localGamer.Login(r => { }, e => failed = e);
            Play.Run("wait 15.1");
            Assert.Equal(ServiceErrorCode.ServiceNotReady, failed.ErrorCode);
            localGamer.LoginResponse = true;
            localGamer.Login(r => { }, e => failed = e);
            Assert.True(localGamer.IsLoggedIn);

            // The auto service opens a login panel instead of logging in, the Twitter service
            // refuses invites as unsupported, and the Facebook helper opens the page for the given
            // name.
            UnityEngine.Object.FindObjectOfType<LocalAutoService>().Login(null, null);
            Assert.Contains("GSLoginPanel(Clone)", Play.Run("show"));
            ServiceError error = null;
            UnityEngine.Object.FindObjectOfType<TwitterService>().Invite(null, null, e => error = e);
            Assert.Equal("Feature not supported.", error.ErrorMessage);
            FacebookSimple.OpenFacebookPage("wordgame");
            Assert.Equal("https://www.facebook.com/wordgame", Application.openedUrls.Last());
        }

        [Fact]
        public void PromotionFeedListsTheStoresItemsAndItsRewardPaysOnce()
        {
            BootLoggedIn();
            PromotionResult loaded = null;
            // The Google Play feed must load two promotions, exactly one of them a reward.
            PromotionService.LoadPromotions(SoftwareStore.GooglePlay, r => loaded = r, e => Assert.Fail(e.ErrorMessage));
            Play.Run("wait 0.1");
            Assert.NotNull(loaded);
            Assert.Equal(2, PromotionService.Count);
            PromotionItem reward = PromotionService.GetPromotionItems(PromotionItemType.Reward).Single();
            // Claiming alone pays nothing. Once the reward's install id is among the installed
            // packages, two checks must pay 100 coins once and show the Download Reward dialog.
            PromotionService.ClaimReward(reward);
            EconomyService.CheckRewardStates();
            Assert.Equal(0, PlayerManager.Instance.Coins);
            AndroidJavaObject.InstalledPackages.Add(reward.InstallId);
            // The installed list is cleared in finally, so the added install id cannot reach later
            // tests.
            try
            {
                EconomyService.CheckRewardStates();
                EconomyService.CheckRewardStates();
            }
            finally { AndroidJavaObject.InstalledPackages.Clear(); }
            Assert.Equal(100, PlayerManager.Instance.Coins);
            Assert.Contains("title (540, 960) \"Download Reward\"", Play.Run("show"));
            // The Apple feed gives a single promotion whose install id is a URL scheme.
            PromotionService.LoadPromotions(SoftwareStore.AppleStore, r => loaded = r, e => Assert.Fail(e.ErrorMessage));
            Play.Run("wait 0.1");
            Assert.Equal("wordsearch://", loaded.promos.Single().InstallId);
        }
    }
}
