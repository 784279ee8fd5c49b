/*
 * Drives the game through Play script commands and checks the rate prompt by what it leaves in
 * PlayerPrefs. The prompt depends on a session count ("GameRateBoxSessions") and a stored due date
 * ("GameRateBoxDate"), and the tests backdate that date so the prompt becomes due.
 */
using System;
using System.Linq;
using CyveTix.Game.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RateBoxTests
    {
        /// <summary>
        /// Uses the same yyyy-MM-dd form as the stored date, so asserts compare whole days only.
        /// </summary>
        static string DaysFromNow(int days) { return DateTime.Now.AddDays(days).ToString("yyyy-MM-dd"); }

        [Fact]
        public void RateBoxOpensOnceSessionsAndDaysAreReachedAndRatingWaitsAYear()
        {
            string data = Play.BootToMain();
            // One boot plus four reboots on the same data gives the five sessions asserted below,
            // yet the prompt stays shut until the date is backdated.
            for (int i = 0; i < 4; i++) Play.BootToMain(data);
            Play.Run("press WordMainDialog.PlayGame", "pause");
            Assert.Equal(5, PlayerPrefs.GetInt("GameRateBoxSessions"));
            Assert.False(UIModalDialog.IsOpen);
            PlayerPrefs.SetString("GameRateBoxDate", DaysFromNow(-10));
            Play.BootToMain(data);
            Assert.Contains("RATE NOW (540, 960) [button]", Play.Run("show"));
            // Button 0 is RATE NOW; it opens the store URL and pushes the date 365 days ahead.
            Play.Run("press GameRateBoxDialog.buttons 0");
            Assert.Equal("market://details?id=com.wordgame.standin", Application.openedUrls.Last());
            Assert.Equal(DaysFromNow(365), PlayerPrefs.GetString("GameRateBoxDate"));
            Play.BootToMain(data);
            Play.Run("press WordMainDialog.PlayGame", "pause");
            Assert.False(UIModalDialog.IsOpen);
        }

        [Fact]
        public void RateBoxWaitsForOpenDialogsAndAsksAgainAfterBackOrNever()
        {
            string data = Play.BootToMain();
            // Nine stored sessions and a past date make the prompt due, but the open help dialog
            // keeps it from showing.
            PlayerPrefs.SetInt("GameRateBoxSessions", 9);
            PlayerPrefs.SetString("GameRateBoxDate", DaysFromNow(-10));
            Play.Run("press WordMainDialog.PlayGame", "press HelpDialog.Show", "pause");
            Assert.DoesNotContain("GameRateBoxDialog", Play.Run("show"));
            Play.Run("press HelpDialog.Close", "pause");
            // Dismissing with back moves the date only 25 days ahead.
            Play.Run("back");
            Assert.Equal(DaysFromNow(25), PlayerPrefs.GetString("GameRateBoxDate"));
            PlayerPrefs.SetString("GameRateBoxDate", DaysFromNow(-10));
            Play.BootToMain(data);
            // Button 2 also sets a 365-day wait, and no URL is opened.
            Play.Run("press WordMainDialog.PlayGame", "pause", "press GameRateBoxDialog.buttons 2");
            Assert.Equal(DaysFromNow(365), PlayerPrefs.GetString("GameRateBoxDate"));
            Assert.Empty(Application.openedUrls);
        }
    }
}
