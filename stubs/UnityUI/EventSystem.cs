// Stand-in for Unity UI's event system (UnityEngine.EventSystems): the current one and its drag
// threshold.
namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : Behaviour
    {
        static EventSystem active;
        public int pixelDragThreshold = 10;

        public static EventSystem current { get { return active != null ? active : active = FindObjectOfType<EventSystem>(); } }
    }
}
