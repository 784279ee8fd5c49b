/*
 * Moves this object along a list of world points as a looping hint. Awake registers the Instance
 * and hides the object. Init loads the points, restarts from the first segment and shows it.
 * Update then lerps through each segment in turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpLine : MonoBehaviour
{

    public static HelpLine Instance {  get;  private set; }

    public int segment;
    public float t;
    public float speed = 0.5f;
    public bool show;
    public List<Vector2> points = new List<Vector2>();

    public Vector2 position;
    void Awake()
    {
        Instance = this;
        // An inactive object gets no Update calls, so nothing moves until Init reactivates it.
        gameObject.SetActive(false);
    }

    public void Init(Vector2[] pts)
    {
        points.Clear();
            points.AddRange(pts);
        this.segment = 0;
        this.t = 0;
        this.show = true;
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (this.segment + 1 < points.Count)
        {
            // At the default speed of 0.5, each segment takes two seconds. With fewer than two
            // points, the guard above skips all movement.
            this.t = Mathf.Clamp01(this.t + Time.deltaTime * this.speed);
            this.position = Vector2.Lerp(points[segment], points[segment + 1], t);
            this.transform.position = this.position;
            if (this.t >= 1.0f)
            {
                this.t = 0;
                this.segment++;
                // Once the last segment ends, the path starts again from the first point.
                if (this.segment + 1 >= points.Count)
                {
                    this.segment = 0;
                }
            }
        }
    }
}
