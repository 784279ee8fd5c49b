namespace WordPiratesGame
{
    using UnityEngine;
    using UnityEngine.UI.Extensions;

    /// <summary>
    /// A second line that repeats the drag line's points.
    /// </summary>
    public class TouchLineCopy : MonoBehaviour
    {
        public static TouchLineCopy Instance { get; private set; }

        private UILineRenderer lineRenderer;

        private void Awake()
        {
            Instance = this;
            this.lineRenderer = GetComponent<UILineRenderer>();
        }

        /// <summary>
        /// The points are copied, since the drag line edits its own array in place.
        /// </summary>
        public void CopyLine(Vector2[] points)
        {
            this.lineRenderer.Points = (Vector2[])points.Clone();
        }
    }
}
