// Stand-in for Unity UI (UnityEngine.UI): plain components holding the values the game sets; a
// button's onClick runs when the host presses it. No rendering.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public sealed class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool raycastTarget = true;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Animator animator { get { return GetComponent<Animator>(); } }
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
