/*
 * Picks the CanvasScaler reference resolution on Start from the screen's height-to-width ratio. A
 * ratio below 2 uses the first entry of resolutions and any taller ratio uses the second, so the
 * array needs at least two entries. SetMatch derives the scaler's width/height match from the same
 * ratio and copies it into the static scalerValue.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class CanvasChanger : MonoBehaviour
{
    public CanvasScaler canvasScaler;

    public static float scalerValue;

    public Vector2[] resolutions;


    void Start ()
    {
        SetResolution();
    }

    void SetResolution()
    {
        float scale = ((float)Screen.height) / ((float)Screen.width);
        Debug.Log("Scale " + scale.ToString());

        // A 1080x1920 screen gives 1.78 and takes resolutions[0]; a 1080x2340 screen gives about
        // 2.17 and takes resolutions[1].
        if (scale < 2) {
            Debug.Log("Set Resolution " + resolutions[0].ToString());
            canvasScaler.referenceResolution = resolutions[0];
        } else {
            Debug.Log("Set Resolution " + resolutions[1].ToString());
            canvasScaler.referenceResolution = resolutions[1];
        }
    }

    void SetMatch()
    {
        float scale = ((float)Screen.height) / ((float)Screen.width);
		Debug.Log("Scale " + scale.ToString());
		
        if (scale > 1.78f)
        {
			// Mathf.Lerp clamps proc to 0..1. A ratio of 2.0 gives proc 0.43 and a match of about
			// 0.75. A ratio of 1.79 gives proc just under 1 and a match near 0.95. A ratio of
			// 2.1655 or more gives 0.6.
			float proc = (2.1655f - scale) * 2.6f;
            float matchWH = Mathf.Lerp(0.6f, 0.95f, proc);
            canvasScaler.matchWidthOrHeight = matchWH;
			scalerValue = matchWH;
		}
        else {
            canvasScaler.matchWidthOrHeight = 1;
            scalerValue = 1;
        }
    }
}
