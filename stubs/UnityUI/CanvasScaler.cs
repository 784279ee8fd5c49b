// Stand-in for Unity UI (UnityEngine.UI): plain components holding the values the game sets.
namespace UnityEngine.UI
{
    public sealed class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
}
