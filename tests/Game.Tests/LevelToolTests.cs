/*
 * Runs the level editor commands through Editor.Run and reads the files each command writes.
 * InFolder points the process's current directory at a fresh folder for the callback and restores
 * it in finally, because the commands read and write relative paths. The last test calls
 * RemoveDuplicates directly on a component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyveTix.Game.Data;
using Host;
using Xunit;

namespace Game.Tests
{
    public class LevelToolTests
    {
        /// <summary>
        /// Holds "mote" three times, "Gate" with a capital letter and "zzz9" with a digit, so the
        /// cleaning rules show up in Reorder's output.
        /// </summary>
        const string Words = "tome\nmote\ntoe\nmet\nmote\nmote\nride\ndie\nred\ndire\nrid\nGate\ntag\ntea\nate\nage\neat\nzzz9\n";

        static string InFolder(Action<string> run)
        {
            string folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try { run(folder); }
            finally { Environment.CurrentDirectory = previous; }
            return folder;
        }

        [Fact]
        public void EachLevelToolMethodWritesItsFile()
        {
            InFolder(folder =>
            {
                File.WriteAllText("words.txt", Words);
                Editor.Run("Reorder", "words.txt", "English", "data");
                string[] list = File.ReadAllLines("WordList.txt");
                // Reorder must write each word once and in lowercase, and drop the entry with a
                // digit.
                Assert.Equal(list.Distinct().Count(), list.Length);
                Assert.Contains("mote", list);
                Assert.Contains("gate", list);
                Assert.DoesNotContain("zzz9", list);

                Editor.Run("BuildLevels", "words.txt", "English", "data");
                JSON[] raw = new JSON(File.ReadAllText("Word_Levels_4_5_English.txt")).ToArray<JSON>("levels");
                Assert.NotEmpty(raw);
                // The level file must not close its array after a trailing comma.
                Assert.DoesNotContain(",\n] }", File.ReadAllText("Word_Levels_4_5_English.txt").Replace("\r", ""));

                Editor.Run("BuildDifficulty", "Word_Levels_4_5_English.txt", "English", "data");
                Assert.Equal(raw.Length, new JSON(File.ReadAllText("Word_Levels_f_English.txt")).ToArray<JSON>("levels").Length);
                // CheckIllegalLevels must drop the level holding "zoo", which the word list lacks.
                // RemoveDuplicateLevels must drop one of the two levels with the same words in
                // another order. Each leaves two of the three levels.
                File.WriteAllText("levels.txt", "{ \"levels\" : [\n{ \"words\" : [ \"tome\", \"mote\", \"met\" ] },\n{ \"words\" : [ \"mote\", \"tome\", \"met\" ] },\n{ \"words\" : [ \"ride\", \"zoo\" ] }\n] }\n");
                Editor.Run("CheckIllegalLevels", "levels.txt", "English", "data");
                Assert.Equal(2, new JSON(File.ReadAllText("Word_Levels_f_English.json")).ToArray<JSON>("levels").Length);
                Editor.Run("RemoveDuplicateLevels", "levels.txt", "English", "data");
                Assert.Equal(2, new JSON(File.ReadAllText("Word_Levels_f_English.json")).ToArray<JSON>("levels").Length);
                // Sixteen levels repeat "mote". The log must name level 15, the last of them
                // counted from 0, and never the "ride" level.
                File.WriteAllText("repeated.txt", "{ \"levels\" : [" + string.Join(",", Enumerable.Repeat("{ \"words\" : [ \"mote\", \"met\" ] }", 16)) + ", { \"words\" : [ \"ride\", \"die\" ] }] }");
                Editor.Run("RemoveRepetativeLevels", "repeated.txt", "English", "data");
                string log = File.ReadAllText(Path.Combine("data", "Player.log"));
                Assert.Contains("Level: 15 word: mote", log);
                Assert.DoesNotContain("word: ride", log);
            });
        }

        [Fact]
        public void EachBuiltLevelKeepsTheMainWordItIsBuiltAround()
        {
            // The real English word list is reached by walking five folders up from the test
            // binary's folder.
            string list = Path.Combine(AppContext.BaseDirectory, "../../../../../levels/words_en.txt");
            InFolder(folder =>
            {
                File.Copy(list, "words.txt");
                Editor.Run("BuildLevels", "words.txt", "English", "data");
                string[][] levels = new JSON(File.ReadAllText("Word_Levels_4_5_English.txt")).ToArray<JSON>("levels").Select(l => l.ToArray<string>("words")).ToArray();
                // Every word of a level must be valid against the level's first word, and no two
                // levels may share a first word.
                Assert.All(levels, words => Assert.All(words, word => Assert.True(WordEditor.IsValidWord(word, words[0]))));
                Assert.Equal(levels.Length, levels.Select(words => words[0]).Distinct().Count());
            });
        }

        [Fact]
        public void RemoveDuplicatesKeepsOneCopyOfAWordSeenThreeTimes()
        {
            var words = new List<string> { "mote", "mote", "toe", "mote" };
            new UnityEngine.GameObject().AddComponent<WordEditor>().RemoveDuplicates(words);
            // Three copies of "mote" leave one, placed after "toe".
            Assert.Equal(new[] { "toe", "mote" }, words);
        }
    }
}
