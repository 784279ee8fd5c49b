using System;
using System.IO;
using Host;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game on a fresh data folder and runs host commands, as a player would.</summary>
    public static class Play
    {
        public static string Boot(string data = null)
        {
            data = data ?? Path.Combine(Path.GetTempPath(), "wordgame-" + Guid.NewGuid().ToString("N"));
            Scenes.Boot(data);
            return data;
        }

        /// <summary>Starts (or restarts on the same data folder) and waits past the launch scene.</summary>
        public static string BootToMain(string data = null)
        {
            data = Boot(data);
            Run("wait 3.1");
            return data;
        }

        public static string Run(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines) Commands.Execute(line, output);
            return output.ToString();
        }
    }
}
