/*
 * Checks the options dialog and the exit prompt on the board by reading stored preferences, the
 * current language and the URLs the game asked to open.
 */
using System.Linq;
using AdMediator;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OptionsStoreNatureSoundCycleLanguagesAndOpenLinks()
        {
            Play.BootToMain();
            Play.Run("press WordMainDialog.PlayGame", "press OptionsDialog.Show");
            Assert.Contains("natureToggle (540, 960) [toggle on]", Play.Run("show"));
            // Turning the toggle off stores 1 under NatureSound, so 1 means off. The bird player
            // must read the same value.
            Play.Run("type OptionsDialog.natureToggle off", "press OptionsDialog.NatureSounds");
            Assert.Equal(1, PlayerPrefs.GetInt("NatureSound"));
            Assert.Equal(1, BirdSounds.isSoundOff);
            string before = LocalizationManager.CurrentLanguageCode;
            // Two presses of the language cycle must come back to the starting language, so the
            // cycle is expected to hold two languages.
            Play.Run("press OptionsDialog.SelectLanguange");
            Assert.NotEqual(before, LocalizationManager.CurrentLanguageCode);
            Play.Run("press OptionsDialog.SelectLanguange");
            Assert.Equal(before, LocalizationManager.CurrentLanguageCode);
            Play.Run("press OptionsDialog.MoreGames", "press OptionsDialog.FanPage");
            Assert.Equal(new[] { "https://play.google.com/store/search?q=word%20games&c=apps", "https://www.facebook.com/" }, Application.openedUrls.TakeLast(2));
            Assert.Contains("title (540, 960) \"Restore Failed\"", Play.Run("press OptionsDialog.RestoreItems", "show"));
        }

        [Fact]
        public void BackOnTheBoardAsksToExitAndEachAnswerDoesItsPart()
        {
            Play.BootToMain();
            // Back on the board opens the exit prompt. Buttons 0 and 1 open store links, 3 closes
            // the prompt without quitting, and 2 quits.
            Play.Run("press WordMainDialog.PlayGame", "back");
            Assert.Contains("title (540, 960) \"EXIT GAME\"", Play.Run("show"));
            Play.Run("press MenuGILibrary.MessageBox.SelectButton 0");
            Assert.Equal("https://play.google.com/store/search?q=word%20games&c=apps", Application.openedUrls.Last());
            // Back reopens the prompt before each next button is tried.
            Play.Run("back", "press MenuGILibrary.MessageBox.SelectButton 1");
            Assert.Equal("market://details?id=com.wordgame.standin", Application.openedUrls.Last());
            Play.Run("back", "press MenuGILibrary.MessageBox.SelectButton 3");
            Assert.False(Application.quitting);
            Assert.DoesNotContain("EXIT GAME", Play.Run("show"));
            Play.Run("back", "press MenuGILibrary.MessageBox.SelectButton 2");
            Assert.True(Application.quitting);
        }
    }
}
