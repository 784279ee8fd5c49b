using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using CyveTix.Game.Data;
using UnityEngine;
using WordPiratesGame;
using Host;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game on a fresh data folder and runs host commands, as a player would.</summary>
    public static class Play
    {
        /// <summary>Starts the game as a new process would: the game's statics start anew. Unless
        /// asked for, today's fortune wheel counts as shown, so that it does not cover the game.</summary>
        public static string Boot(string data = null, string server = "", bool fortune = false)
        {
            data = data ?? NewFolder();
            LastData = data;
            ResetGameStatics();
            Scenes.ServerFolder = server;
            Scenes.Boot(data);
            if (!fortune && !UnityEngine.PlayerPrefs.HasKey("DailyFortune"))
                UnityEngine.PlayerPrefs.SetString("DailyFortune", DateTime.Now.Ticks.ToString());
            return data;
        }

        public static string LastData { get; private set; }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "wordgame-" + Guid.NewGuid().ToString("N"));
        }

        static System.Collections.Generic.Dictionary<FieldInfo, object> initial;

        /// <summary>Puts every static field of the game back to the value its type started with.</summary>
        static void ResetGameStatics()
        {
            if (initial == null)
            {
                Assembly game = typeof(PlayerManager).Assembly;
                var types = game.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
                types.AddRange(types.Select(t => t.BaseType).Where(b => b != null && b.IsGenericType && b.Assembly == game).Distinct().ToList());
                initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();
                foreach (Type type in types.Distinct())
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) initial[f] = f.GetValue(null);
                }
            }
            foreach (var field in initial)
            {
                if (field.Value is IEnumerable && !(field.Value is string))
                    field.Value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(field.Value, null);
                if (!field.Key.IsInitOnly) field.Key.SetValue(null, field.Value);
            }
        }

        /// <summary>Starts (or restarts on the same data folder) and waits past the launch scene.</summary>
        public static string BootToMain(string data = null, string server = "", bool fortune = false)
        {
            data = Boot(data, server, fortune);
            Run("wait 3.1");
            return data;
        }

        public static string Run(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines) Commands.Execute(line, output);
            return output.ToString();
        }

        /// <summary>The levels of the current language, as the game reads them.</summary>
        public static string[][] Levels()
        {
            var file = new JSON(File.ReadAllText(Path.Combine(Resources.Folder, "Word_Levels_f_" + I2.Loc.LocalizationManager.CurrentLanguage + ".json")));
            return file.ToArray<JSON>("levels").Select(l => l.ToArray<string>("words")).ToArray();
        }

        public static WordWheel Wheel { get { return UnityEngine.Object.FindObjectOfType<WordWheel>(); } }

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
    }
}
