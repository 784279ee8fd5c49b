using UnityEngine;

/// <summary>
/// Destroys its object after timer seconds.
/// </summary>
public class LineEffect : MonoBehaviour {

    public float timer;
   

	// Update is called once per frame
	void Update () {
        timer -= Time.deltaTime;
        if(timer < 0)
        {
            Destroy(this.gameObject);
        }
	}
}
