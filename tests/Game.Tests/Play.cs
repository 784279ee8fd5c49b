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
        public static string Boot()
        {
            string data = Path.Combine(Path.GetTempPath(), "wordgame-" + Guid.NewGuid().ToString("N"));
            Scenes.Boot(data);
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
