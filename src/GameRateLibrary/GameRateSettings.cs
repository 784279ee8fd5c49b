using UnityEngine;

namespace GameRateLibrary
{
    /// <summary>
    /// When the rate box prompts and where rating leads (Resources/GameRateSettings).
    /// </summary>
    public class GameRateSettings : ScriptableObject
    {
        public bool AutoOpen = true;
        public int HowOftenDays = 30;
        public int HowManyDays = 5;
        public int HowManySessions = 5;
        public string RateLink;

        public static GameRateSettings Settings
        {
            get { return Resources.Load<GameRateSettings>("GameRateSettings"); }
        }

        /// <summary>
        /// Whether the rate box prompts by itself, at start and on pause.
        /// </summary>
        public static bool OpenRateBox()
        {
            return Settings != null && Settings.AutoOpen;
        }

        public void OpenRateLink()
        {
            Application.OpenURL(RateLink);
        }
    }
}
