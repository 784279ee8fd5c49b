/*
 * Editor tooling that turns a plain word list into word-puzzle level files and post-processes
 * existing level files. Reorder and CreateWordOptions share one preparation pipeline: split lines,
 * lowercase, seeded shuffle, drop words with letters outside the chosen language, sort by length,
 * remove duplicates. BuildLevels fills wordOptions by length, then repeatedly picks an unused main
 * word plus words spellable from its letters. The usedCount and mainCount fields on the shared
 * WordItem objects steer later picks toward fresh words. The JSON passes parse a "levels" array
 * into JSONLevel objects, then either rewrite it through SaveLevel under Application.dataPath or
 * log findings.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using CyveTix.Game.UI;
using CyveTix.Game.Data;

public class WordEditor : MonoBehaviour
{
    public TextAsset wordList;
    public Language language;

    /// <summary>
    /// Index is word length, so slot 3 holds three-letter words. CreateWordOptions fills it; words
    /// of 10 or more letters have no slot and are skipped.
    /// </summary>
    private List<WordItem>[] wordOptions = new List<WordItem>[10];
    /// <summary>
    /// Inclusive range for the main word's length in BuildLevels, and part of the output file name.
    /// Both values index wordOptions, so they must stay below 10.
    /// </summary>
    public int MinMainWordLenght = 4;
    public int MaxMainWordLenght = 5;

    /// <summary>
    /// Number of level attempts in BuildLevels, not levels written: attempts with fewer than
    /// LevelsNeedAtLeastWords words are dropped.
    /// </summary>
    public int howMany = 2000;
    public int LevelsNeedAtLeastWords = 4;
    /// <summary>
    /// Exclusive upper bound of the random term added to each level's difficulty; at 300 it can
    /// outweigh the 100 points one extra word adds.
    /// </summary>
    public int LevelDifficultyRandom = 300;

    public enum Language { Finnish, English }

    public void Reorder()
    {
        // A fixed seed makes the shuffle, and so the saved list, the same on every run for the
        // same input.
        UnityEngine.Random.InitState(12345);

        // Both LF and CRLF endings split cleanly; a lone '\r' stays inside its line, and
        // IsValidWord then rejects that line.
        string[] lines = wordList.text.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        // Lowercasing first lets duplicate detection and the letter checks treat "Cat" and "cat"
        // as the same word.
        ToLowerCase(lines);
        RandomWords(lines);

        List<string> lst = new List<string>(lines);
        RemoveAllButLanguageLetters(lst);
        // Equal lengths compare as ties, so their order is left to the shuffle and the sort
        // algorithm; this only groups words by length.
        lst.Sort((string a, string b) => {
            if (a.Length < b.Length) return -1;
            else if (a.Length > b.Length) return 1;
            return 0;
        });

        RemoveDuplicates(lst);

        SaveWords(lst);


        Debug.Log("Build Words done!");
    }

    private bool IsEnglishLetter(char c)
    {
        return (((c >= 'A') && (c <= 'Z')) || ((c >= 'a') && (c <= 'z')));
    }

    private bool IsFinnishLetter(char c)
    {
        // Adds the three Nordic vowels, in both cases, to the ASCII letters; after ToLowerCase
        // only the lowercase forms matter.
        return IsEnglishLetter(c) || IsCharacter(c, new char[] { 'ä', 'Ä', 'ö', 'Ö', 'å', 'Å' });
    }

    private bool IsCharacter(char c, char[] options)
    {
        for (int i = 0; i < options.Length; i++)
        {
            if (c == options[i]) return true;
        }
        return false;
    }

    /// <summary>
    /// Instance overload: checks every character against the current language, and the empty string
    /// passes. The static overload below is a different test, spelling one word from another's
    /// letters.
    /// </summary>
    public bool IsValidWord(string w)
    {
        switch (language)
        {
            case Language.Finnish:
                for (int i = 0; i < w.Length; i++)
                {
                    if (!IsFinnishLetter(w[i])) return false;
                }
                break;
            case Language.English:
                for (int i = 0; i < w.Length; i++)
                {
                    if (!IsEnglishLetter(w[i])) return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Quadratic in the list size. Each copy of a word that appears k times adds it to dups once,
    /// for the next copy after it, so k-1 Remove calls leave exactly one copy.
    /// </summary>
    public void RemoveDuplicates(List<string> words)
    {
        List<string> dups = new List<string>();
        int n = words.Count;
        for (int i = 0; i < n; i++)
        {
            string a = words[i];
            for (int j = i + 1; j < n; j++)
            {
                string b = words[j];
                if (string.Equals(a, b))
                {
                    dups.Add(a);
                    break;
                }
            }
        }

        foreach (string s in dups)
        {
            words.Remove(s);
        }
    }

    /// <summary>
    /// Invalid words are collected first and removed afterwards because a List cannot be changed
    /// while foreach walks it. Every copy of a repeated invalid word is collected, so each one is
    /// removed.
    /// </summary>
    public void RemoveAllButLanguageLetters(List<string> words)
    {
        List<string> remove = new List<string>();
        foreach (string s in words)
        {
            if (!IsValidWord(s)) remove.Add(s);
        }

        foreach (string s in remove)
        {
            words.Remove(s);
        }
    }

    /// <summary>
    /// Lowercases in place, using the current culture's rules.
    /// </summary>
    public void ToLowerCase(string[] words)
    {
        for (int i = 0; i < words.Length; i++)
            words[i] = words[i].ToLower();
    }

    /// <summary>
    /// Each step swaps position n with a random index in [0, n], as Range(int,int) excludes its
    /// upper bound, so every order is equally likely.
    /// </summary>
    public void RandomWords(string[] words)
    {
        int n = words.Length;
        while (n > 1)
        {
            n--;
            int i = UnityEngine.Random.Range(0, n + 1);
            var temp = words[n];
            words[n] = words[i];
            words[i] = temp;
        }
    }

    /// <summary>
    /// Same shuffle as RandomWords; RandomValue(0, n) is inclusive, so every index in [0, n] can be
    /// picked.
    /// </summary>
    public void RandomInts(int[] ints)
    {
        int n = ints.Length;
        while (n > 1)
        {
            n--;
            int i = RandomValue(0, n);
            var temp = ints[n];
            ints[n] = ints[i];
            ints[i] = temp;
        }
    }

    /// <summary>
    /// FileMode.Create truncates an existing WordList.txt; the file gets one word per line.
    /// </summary>
    public void SaveWords(List<string> words)
    {
        string path = Path.Combine(UnityEngine.Application.dataPath, "WordList.txt");
        using (Stream stream = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
        {
            using (var writer = new StreamWriter(stream))
            {
                for (int i = 0; i < words.Count; i++)
                {
                    writer.WriteLine(words[i]);
                }
            }
        }
    }

    /// <summary>
    /// Same preparation pipeline as Reorder, but it reads wordSource and rebuilds every wordOptions
    /// bucket with new WordItems, which resets usedCount and mainCount. Must run before FindWord,
    /// FindMain or CollectAllWords, which index the buckets.
    /// </summary>
    public void CreateWordOptions()
    {
        // Same seed as Reorder, so BuildLevels produces the same levels for the same list and
        // settings.
        UnityEngine.Random.InitState(12345);

        string[] lines = wordSource.text.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        ToLowerCase(lines);
        RandomWords(lines);

        List<string> lst = new List<string>(lines);
        RemoveAllButLanguageLetters(lst);
        lst.Sort((string a, string b) => {
            if (a.Length < b.Length) return -1;
            else if (a.Length > b.Length) return 1;
            return 0;
        });

        RemoveDuplicates(lst);

        for(int i = 0; i < wordOptions.Length; i++)
        {
            wordOptions[i] = new List<WordItem>();
        }

        for(int i = 0; i < lst.Count; i++)
        {
            int len = lst[i].Length;
            // Lengths 0 to 9 map to buckets; longer words never enter level building.
            if (len >= wordOptions.Length) continue;
            wordOptions[len].Add(new WordItem { word = lst[i] });
        }
    }

    /// <summary>
    /// Each attempt consumes a fresh main word. Once FindMain runs out for a length, attempts at
    /// that length yield empty levels, which the count check drops.
    /// </summary>
    public void BuildLevels()
    {
        Debug.Log("CreateOptions()");
        CreateWordOptions();
        Debug.Log("BuildLevels()");
        List<WordItem> items = new List<WordItem>();

        // Example: 4, 5 and Finnish give Word_Levels_4_5_Finnish.txt.
        string path = Path.Combine(UnityEngine.Application.dataPath, "Word_Levels_" + MinMainWordLenght+"_"+MaxMainWordLenght+"_"+language.ToString() + ".txt");
        using (Stream stream = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
        {
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("{ \"levels\" : [");
                List<List<WordItem>> levels = new List<List<WordItem>>();
                for (int i = 0; i < howMany; i++)
                {
                    // jokaisessa levelissa pitaa olla vahintaan n sanaa
                    items.Clear();
                    // Even an attempt that is later dropped has already raised usedCount and
                    // mainCount of its words.
                    CreateLevel(items, MinMainWordLenght, MaxMainWordLenght);
                    if (items.Count >= LevelsNeedAtLeastWords)
                    {
                        // Copied because items is cleared and reused by the next attempt; the
                        // WordItem objects themselves stay shared with wordOptions.
                        levels.Add(new List<WordItem>(items));
                    }
                }
                // Every level written but the last is followed by a comma.
                for (int i = 0; i < levels.Count; i++)
                {
                    SaveLevel(writer, levels[i], i + 1 < levels.Count);
                }
                writer.WriteLine("] }");
            }
        }
    }

    /// <summary>
    /// Checks only that each letter of w occurs somewhere in m, ignoring how often: "tee" against
    /// "eat" passes here but fails IsValidWord.
    /// </summary>
    public bool HasAllLetters(string w, string m)
    {
        for (int i = 0; i < w.Length; i++)
        {
            if (!m.Contains(w[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Multiset test: w must be spelled from m's letters, using each letter of m at most once. Each
    /// match removes that letter from a copy of m. Example: "tea" from "eat" removes e, a and t and
    /// passes; "tee" from "eat" finds no second e and fails. A w longer than m always runs out of
    /// letters.
    /// </summary>
    public static bool IsValidWord(string w, string m)
    {
        List<char> letters = new List<char>(m);
        int left = w.Length;
        for (int i = 0; i < w.Length; i++)
        {
            bool found = false;
            for (int j = 0; j < letters.Count; j++)
            {
                if (w[i] == letters[j])
                {
                    letters.RemoveAt(j);
                    found = true;
                    left--;
                    break;
                }
            }
            if (!found) return false;
        }

        return left == 0;
    }

    /// <summary>
    /// Among words of length l that can be spelled from main, with main itself excluded, this picks
    /// the lowest usedCount. On ties it keeps the first found, and it stops early at an unused
    /// word. The pick's usedCount is raised. Returns null when nothing fits.
    /// </summary>
    public WordItem FindWord(string main, int l)
    {
        WordItem item = null;
        List<WordItem> options = wordOptions[l];
        for (int i = 0; i < options.Count; i++)
        {
            WordItem option = options[i];
            if (!string.Equals(main, option.word))
            {
                if (IsValidWord(option.word, main))
                {
                    if (item == null)
                        item = option;
                    else
                    {
                        if (option.usedCount < item.usedCount)
                        {
                            item = option;
                            if (item.usedCount == 0)
                                break;
                        }
                    }
                }
            }
        }
        if (item != null) item.usedCount++;
        return item;
    }

    /// <summary>
    /// Returns the first word of length l not yet used as a main word and marks it, so each word is
    /// a main word at most once per wordOptions build. Returns null once the bucket is exhausted.
    /// </summary>
    public WordItem FindMain(int l)
    {
        List<WordItem> options = wordOptions[l];
        for(int i = 0; i < options.Count; i++)
        {
            if(options[i].mainCount == 0)
            {
                options[i].mainCount++;
                return options[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Inclusive on both ends: Range(0, 9999) yields 0 to 9998, which is reduced modulo the span.
    /// Example: min 4, max 5 and a draw of 7 give 7 % 2 + 4 = 5. Requires max &gt;= min.
    /// </summary>
    public static int RandomValue(int min, int max)
    {
        return (UnityEngine.Random.Range(0, 9999) % (max - min + 1)) + min;
    }

    /// <summary>
    /// Compares by word text, not by reference.
    /// </summary>
    public bool HasAlready(List<WordItem> items, WordItem item)
    {
        for(int i = 0; i < items.Count; i++)
        {
            if (string.Equals(items[i].word, item.word)) return true;
        }
        return false;
    }

    /// <summary>
    /// Appends every word of lengths min to max (inclusive) that can be spelled from mainWord,
    /// skipping the mainWord object itself by reference. Entries already in items are not checked.
    /// Bucket indices must be below 10.
    /// </summary>
    public void CollectAllWords(List<WordItem> items, WordItem mainWord, int min, int max)
    {
        for(int i = min; i <= max; i++)
        {
            List<WordItem> options = wordOptions[i];
            if (options != null)
            {
                for(int j = 0; j < options.Count; j++)
                {
                    if (mainWord != options[j])
                    {
                        if (IsValidWord(options[j].word, mainWord.word))
                        {
                            items.Add(options[j]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one level into items: the main word first, then up to five spellable words. Empty
    /// items means no unused main word of the drawn length remained.
    /// </summary>
    public void CreateLevel(List<WordItem> items, int mainMin, int mainMax)
    {
        int l = RandomValue(mainMin, mainMax);
        WordItem main = FindMain(l);
        if (main != null)
        {
            items.Add(main);
            // Clamp(7, 3, mainMax) equals mainMax whenever mainMax is below 7, and 7 otherwise;
            // with the default max of 5 this collects lengths 3 to 5.
            CollectAllWords(items, main, 3, Mathf.Clamp(7, 3, mainMax));
            // Least-used words first so trimming keeps fresh words; the main word stays first, so
            // it is never trimmed.
            items.Sort(1, items.Count - 1, Comparer<WordItem>.Create((WordItem a, WordItem b) =>
            {
                if (a.usedCount < b.usedCount) return -1;
                else if (a.usedCount > b.usedCount) return 1;
                return 0;
            }));

            // Caps a level at six words: the main word plus the five least used.
            while (items.Count > 6)
            {
                items.RemoveAt(items.Count - 1);
            }

            // Every kept word counts as used, the main word included, so later levels rank it
            // lower.
            for(int i = 0; i < items.Count; i++)
            {
                items[i].usedCount++;
            }
        }
    }

    /// <summary>
    /// Running index for the log line only; it keeps counting across every SaveLevel call on this
    /// component.
    /// </summary>
    int levelCount = 0;

    /// <summary>
    /// addComma adds the trailing comma that separates this level from the next in the JSON array.
    /// Words are written unescaped.
    /// </summary>
    public void SaveLevel(StreamWriter writer, List<WordItem> items, bool addComma)
    {
        string line = "{ \"words\" : [ ";
        for (int i = 0; i < items.Count; i++)
        {
            if (i > 0) line += ", ";
            line += "\"" + items[i].word + "\"";
        }

        line += " ] }" + (addComma?",":string.Empty);
        if (writer != null)
        {
            writer.WriteLine(line);
        }
        Debug.Log("Level [" + levelCount + "] : " + line);
        levelCount++;
    }

    /// <summary>
    /// Reads the level file assigned to jsonLevels.
    /// </summary>
    public void BuildDifficulty()
    {
        SortLevelOrder(jsonLevels.text);
    }

    /// <summary>
    /// Scores each level with the current random state (not reseeded here), sorts ascending and
    /// writes Word_Levels_f_&lt;language&gt;.txt. With no levels field, an empty levels array is
    /// written.
    /// </summary>
    public void SortLevelOrder(string jsonString)
    {
        List<JSONLevel> _levels = new List<JSONLevel>();

        JSON levelData = new JSON(jsonString);
        if (levelData.HasField("levels"))
        {
            JSON[] l_levels = levelData.ToArray<JSON>("levels");
            for (int i = 0; i < l_levels.Length; i++)
            {
                _levels.Add(new JSONLevel(l_levels[i]));
            }
            for (int i = 0; i < _levels.Count; i++)
            {
                // Difficulty is 100 per word, plus total letters, plus a random 0 to
                // LevelDifficultyRandom-1. Example with 300: four words, 15 letters and a draw of
                // 250 give 665; five words, 18 letters and a draw of 10 give 528, so the smaller
                // level sorts later.
                _levels[i].CalculateDifficulty(LevelDifficultyRandom);
            }

            _levels.Sort((JSONLevel a, JSONLevel b) =>
            {
                if (a.difficulty < b.difficulty) return -1;
                else if (a.difficulty > b.difficulty) return 1;
                return 0;
            });
        }

        string path = Path.Combine(UnityEngine.Application.dataPath, "Word_Levels_f_" + language.ToString() + ".txt");
        using (Stream stream = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
        {
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("{ \"levels\" : [");
                for (int i = 0; i < _levels.Count; i++)
                {
                    SaveLevel(writer, _levels[i].Items(), i+1 < _levels.Count);
                }
                writer.WriteLine("] }");
            }
        }
    }

    /// <summary>
    /// Wraps one parsed level; words stays null when the JSON object has no words field.
    /// </summary>
    public class JSONLevel
    {
        public JSON jsonData;

        public int difficulty = 0;
        public int repetative = 0;

        string[] words;
        public JSONLevel(JSON data)
        {
            jsonData = data;
            if (jsonData.HasField("words"))
            {
                words = jsonData.ToArray<string>("words");
            }
        }

        /// <summary>
        /// The main word is the longest one, the first on ties. Every other word must be spellable
        /// from it; copies of the main word itself are skipped.
        /// </summary>
        public bool IsValidLevel()
        {
            string main = string.Empty;
            for (int i = 0; i < words.Length; i++)
            {
                if (words[i].Length > main.Length)
                    main = words[i];
            }

            for (int i = 0; i < words.Length; i++)
            {
                if (!string.Equals(words[i], main))
                {
                    if (!IsValidWord(words[i], main))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Levels of the same size match when every word appears at least twice across both lists
        /// combined. Example: [eat, tea] and [tea, eat] count eat 2 and tea 2 and match; [eat, tea]
        /// and [eat, ate] leave tea and ate at 1 and do not.
        /// </summary>
        public static bool IsDuplicate(JSONLevel a, JSONLevel b)
        {
            if (a.words.Length != b.words.Length)
                return false;

            Dictionary<string, int> counts = new Dictionary<string, int>();
            for(int i = 0; i < a.words.Length; i++)
            {
                string w_a = a.words[i];
                string w_b = b.words[i];
                if (counts.ContainsKey(w_a))
                    counts[w_a]++;
                else
                    counts.Add(w_a, 1);
                if (counts.ContainsKey(w_b))
                    counts[w_b]++;
                else
                    counts.Add(w_b, 1);
            }

            foreach(string s in counts.Keys)
            {
                if (counts[s] <  2)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Adds to difficulty rather than resetting it, so a second call stacks another score and
        /// another random draw. Levels without words keep 0.
        /// </summary>
        public void CalculateDifficulty(int LevelDifficultyRandom)
        {
            if (words != null)
            {
				difficulty += words.Length * 100;
                for (int i = 0; i < words.Length; i++)
                {
                    difficulty += words[i].Length;
                }
                difficulty += UnityEngine.Random.Range(0, LevelDifficultyRandom);
            }
        }

        /// <summary>
        /// Adds count minus 12 for each word found in wi, so words seen fewer than 12 times lower
        /// the score. Example: counts 20, 5 and 13 add 8, -7 and 1, a total of 2. The score
        /// accumulates across calls.
        /// </summary>
        public void CalculateRepetativeValue(Dictionary<string, WordInfo> wi)
        {
            for (int i = 0; i < words.Length; i++)
            {
                if (wi.ContainsKey(words[i]))
                {
                    repetative += (wi[words[i]].count - 12);
                }
            }
        }

        /// <summary>
        /// New WordItems with zero counts that carry only the text, as SaveLevel needs.
        /// </summary>
        public List<WordItem> Items()
        {
            List<WordItem> lst = new List<WordItem>();
            for (int i = 0; i < words.Length; i++)
            {
                lst.Add(new WordItem { word = words[i] });
            }
            return lst;
        }

        /// <summary>
        /// Returns a new array on each call.
        /// </summary>
        public string[] Words()
        {
            List<string> w = new List<string>();
            for(int i = 0;i < words.Length; i++)
            {
                w.Add(words[i]);
            }
            return w.ToArray();
        }

        public string GetFirst()
        {
            return words[0];
        }

    }

    /// <summary>
    /// Mutable per-word state, shared between wordOptions and the levels that include it during
    /// BuildLevels.
    /// </summary>
    public class WordItem
    {
        /// <summary>
        /// Times the word was placed in a level or picked by FindWord; lower values are preferred.
        /// </summary>
        public int usedCount = 0;
        /// <summary>
        /// Nonzero once the word has served as a main word, after which FindMain skips it.
        /// </summary>
        public int mainCount = 0;
        public string word = string.Empty;

        public int Lenght
        {
            get
            {
                return word != null ? word.Length : 0;
            }
        }
    }

    int[] wordLens = new int[] { 3, 4, 5, 6, 7 };

    public TextAsset wordSource;

    public TextAsset jsonLevels;

    /// <summary>
    /// Word-to-occurrence data, cleared at the start of each RemoveRepetativeWords pass.
    /// </summary>
    Dictionary<string, WordInfo> wordCounts = new Dictionary<string, WordInfo>();

    public class WordInfo
    {
        public int count = 0;
        /// <summary>
        /// Indices into the level list, one per occurrence, so a word repeated inside a level lists
        /// that level twice.
        /// </summary>
        public List<int> levels = new List<int>();
    }

    /// <summary>
    /// Parses a levels array and scores it; with no levels field, the scoring pass runs on an empty
    /// list.
    /// </summary>
    public void RemoveRepetativeWords(string jsonString)
    {
        List<JSONLevel> _levels = new List<JSONLevel>();

        JSON levelData = new JSON(jsonString);
        if (levelData.HasField("levels"))
        {
            JSON[] l_levels = levelData.ToArray<JSON>("levels");
            for (int i = 0; i < l_levels.Length; i++)
            {
                _levels.Add(new JSONLevel(l_levels[i]));
            }
        }

        RemoveRepetativeWords(_levels);
    }

    public void RemoveRepetativeLevels()
    {
        RemoveRepetativeWords(jsonLevels.text);
    }

    public void RemoveDuplicateLevels()
    {
        RemoveDuplicateLevels(jsonLevels.text);
    }

    public void CheckIllegalLevels()
    {
        CheckIllegalLevels(jsonLevels.text);
    }

    /// <summary>
    /// Drops levels whose words cannot all be spelled from their longest word and writes the rest
    /// to Word_Levels_f_&lt;language&gt;.json. RemoveDuplicateLevels writes the same path, so
    /// whichever runs last wins.
    /// </summary>
    public void CheckIllegalLevels(string jsonString)
    {
        List<JSONLevel> _levels = new List<JSONLevel>();

        JSON levelData = new JSON(jsonString);
        if (levelData.HasField("levels"))
        {
            JSON[] l_levels = levelData.ToArray<JSON>("levels");
            for (int i = 0; i < l_levels.Length; i++)
            {
                _levels.Add(new JSONLevel(l_levels[i]));
            }
        }

        List<JSONLevel> remove = new List<JSONLevel>();
        for (int i = 0; i < _levels.Count; i++)
        {
            if (!_levels[i].IsValidLevel())
            {
                // Logs the index in the input list, before any removal.
                Debug.Log("Illegal level: " + i);
                remove.Add(_levels[i]);
            }
        }
        foreach (JSONLevel s in remove)
        {
            _levels.Remove(s);
        }

        string path = Path.Combine(UnityEngine.Application.dataPath, "Word_Levels_f_" + language.ToString() + ".json");
        using (Stream stream = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
        {
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("{ \"levels\" : [");
                for (int i = 0; i < _levels.Count; i++)
                {
                    SaveLevel(writer, _levels[i].Items(), i + 1 < _levels.Count);
                }
                writer.WriteLine("] }");
            }
        }
        Debug.Log("Illegal levels removed: " + remove.Count);
    }

    /// <summary>
    /// Compares every pair once and marks the later level of each matching pair, so the first
    /// occurrence in a group of matches stays. A level matched by several earlier ones is marked
    /// more than once.
    /// </summary>
    public void RemoveDuplicateLevels(string jsonString)
    {
        List<JSONLevel> _levels = new List<JSONLevel>();

        JSON levelData = new JSON(jsonString);
        if (levelData.HasField("levels"))
        {
            JSON[] l_levels = levelData.ToArray<JSON>("levels");
            for (int i = 0; i < l_levels.Length; i++)
            {
                _levels.Add(new JSONLevel(l_levels[i]));
            }
        }

        List<JSONLevel> remove = new List<JSONLevel>();
        for(int i = 0; i < _levels.Count; i++)
        {
            for(int j = i + 1; j < _levels.Count; j++)
            {
                if(JSONLevel.IsDuplicate(_levels[i], _levels[j]))
                {
                    remove.Add(_levels[j]);
                    Debug.Log("Level ["+ j+"|"+ i +"] is duplicate");
                }
            }
        }

        foreach (JSONLevel s in remove)
        {
            _levels.Remove(s);
        }

        string path = Path.Combine(UnityEngine.Application.dataPath, "Word_Levels_f_" + language.ToString() + ".json");
        using (Stream stream = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
        {
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("{ \"levels\" : [");
                for (int i = 0; i < _levels.Count; i++)
                {
                    SaveLevel(writer, _levels[i].Items(), i + 1 < _levels.Count);
                }
                writer.WriteLine("] }");
            }
        }
    }

    /// <summary>
    /// Counts every word across all levels, then rescores each level containing a word seen more
    /// than 15 times. CalculateRepetativeValue accumulates, so a level holding two such words, or
    /// one such word twice, is scored more than once.
    /// </summary>
    public void RemoveRepetativeWords(List<JSONLevel> wList)
    {
        wordCounts.Clear();
        for (int i = 0; i < wList.Count; i++)
        {
            string[] words = wList[i].Words();
            foreach (string s in words)
            {
                if (wordCounts.ContainsKey(s))
                {
                    wordCounts[s].count++;
                    wordCounts[s].levels.Add(i);
                }
                else
                {
                    WordInfo wInfo = new WordInfo();
                    wInfo.count = 1;
                    wInfo.levels.Add(i);
                    wordCounts.Add(s, wInfo);
                }
            }
        }

        foreach(string key in wordCounts.Keys)
        {
            if(wordCounts[key].count > 15)
            {
                foreach (int i in wordCounts[key].levels)
                {
                    JSONLevel level = wList[i];
                    level.CalculateRepetativeValue(wordCounts);
                }
            }
        }

        // Sorting a copy keeps wList in its order for IndexOf in the log; the highest score comes
        // first.
        List<JSONLevel> remove = new List<JSONLevel>(wList);
        remove.Sort((JSONLevel a, JSONLevel b) =>
        {
            if (a.repetative > b.repetative) return -1;
            else if (a.repetative < b.repetative) return 1;
            return 0;
        });

        for(int i = 0; i < remove.Count; i++)
        {
            // Reports each level with a positive score, by its index and first word.
            if(remove[i].repetative > 0)
            {
                Debug.Log("Level: "+ wList.IndexOf(remove[i])+" word: "+ remove[i].GetFirst());
            }
        }
    }
}
