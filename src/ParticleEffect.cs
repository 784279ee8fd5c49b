using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
    public float timer;

    // Update is called once per frame
    void Update()
    {
        // Destroys itself once the timer set in the inspector runs out; a timer of 0 or less
        // removes it on the next frame.
        timer -= Time.deltaTime;

        if (timer < 0.0f)
        {
            Destroy(gameObject);
        }
    }
}
