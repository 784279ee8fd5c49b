using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// Beside the mediators: holds the settings they read, and starts the Mediator once they are
    /// all awake.
    /// </summary>
    public class MediatorSelector : MonoBehaviour
    {
        public static MediatorSelector Selector { get; private set; }

        public MediatorSettings Settings;

        void Awake()
        {
            Selector = this;
            if (Settings == null)
            {
                Settings = Resources.Load<MediatorSettings>("MediatorSettings");
            }
        }

        void Start()
        {
            Mediator.Init();
        }
    }
}
