using System.IO;
using System.Linq;
using CyveTix.Game.Data;
using UnityEngine;
using WordPiratesGame;
using Xunit;

namespace Game.Tests
{
    public class GameplayTests
    {
        /// <summary>The levels of the current language, as the game reads them.</summary>
        public static string[][] Levels()
        {
            var file = new JSON(File.ReadAllText(Path.Combine(Resources.Folder, "Word_Levels_f_" + I2.Loc.LocalizationManager.CurrentLanguage + ".json")));
            return file.ToArray<JSON>("levels").Select(l => l.ToArray<string>("words")).ToArray();
        }

        public static WordWheel Wheel { get { return Object.FindObjectOfType<WordWheel>(); } }

        /// <summary>Drags through the wheel's letters of the word and lifts the finger on the last one.</summary>
        public static string Trace(string word)
        {
            Vector2[] points = Wheel.GetWordLetterPositions(word);
            return Play.Run("drag " + string.Join(" ", points.Concat(points.Skip(points.Length - 1)).Select(p => $"{p.x:F0},{p.y:F0}")), "show");
        }

        public static void StartPlaying(int solvedLevels = 0)
        {
            Play.BootToMain();
            Play.Run("wait 1.1");
            PlayerManager.Instance.SolvedLevels = solvedLevels;
            Play.Run("press WordMainDialog.PlayGame", "wait 0.5");
        }

        [Fact]
        public void TracingRevealsLevelWordsAndFindingAllMovesOnAcrossRestarts()
        {
            StartPlaying();
            string[] words = Levels()[0];
            Assert.Equal(words.OrderByDescending(w => w.Length).First().Length, Wheel.Count);
            Assert.DoesNotContain("letter (", Play.Run("show"));
            Assert.Contains($"letter (", Trace(words[0]));
            Assert.Contains("textInfo (540, 960) \"Already found\"", Trace(words[0]));
            foreach (string word in words.Skip(1)) Trace(word);
            Play.Run("wait 2");
            Assert.Equal(1, PlayerManager.Instance.SolvedLevels);
            Assert.Equal(Levels()[1].Max(w => w.Length), Wheel.Count);
            Play.BootToMain(Play.LastData);
            Play.Run("wait 1.1");
            Assert.Equal(1, PlayerManager.Instance.SolvedLevels);
        }

        [Fact]
        public void TracingANonWordRevealsNothing()
        {
            StartPlaying();
            string letters = Levels()[0].OrderByDescending(w => w.Length).First();
            string nonWord = new string(letters.Reverse().ToArray());
            Assert.DoesNotContain(nonWord, Levels()[0]);
            Assert.DoesNotContain("letter (", Trace(nonWord));
            Assert.DoesNotContain("Already found", Play.Run("show"));
        }

        [Fact]
        public void ShuffleReordersTheLettersWhenIdle()
        {
            StartPlaying();
            string before = string.Join(",", Wheel.GetComponentsInChildren<BigLetter>().Select(l => l.Character + l.transform.position));
            Play.Run("press WordWheel.Shuffle", "wait 1");
            string after = string.Join(",", Wheel.GetComponentsInChildren<BigLetter>().Select(l => l.Character + l.transform.position));
            Assert.NotEqual(before, after);
        }

        [Fact]
        public void HintLoopsOverAWordOnTheFirstLevelUntilOneIsFound()
        {
            StartPlaying();
            HelpLine hint = HelpLine.Instance;
            Assert.True(hint.gameObject.activeSelf);
            Play.Run($"wait {(hint.points.Count - 1) * 2 + 1}");
            Assert.Equal(0, hint.segment);
            Assert.True(hint.t > 0.4f && hint.t < 0.6f);
            Trace(Levels()[0][0]);
            Assert.False(hint.gameObject.activeSelf);
        }

        [Fact]
        public void SeaStarGivesACoinAndUntakenOnesGoAtTheLevelEnd()
        {
            StartPlaying();
            string[] words = Levels()[0];
            Trace(words[0]);
            Play.Run("press CoinReward.GiveCoin");
            Assert.Equal(1, PlayerManager.Instance.Coins);
            foreach (string word in words.Skip(1)) Trace(word);
            Assert.Equal(words.Length, Object.FindObjectsOfType<CoinReward>().Length);
            Play.Run("wait 5");
            Assert.Empty(Object.FindObjectsOfType<CoinReward>());
            Assert.Equal(1, PlayerManager.Instance.Coins);
        }

        [Fact]
        public void AfterTheLastLevelTheEndDialogStartsOverOrOpensTheOtherGame()
        {
            string[][] levels = Levels();
            StartPlaying(levels.Length - 1);
            foreach (string word in levels[levels.Length - 1]) Trace(word);
            Assert.Contains("WordGameEnded(Clone)", Play.Run("wait 2", "show"));
            Play.Run("press WordGameEnded.PlayOther", "wait 0.5");
            Assert.Equal("market://details?id=com.example.wordsearch", Application.openedUrls.Last());
            Assert.Equal(levels[0].Max(w => w.Length), Wheel.Count);
            Assert.Equal(levels.Length, PlayerManager.Instance.SolvedLevels);
        }
    }
}
