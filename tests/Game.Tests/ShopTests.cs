/*
 * Exercises the shop and purchases through Play script commands and the UnityPurchasing.Answer
 * switch. That switch picks how the next purchase ends: setting it to null completes it, and
 * UserCancelled fails it without a message. Each test then checks the coin count, the ad-removal
 * flag, the CloudStore counters and what the "show" command prints, often after a reboot on the
 * same data folder.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using EldeTo.Cloud;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Boots fresh data, waits 1.1 s before pressing play, and returns the printed scene with
        /// the shop open.
        /// </summary>
        static string OpenShop()
        {
            Play.BootToMain();
            return Play.Run("wait 1.1", "press WordMainDialog.PlayGame", "press WordPurchaseDialog.Show", "wait 0.1", "show");
        }

        /// <summary>
        /// Calls Purchase on the item whose ItemId matches instead of pressing a button; First
        /// throws if no item matches. The 0.1 s wait lets the purchase result be applied.
        /// </summary>
        static void Buy(string item)
        {
            Object.FindObjectsOfType<WordPuchaseItem>().First(i => i.ItemId == item).Purchase();
            Play.Run("wait 0.1");
        }

        [Fact]
        public void ShopListsTitlesAndPricesWithTheAdBadgeAndNoRestoreOnGooglePlay()
        {
            string shop = OpenShop();
            // The price text uses a comma decimal and a euro sign, and the noAds badge sits under
            // the 1200 Coins item.
            Assert.Contains("textTitle (540, 960) \"1200 Coins\"\n      textPrice (540, 960) \"3,99 €\"\n      noAds", shop);
            Assert.DoesNotContain("restoreButton", shop);
        }

        [Fact]
        public void UnpaidPurchaseShowsTheStoreErrorAndACancelShowsNothing()
        {
            // The first purchase here, with Answer not set by this test, ends in the
            // payment-declined error and grants no coins.
            OpenShop();
            Buy("Coins1");
            string shown = Play.Run("show");
            Assert.Contains("title (540, 960) \"Purchase Error\"", shown);
            Assert.Contains("message (540, 960) \"Payment declined.\"", shown);
            Assert.Equal(0, PlayerManager.Instance.Coins);
            Play.Run("press MenuGILibrary.MessageBox.SelectButton 0");
            UnityPurchasing.Answer = PurchaseFailureReason.UserCancelled;
            Buy("Coins1");
            Assert.DoesNotContain("Purchase Error", Play.Run("show"));
        }

        [Fact]
        public void PaidCoinsGiveCoinsAndTheUpgradeBagRemovesAdsAcrossRestarts()
        {
            OpenShop();
            UnityPurchasing.Answer = null;
            Buy("Coins1");
            Assert.Equal(200, PlayerManager.Instance.Coins);
            Assert.False(GameSettings.IsAdsRemoved());
            // Coins1 gives 200 coins, and Coins3 adds 1200 (1400 − 200), matching its "1200 Coins"
            // title. Only Coins3 turns ads off and counts 1 under "coins3".
            Buy("Coins3");
            Assert.Equal(1400, PlayerManager.Instance.Coins);
            Assert.Equal(1, CloudStore.GetInt("coins3"));
            Assert.True(GameSettings.IsAdsRemoved());
            Assert.DoesNotContain("noAds", Play.Run("show"));
            Play.Run("pause");
            // Rebooting on LastData shows that coins, the counter and ad removal all survive the
            // restart.
            Play.BootToMain(Play.LastData);
            Play.Run("wait 1.1");
            Assert.Equal(1400, PlayerManager.Instance.Coins);
            Assert.Equal(1, CloudStore.GetInt("coins3"));
            Assert.True(GameSettings.IsAdsRemoved());
            Assert.DoesNotContain("AdMob banner", Play.Run("show"));
        }

        [Fact]
        public void ASavedGameFromAnotherDeviceAddsItsPurchasesToTheCountsHere()
        {
            OpenShop();
            UnityPurchasing.Answer = null;
            Buy("Coins1");
            Buy("Coins1");
            Play.Run("pause", "resume");
            string other = Play.LastData;
            // OpenShop boots new data, so this is a second install. It buys Coins1 once, while the
            // first install bought it twice.
            OpenShop();
            UnityPurchasing.Answer = null;
            Buy("Coins1");
            Play.Run("pause", "resume");
            // Overwrites this install's snapshot with the other's. After the next pause and
            // resume, "coins1" reads 2.
            File.Copy(Path.Combine(other, "GoogleCloudSnapshot.json"), Path.Combine(Play.LastData, "GoogleCloudSnapshot.json"), true);
            Play.Run("pause", "resume");
            Assert.Equal(2, CloudStore.GetInt("coins1"));
        }

        [Fact]
        public void AFractionSavedUnderACommaLocaleReadsTheSameUnderAnother()
        {
            Play.BootToMain();
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // fi-FI writes 1.5 with a decimal comma, and en-US must still read it back as 1.5.
                // The finally block restores the culture for later tests.
                CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
                CloudStore.Set("ratio", 1.5f);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal(1.5f, CloudStore.GetFloat("ratio"));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void AdRemoverRemovesAdsAndThenNothingIsLeftToRestore()
        {
            OpenShop();
            UnityPurchasing.Answer = null;
            Buy("adremover");
            Assert.True(GameSettings.IsAdsRemoved());
            Assert.True(EldeTo.Economy.EconomyService.IsItemOwned("adremover"));
            Play.BootToMain(Play.LastData);
            Play.Run("wait 1.1", "press WordMainDialog.PlayGame", "press OptionsDialog.Show");
            Assert.True(GameSettings.IsAdsRemoved());
            // After the ad remover is owned, Restore reports that nothing is left to restore.
            Assert.Contains("message (540, 960) \"Nothing to restore!\"", Play.Run("press OptionsDialog.RestoreItems", "show"));
        }

        [Fact]
        public void RemoveAdsToggleStartsTheAdRemoverPurchase()
        {
            Play.BootToMain();
            Play.Run("wait 1.1", "press WordMainDialog.PlayGame", "press OptionsDialog.Show");
            UnityPurchasing.Answer = null;
            // Switching the toggle off and pressing RemoveAds starts the adremover purchase.
            // Because Answer is null it completes, and the toggle is then shown locked.
            Play.Run("type OptionsDialog.adToggle off", "press OptionsDialog.RemoveAds", "wait 0.1");
            Assert.True(GameSettings.IsAdsRemoved());
            Assert.Contains("adToggle (540, 960) [toggle off, locked]", Play.Run("show"));
        }
    }
}
