using System.Collections;
using System.Linq;
using System.Threading;
using AdMediator;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdTests
    {
        /// <summary>
        /// A substring match on the whole scene dump, so a name inside a longer one also matches.
        /// </summary>
        static bool Shown(string name) { return Play.Run("show").Contains(name); }

        static void SolveLevel()
        {
            // Indexing by the solved count plays the first unsolved level.
            foreach (string word in Play.Levels()[PlayerManager.Instance.SolvedLevels]) Play.Trace(word);
            Play.Run("wait 1.6");
        }

        [Fact]
        public void BannerShowsOnceLoadedAndHidesAndShowsOnRequest()
        {
            Play.BootToMain();
            Assert.True(Shown("AdMob banner"));
            Play.Run("wait 2");
            // Once AdMob has a banner, the house banner must not show.
            Assert.False(Shown("AdMediatorBannerAd"));
            Play.Run("press GameSettings.HideBanner");
            Assert.False(Shown("AdMob banner"));
            Play.Run("press GameSettings.ShowBanner");
            Assert.True(Shown("AdMob banner"));
        }

        [Fact]
        public void InterstitialAfterASolvedLevelMutesTheGameUntilClosedAndLoadsAgain()
        {
            Play.StartPlaying();
            SolveLevel();
            Assert.True(Shown("AdMob interstitial"));
            // The game stays muted only while the interstitial is open.
            Assert.Equal(0, MusicManager.GetVolume());
            Play.Run("press AdScreen.Close", "wait 0.1");
            Assert.False(Shown("AdMob interstitial"));
            Assert.Equal(1, MusicManager.GetVolume());
            Assert.True(Mediator.IsLoaded("game_full"));
            Play.Run("wait 1");
            SolveLevel();
            Assert.True(Shown("AdMob interstitial"));
        }

        [Fact]
        public void CoroutinesAskedForByAdCallbacksOnOtherThreadsAllRun()
        {
            Play.BootToMain();
            int ran = 0;
            IEnumerator Count() { ran++; yield break; }
            var threads = Enumerable.Range(0, 8).Select(_ => new Thread(() =>
            {
                // ran is bumped without a lock, so the exact count of 8 × 20000 = 160000 also
                // needs every coroutine run on one thread.
                for (int i = 0; i < 20000; i++) CoroutineCreator.MakeCoroutine(Count());
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Play.Run("wait 0.1");
            Assert.Equal(160000, ran);
        }

        [Fact]
        public void FreeCoinsRewardTwentyFiveOnceTheVideoHasPlayed()
        {
            Play.BootToMain();
            Play.Run("wait 1.1", "press WordPurchaseDialog.Show", "wait 0.1");
            Assert.True(Shown("freecoinsButton"));
            // Closing at 2 s pays nothing and at 6 s pays 25, so the reward waits for the video's
            // end.
            Play.Run("press WordPurchaseDialog.FreeCoins", "wait 2", "press AdScreen.Close");
            Assert.Equal(0, PlayerManager.Instance.Coins);
            Play.Run("press WordPurchaseDialog.FreeCoins", "wait 6", "press AdScreen.Close");
            Assert.Equal(25, PlayerManager.Instance.Coins);
        }

        [Fact]
        public void FreeCoinsButtonIsHiddenAndTheHouseBannerShowsWhenAdMobLoadsNothing()
        {
            Play.Boot();
            // Static, so the finally resets it; otherwise later tests would see every load fail.
            MobileAds.LoadFails = true;
            try
            {
                Play.Run("wait 3.1", "wait 1.1", "press WordPurchaseDialog.Show", "wait 0.1");
                Assert.False(Shown("freecoinsButton"));
                Assert.False(Shown("AdMob banner"));
                Assert.True(Shown("AdMediatorBannerAd"));
            }
            finally { MobileAds.LoadFails = false; }
        }

        [Fact]
        public void ARewardForAnotherViewPaysNoCoins()
        {
            Play.BootToMain();
            Play.Run("wait 1.1");
            // Show succeeds, yet the reward names another view, so no coins are paid.
            Assert.True(Mediator.Show("game_reward", "other_view"));
            Play.Run("wait 6", "press AdScreen.Close");
            Assert.Equal(0, PlayerManager.Instance.Coins);
        }

        [Fact]
        public void HouseInterstitialShowsAndItsClickOpensThePromotedApp()
        {
            Play.Boot();
            Resources.Load<MediatorSettings>("MediatorSettings").ViewMode = ViewMode.HouseAdsOnly;
            Play.Run("wait 3.1", "wait 1.1");
            PlayerManager.Instance.SolvedLevels = 0;
            Play.Run("press WordMainDialog.PlayGame", "wait 0.5");
            Assert.False(Shown("AdMob banner"));
            Assert.True(Shown("AdMediatorBannerAd"));
            SolveLevel();
            Assert.True(Shown("AdMediatorInterstitialAdView(Clone)"));
            Play.Run("press AdMediatorInterstitialAdView.Clicked");
            Assert.Equal("market://details?id=com.example.wordsearch", Application.openedUrls.Last());
            Play.Run("press AdMediatorInterstitialAdView.Close", "wait 0.1");
            Assert.False(Shown("AdMediatorInterstitialAdView(Clone)"));
        }

        [Fact]
        public void RemovedAdTypesAreRefusedAtShowTimeAndAfterARestart()
        {
            string data = Play.BootToMain();
            Mediator.RemoveAdType(AdType.Banner | AdType.Interstitial);
            Assert.False(Shown("AdMob banner"));
            Assert.False(Mediator.Show("game_full"));
            // The restart with the same data must keep the removal, while rewarded ads stay.
            Play.BootToMain(data);
            Play.Run("wait 2");
            Assert.False(Shown("AdMob banner"));
            Assert.True(GameSettings.IsAdsRemoved());
            Assert.True(Mediator.IsLoaded("game_reward"));
        }
    }
}
