// Stand-in for Unity UI's event system (UnityEngine.EventSystems): the current one and its drag
// threshold.
namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : Behaviour
    {
        static EventSystem active;
        public int pixelDragThreshold = 10;

        public static EventSystem current { get { return active != null ? active : active = FindObjectOfType<EventSystem>(); } }

        /// <summary>Whether the finger is over an active image that takes raycasts.</summary>
        public bool IsPointerOverGameObject(int pointerId = -1)
        {
            Vector2 p = Input.mousePosition;
            foreach (UI.Image image in FindObjectsOfType<UI.Image>())
            {
                if (!image.raycastTarget || !image.enabled || !(image.transform is RectTransform rt)) continue;
                Vector3 local = rt.InverseTransformPoint(p);
                if (rt.rect.x <= local.x && local.x <= rt.rect.x + rt.rect.width && rt.rect.y <= local.y && local.y <= rt.rect.y + rt.rect.height) return true;
            }
            return false;
        }
    }
}
