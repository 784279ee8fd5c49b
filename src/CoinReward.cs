/*
 * Fades a UI coin image out and then removes it. GiveCoin also destroys a child named CoinSparkle
 * and adds one to PlayerManager's coin count, while Hide only fades. Both spawn a copy of fadeout
 * under the parent at its center and start the fade. Update then lowers alpha by one per second,
 * and after three seconds it destroys both the particle copy and this object.
 */
using UnityEngine;

public class CoinReward : MonoBehaviour
{

    public UnityEngine.UI.Extensions.UIParticleSystem fadeout;
    private UnityEngine.UI.Image image;
    private bool fade;
    private UnityEngine.UI.Extensions.UIParticleSystem ps;
    private float alpha = 1.0f;
    private float time = 5;

    public void GiveCoin()
    {
        Transform g = transform.Find("CoinSparkle");
        if (g != null)
        {
            Destroy(g.gameObject);
        }
        else
        {
            Debug.Log("Not Found");
        }

        // The image is fetched here rather than in Awake, and Update reads it only after fade is
        // set.
        this.image = GetComponent<UnityEngine.UI.Image>();
        PlayerManager.Instance.Coins++;
        this.ps = Instantiate(this.fadeout, Vector3.zero, Quaternion.identity, transform.parent);
        UnityEngine.RectTransform psTransform = this.ps.GetComponent<UnityEngine.RectTransform>();
        psTransform.localPosition = Vector2.zero;
        psTransform.anchoredPosition = Vector2.zero;
        this.fade = true;
        this.time = 3.0f;
    }

    public void Hide()
    {
        this.image = GetComponent<UnityEngine.UI.Image>();
        this.ps = Instantiate(this.fadeout, Vector3.zero, Quaternion.identity, transform.parent);
        UnityEngine.RectTransform psTransform = this.ps.GetComponent<UnityEngine.RectTransform>();
        psTransform.localPosition = Vector2.zero;
        psTransform.anchoredPosition = Vector2.zero;
        this.fade = true;
        this.time = 3.0f;
    }

    // Update is called once per frame
    void Update()
    {

        if (fade)
        {
            // Alpha reaches zero after about one second, well before the three-second timer ends,
            // so the image stays invisible while the particles finish.
            alpha = Mathf.Clamp01(alpha - Time.deltaTime);
            this.image.color = new Color(1, 1, 1, alpha);
            time -= Time.deltaTime;
            if (time < 0)
            {
                Destroy(this.ps.gameObject);
                Destroy(gameObject);

            }
        }

    }
}
