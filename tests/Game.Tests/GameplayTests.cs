/*
 * Plays word levels through the board. Play.StartPlaying boots, sets the solved level count and
 * opens the board, and Play.Trace drags across a word's wheel letters and returns the "show"
 * listing. Expected words come from Play.Levels, which reads the same level file the game reads
 * for the current language, so the checks follow any change to the levels. The spline test calls
 * the math helpers directly, without booting.
 */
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
        [Fact]
        public void TracingRevealsLevelWordsAndFindingAllMovesOnAcrossRestarts()
        {
            Play.StartPlaying();
            string[] words = Play.Levels()[0];
            // The wheel must hold as many letters as the level's longest word.
            Assert.Equal(words.OrderByDescending(w => w.Length).First().Length, Play.Wheel.Count);
            Assert.DoesNotContain("letter (", Play.Run("show"));
            Assert.Contains($"letter (", Play.Trace(words[0]));
            // Tracing the first word a second time must show the Finnish info text, because a
            // fresh boot runs in Finnish.
            Assert.Contains("textInfo (540, 960) \"Jo löydetty\"", Play.Trace(words[0]));
            foreach (string word in words.Skip(1)) Play.Trace(word);
            // Two seconds after the last word, the level counts as solved and the wheel is rebuilt
            // for the next level's longest word.
            Play.Run("wait 2");
            Assert.Equal(1, PlayerManager.Instance.SolvedLevels);
            Assert.Equal(Play.Levels()[1].Max(w => w.Length), Play.Wheel.Count);
            // A restart on Play.LastData must reopen the second level with exactly its words on
            // the board, compared after sorting.
            Play.BootToMain(Play.LastData);
            Play.Run("press WordMainDialog.PlayGame", "wait 1.1");
            Assert.Equal(1, PlayerManager.Instance.SolvedLevels);
            Assert.Equal(Play.Levels()[1].OrderBy(w => w), Object.FindObjectsOfType<SnackWord>().Select(w => w.word).OrderBy(w => w));
        }

        [Fact]
        public void TracingANonWordRevealsNothing()
        {
            Play.StartPlaying();
            string letters = Play.Levels()[0].OrderByDescending(w => w.Length).First();
            // Reversing the longest word gives a letter path the level lacks; the next assert
            // checks this rather than assuming it.
            string nonWord = new string(letters.Reverse().ToArray());
            Assert.DoesNotContain(nonWord, Play.Levels()[0]);
            Assert.DoesNotContain("letter (", Play.Trace(nonWord));
            Assert.DoesNotContain("Already found", Play.Run("show"));
        }

        [Fact]
        public void ShuffleReordersTheLettersWhenIdle()
        {
            Play.StartPlaying();
            // Seeding makes the shuffle repeatable. The letters with their positions, joined into
            // one string, must differ one second later.
            Random.InitState(1);
            string before = string.Join(",", Play.Wheel.GetComponentsInChildren<BigLetter>().Select(l => l.Character + l.transform.position));
            Play.Run("press WordWheel.Shuffle", "wait 1");
            string after = string.Join(",", Play.Wheel.GetComponentsInChildren<BigLetter>().Select(l => l.Character + l.transform.position));
            Assert.NotEqual(before, after);
        }

        [Fact]
        public void HintLoopsOverAWordOnTheFirstLevelUntilOneIsFound()
        {
            Play.StartPlaying();
            HelpLine hint = HelpLine.Instance;
            Assert.True(hint.gameObject.activeSelf);
            // The wait assumes two seconds per segment between hint points. With 5 points that is
            // 4*2+1 = 9 seconds: one full loop plus one second, which puts t near the middle of
            // segment 0.
            Play.Run($"wait {(hint.points.Count - 1) * 2 + 1}");
            Assert.Equal(0, hint.segment);
            Assert.True(hint.t > 0.4f && hint.t < 0.6f);
            Play.Trace(Play.Levels()[0][0]);
            Assert.False(hint.gameObject.activeSelf);
        }

        [Fact]
        public void SplineCurvesRunBetweenTheirEndControlPoints()
        {
            Vector2 v0 = new Vector2(0, 0), v1 = new Vector2(1, 2), v2 = new Vector2(3, 1), v3 = new Vector2(4, 4);
            // Interpolate runs from the second control point to the third, while Interpolate2 runs
            // from the first to the fourth.
            Assert.Equal(v1, CubicSpline.Interpolate(v0, v1, v2, v3, 0));
            Assert.Equal(v2, CubicSpline.Interpolate(v0, v1, v2, v3, 1));
            Assert.Equal(v0, CubicSpline.Interpolate2(v0, v1, v2, v3, 0));
            Assert.Equal(v3, CubicSpline.Interpolate2(v0, v1, v2, v3, 1));
        }

        [Fact]
        public void SeaStarGivesACoinAndUntakenOnesGoAtTheLevelEnd()
        {
            Play.StartPlaying();
            string[] words = Play.Levels()[0];
            Play.Trace(words[0]);
            // GiveCoin after the first word pays one coin. Once every word is traced there is one
            // reward per word, and five seconds later the untaken ones are gone without paying.
            Play.Run("press CoinReward.GiveCoin");
            Assert.Equal(1, PlayerManager.Instance.Coins);
            foreach (string word in words.Skip(1)) Play.Trace(word);
            Assert.Equal(words.Length, Object.FindObjectsOfType<CoinReward>().Length);
            Play.Run("wait 5");
            Assert.Empty(Object.FindObjectsOfType<CoinReward>());
            Assert.Equal(1, PlayerManager.Instance.Coins);
        }

        [Fact]
        public void AfterTheLastLevelTheEndDialogStartsOverOrOpensTheOtherGame()
        {
            string[][] levels = Play.Levels();
            // With all but the last level counted as solved, tracing the last level's words
            // finishes the game.
            Play.StartPlaying(levels.Length - 1);
            foreach (string word in levels[levels.Length - 1]) Play.Trace(word);
            Assert.Contains("WordGameEnded(Clone)", Play.Run("wait 2", "show"));
            Play.Run("press WordGameEnded.PlayOther", "wait 0.5");
            // PlayOther must open the other game's store link. The board must start over on the
            // first level's wheel, while the solved count stays at the total.
            Assert.Equal("market://details?id=com.example.wordsearch", Application.openedUrls.Last());
            Assert.Equal(levels[0].Max(w => w.Length), Play.Wheel.Count);
            Assert.Equal(levels.Length, PlayerManager.Instance.SolvedLevels);
        }
    }
}
