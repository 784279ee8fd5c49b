/*
 * Plays a random clip from sounds through the attached AudioSource at random intervals, first
 * after 4 to 6 seconds and then every 4 to 10 seconds, unless the NatureSound preference is 1.
 */
using UnityEngine;

public class BirdSounds : MonoBehaviour
{
    public AudioClip[] sounds;
    private float timer;
    private AudioSource audioS;
    /// <summary>
    /// Static, so every instance shares one value; each Awake reloads it, and 1 stops playback.
    /// </summary>
    public static int isSoundOff;

    void Awake()
    {
        this.audioS = GetComponent<AudioSource>();
        this.timer = Random.Range(4f, 6f);
        isSoundOff = PlayerPrefs.GetInt("NatureSound");
    }

    void Update()
    {
        if(isSoundOff == 1)
        {
            return;
        }
        else
        {
        this.timer -= Time.deltaTime;
        if (this.timer < 0)
        {
            this.timer = Random.Range(4f, 10f);
            this.audioS.PlayOneShot(this.sounds[Random.Range(0, this.sounds.Length)]);
        }
    }
}
}
