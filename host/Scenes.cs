using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scenes' objects, since scene files are not written: one builder per scene the code names.
    /// A builder creates the objects and sets only the values that no code sets.
    /// </summary>
    public static class Scenes
    {
        public const string First = "launch";

        /// <summary>Starts the player on a data folder and loads the first scene.</summary>
        public static void Boot(string dataFolder)
        {
            Player.RegisterScene(First, BuildLaunch);
            Player.RegisterScene("mainScene", BuildMain);
            Player.Start(dataFolder);
            Player.LoadScene(First);
            Player.Flush();
        }

        static void BuildLaunch()
        {
            new GameObject("Launch", typeof(CanvasGroup), typeof(launchMenu));
        }

        static void BuildMain()
        {
        }
    }
}
