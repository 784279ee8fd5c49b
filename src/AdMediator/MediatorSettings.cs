using System.Collections.Generic;
using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// The game's ad contents and how they are served (Resources/MediatorSettings).
    /// </summary>
    public class MediatorSettings : ScriptableObject
    {
        public string ApplicationId;
        public ViewMode ViewMode;
        public MediatorStore Store;
        public List<string> TestDevices = new List<string>();
        public List<AdContent> Contents = new List<AdContent>();

        public AdContent GetContent(string adId)
        {
            return Contents.Find(content => content.Id == adId);
        }
    }
}
