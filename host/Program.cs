using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// Starts the game: `--data DIR` (default data/) is the player's data folder, `--server DIR`
    /// the PlayFab server stand-in's folder (default: inside the data folder). Reads the host's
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
                    Console.WriteLine("error: " + e);
                }
            }
            return 0;
        }
    }
}
