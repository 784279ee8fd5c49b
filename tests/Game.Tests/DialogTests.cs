/*
 * Drives the game's dialogs with host commands after booting to the main scene. Each check reads
 * the text that "show" prints (object names, positions and labels) and the answer index each
 * dialog reports to its Show caller. Every test boots its own fresh data folder, so no dialog
 * choice carries over from another test.
 */
using System;
using System.Linq;
using CyveTix.Game.UI;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DialogTests
    {
        [Fact]
        public void HelpCloseSoundsAcceptAnswersZeroAndCloses()
        {
            Play.BootToMain();
            // The same Run opens the help dialog and captures the listing, so the clone must be on
            // screen straight after Show.
            Assert.Contains("HelpDialog(Clone)", Play.Run("press HelpDialog.Show", "show"));
            // Close must answer 0 to the Show caller and remove the clone within this one Run, and
            // the last clip on the sound player must be the accept sound.
            string shown = Play.Run("press HelpDialog.Close", "show");
            Assert.Contains("HelpDialog.Show answered 0", shown);
            Assert.DoesNotContain("HelpDialog(Clone)", shown);
            Assert.Equal("accept", GameObject.Find("SoundPlayer").GetComponent<AudioSource>().played.Last().name);
        }

        [Fact]
        public void LanguageChoiceMarksSwitchesTermsAndPersists()
        {
            string data = Play.BootToMain();
            // A fresh data folder boots in Finnish, so the later English checks can only pass if
            // the choice switched the language.
            Assert.Equal("fi", LocalizationManager.CurrentLanguageCode);
            Assert.Contains("Marker en (540, 960) (image off)", Play.Run("press LanguageDialog.Show", "show"));
            string shown = Play.Run("press LanguageDialog.SelectLanguage en", "show");
            Assert.Contains("Marker fi (540, 960) (image off)", shown);
            // Selecting a language changes the localized terms at once, before the dialog is left
            // with ContinueToGame.
            Assert.Equal("Log in", ScriptLocalization.Log_in);
            Assert.Contains("LanguageDialog.Show answered 0", Play.Run("press LanguageDialog.ContinueToGame"));
            // Rebooting on the same data folder resets the game's statics, so English here has to
            // come from the choice saved in that folder.
            Play.BootToMain(data);
            Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
            Assert.Equal("SPIN", ScriptLocalization.spin);
        }

        [Fact]
        public void GameEndedShowsOtherGameAndAnswersItsButtons()
        {
            Play.BootToMain();
            // The ended dialog names the other game. PlayGame answers 0, and after a second Show,
            // PlayOther answers 1.
            Assert.Contains("gameName (540, 960) \"Word Search\"", Play.Run("press WordGameEnded.Show", "show"));
            Assert.Contains("WordGameEnded.Show answered 0", Play.Run("press WordGameEnded.PlayGame"));
            Assert.Contains("WordGameEnded.Show answered 1", Play.Run("press WordGameEnded.Show", "press WordGameEnded.PlayOther"));
        }

        [Fact]
        public void MessageBoxButtonsAnswerTheirIndexAndBackAnswersMinusOne()
        {
            Play.BootToMain();
            // The quoted arguments become the title and message, and the comma list becomes one
            // button per entry, each listed by its label.
            string shown = Play.Run("press MenuGILibrary.MessageBox.Show \"EXIT GAME\" \"Sure?\" YES,NO", "show");
            Assert.Contains("title (540, 960) \"EXIT GAME\"", shown);
            Assert.Contains("message (540, 960) \"Sure?\"", shown);
            Assert.Contains("NO (540, 960) [button] \"NO\"", shown);
            // SelectButton answers its zero-based index, so 1 picks NO. Back on the other message
            // dialog answers -1, since no button was chosen.
            Assert.Contains("answered 1", Play.Run("press MenuGILibrary.MessageBox.SelectButton 1"));
            Assert.Contains("answered -1", Play.Run("press EldeTo.MessageDialog.Show null Restore Done OK", "back"));
        }
    }
}
