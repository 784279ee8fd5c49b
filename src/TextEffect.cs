/*
 * Animates a floating text that grows, fades and drifts away from a point, then destroys itself.
 * Setup must be called with the source point before the motion looks right, because Update moves
 * the object from its position at Setup toward that direction.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class TextEffect : MonoBehaviour
{
    public TMP_Text word;

    public Vector3 scale;
    private Color color;
    public float size;
    public float alpha;
    Vector3 origin;
    Vector3 direction;

    static TextEffect instance = null;
    public static TextEffect Instance
    {
        get
        {
            if (instance == null)
            {
                // Loads the prefab asset named "TextEffect" from Resources, so Instance is that
                // asset rather than a scene object.
                instance = Resources.Load<TextEffect>("TextEffect");
            }
            return instance;
        }
    }

    private void Awake()
    {
        scale = transform.localScale;
        size = 1.0f;
        alpha = 1.0f;
        // Keeps the starting colour so that Update changes only the alpha.
        color = word.color;
    }

    public void Setup(Vector3 origin)
    {
        this.origin = transform.position;
        // The drift points away from the given point, at 1.5 times its distance.
        direction = (transform.position - origin) * 1.5f;
    }

    // Update is called once per frame
    void Update()
    {
        // Growth is proportional to the current size, so the text enlarges faster as it grows.
        size += Time.deltaTime * size * 3;
        // Alpha falls from 1 to 0 in about 0.67 s; at alpha 0.25, the text has moved 0.75 of
        // direction from origin.
        alpha -= Time.deltaTime * 1.5f;
        if (alpha < 0.0f)
        {
            Destroy(gameObject);
        }
        else
        {
            color.a = alpha;
            word.color = color;
            transform.localScale = new Vector3(size, size, 1.0f);
            transform.position = origin + direction * (1.0f - alpha);

        }
    }
}
