/*
 * Keeps the UILineRenderer that traces a swipe across letter tiles. The points are stored in local
 * space, with one trailing point that follows the owning finger. AddPoint inserts each selected
 * tile before that trailing point, UpdatePoint moves it, DelLast removes the final point, and
 * ClearPoints bursts particles along each segment and then empties the line. After each change the
 * points are mirrored to TouchLineCopy, and CircleList moves its markers.
 */
namespace WordPiratesGame
{
    using UnityEngine;
    using UnityEngine.UI.Extensions;

    public class TouchLine : MonoBehaviour
    {
        public static TouchLine Instance { get; private set; }

        public CircleList circleList;

        private UILineRenderer lineRenderer;
        private RectTransform rectTransform;
        public ParticleSystem particles;

        private void Awake()
        {
            Instance = this;
            this.lineRenderer = GetComponent<UILineRenderer>();
            this.rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// BigLetter reads this to widen its hit area before the first letter is added.
        /// </summary>
        public bool HasPoints
        {
            get { return this.lineRenderer.Points.Length > 0; }
        }

        private void CreateParticle(Vector2 s, Vector2 e)
        {
            Vector2 d = (e - s);
            // dist is half the segment length and becomes the emitter radius. The shape is centred
            // on the midpoint and rotated along the segment, so particles span its length.
            // Segments of 20 units or less get no particles.
            float dist = d.magnitude / 2.0f;
            if (dist > 10)
            {
                float angle = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
                Vector2 a = (e + s) * 0.5f;
                ParticleSystem p = Instantiate(this.particles);
                ParticleSystem.ShapeModule sh = p.shape;
                sh.radius = dist;
                sh.rotation = new Vector3(0, 0, angle);
                sh.position = a;
                p.transform.SetParent(transform.parent, true);
                p.transform.localPosition = Vector3.zero;
                p.transform.localScale = Vector3.one;
            }
        }

        public void AddPoint(Vector2 p)
        {
            // Converts the incoming position into this transform's local space, where the line's
            // points live.
            p = this.rectTransform.InverseTransformPoint(p);

            var tpts = new System.Collections.Generic.List<Vector2>(this.lineRenderer.Points);
            // The first point is added twice: one copy stays on the tile and the other becomes the
            // trailing point that UpdatePoint drags.
            if (tpts.Count == 0)
            {
                tpts.Add(p);
                tpts.Add(p);
            }
            else
            {
                // For example, [A, finger] with B added becomes [A, B, finger].
                tpts.Insert(tpts.Count - 1, p);
            }

            this.lineRenderer.Points = tpts.ToArray();
            TouchLineCopy.Instance.CopyLine(lineRenderer.Points);
            circleList.SetCircles(this.lineRenderer);
        }

        public void DelLast()
        {
            if (this.lineRenderer.Points.Length > 0)
            {
                var tpts = new System.Collections.Generic.List<Vector2>(this.lineRenderer.Points);
                // The final point is removed only while more than two remain, so the starting pair
                // is kept; WordWriter then drops its last letter to match.
                if (tpts.Count > 2)
                {
                    tpts.RemoveAt(tpts.Count - 1);
                    this.lineRenderer.Points = tpts.ToArray();
                    TouchLineCopy.Instance.CopyLine(lineRenderer.Points);
                    circleList.SetCircles(this.lineRenderer);

                    WordWriter.Instance.DelLast();
                }
            }
        }

        public void ClearPoints()
        {
            if (this.lineRenderer.Points.Length > 0)
            {
                for (int i = 0; i < this.lineRenderer.Points.Length - 1; ++i)
                {
                    this.CreateParticle(this.lineRenderer.Points[i], this.lineRenderer.Points[i + 1]);
                }
                this.lineRenderer.Points = new Vector2[] { };
            }
            // The copy and the circle clearing run even when the line was already empty.
            TouchLineCopy.Instance.CopyLine(lineRenderer.Points);
            circleList.ClearPoints();
        }

        public void UpdatePoint(Vector2 p)
        {
            if (lineRenderer.Points != null && lineRenderer.Points.Length > 0)
            {
                Vector2 t = this.rectTransform.InverseTransformPoint(p);

                // This writes into the existing array instead of through the Points setter, so
                // SetAllDirty forces a redraw.
                this.lineRenderer.Points[this.lineRenderer.Points.Length - 1] = t;
                this.lineRenderer.SetAllDirty();
                TouchLineCopy.Instance.CopyLine(lineRenderer.Points);
                circleList.SetTouchCircle (t);
            }
        }

        private void MultiTouchControl()
        {
            foreach (Touch touch in Input.touches)
            {
                // Only the finger that owns the swipe drags the trailing point.
                if (touch.fingerId == BigLetter.fingerId)
                {
                    this.UpdatePoint(touch.position);
                }
            }
        }

        private void MouseTouchControl()
        {
            // While the left button is held, the mouse drives the trailing point.
            if (Input.GetMouseButton(0))
            {
                this.UpdatePoint(Input.mousePosition);
            }
        }

        private void Update()
        {
            this.MultiTouchControl();
        }
    }
}
