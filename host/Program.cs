using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// Starts the game: `--data DIR` (default data/) is the player's data folder, `--server DIR`
    /// the PlayFab server stand-in's folder (default: inside the data folder). `editor METHOD FILE
    /// [LANGUAGE]` runs the level tool WordEditor instead. Otherwise it reads the host's
    /// commands from standard input, one a line, until quit or the end of the input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "data";
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data") data = args[i + 1];
                if (args[i] == "--server") Scenes.ServerFolder = args[i + 1];
            }
            if (args.Length >= 3 && args[0] == "editor")
            {
                Editor.Run(args[1], args[2], args.Length > 3 && !args[3].StartsWith("--") ? args[3] : null, data);
                return 0;
            }
            Scenes.Boot(data);
            StandIn.Player.Step();
            Console.Write(Commands.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Commands.Execute(line, Console.Out)) break;
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                }
            }
            return 0;
        }
    }
}
