/*
 * Runs a prize wheel as a per-frame state machine driven by PlayButton. A press in None starts
 * Rotate. The next frame starts the arrow animation and a looping sound and enters Swing for a
 * random 2 to 3 s. SlowDown then lowers speed until the arrow is snapped to the nearest prize
 * point in FindPlace. Collect relabels the button and enters Wait, where the next press credits
 * coinsPrices at that point's index, turns on the coin effects and closes WheelDialog. Prize
 * points and coinsPrices are matched by index.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class Wheel : MonoBehaviour
{
    public enum State
    {
        None,
        Rotate,
        Swing,
        SlowDown,
        FindPlace,
        Collect,
        Wait
    };

    public AudioClip stopSound;
    public ParticleSystem coinMaker;
    public ParticleSystem coinShadow;

    RectTransform rt;

    public float speed;
    public float swingTime;
    public float maxSpeed;
    public int[] coinsPrices;
    public int coinsIndex;

    public Animator arrowAnimator;
    public Transform[] prizePoints;
    public Transform arrowTransform;
    Vector3 targetPosition;
    Vector3 targetAngle;
    Vector3 startPosition;
    Vector3 startAngle;
    float move;

    int selectedPrize;

    State state;

    AudioSource audioS;

    public TextMeshProUGUI buttonText;
    public Button collectButton;
    int oldNumber;
    int newNumber;

    private void Awake()
    {
        audioS = GetComponent<AudioSource>();
        rt = GetComponent<RectTransform>();
        // Speed is reset to 2 on every Awake, whatever the inspector holds.
        speed = 2.0f;
        maxSpeed = Random.Range(3, 4.5f);

        buttonText.text = I2.Loc.ScriptLocalization.spin;
    }

    private void Update()
    {
        switch (state)
        {
            // Runs for a single frame, because it moves straight on to Swing.
            case State.Rotate:
                {
                    state = State.Swing;
                    arrowAnimator.Play("Arrow");
                    arrowAnimator.speed = speed;
                    swingTime = Random.Range(2f, 3f);
                    // At the starting speed of 2 the volume is 0.5, and it follows speed down
                    // during SlowDown.
                    audioS.volume = speed * 0.25f;
                    audioS.pitch = 0.9f;
                    audioS.Play();
                }
                break;

            case State.Swing:
                {
                    swingTime -= Time.deltaTime;
                    // Keeps oldNumber set to the prize point nearest the arrow at each frame.
                    newNumber = FindPrize(arrowTransform);
                    if (newNumber != oldNumber)
                    {
                        oldNumber = newNumber;
                    }

                    if (swingTime <= 0.0f) state = State.SlowDown;
                }
                break;

            case State.SlowDown:
                {
                    // From a speed of 2 it takes about (2 − 0.1) / 0.35 ≈ 5.4 s to reach the 0.1
                    // stop threshold.
                    speed -= Time.deltaTime * 0.35f;
                    // Lerp clamps its factor to [0, 1], so the pitch stays 0.9 until speed falls
                    // below 1, then drops to about 0.675 at 0.1.
                    audioS.pitch = Mathf.Lerp(0.65f, 0.9f, speed);
                    audioS.volume = speed * 0.25f;
                    newNumber = FindPrize(arrowTransform);
                    if (newNumber != oldNumber)
                    {
                        oldNumber = newNumber;
                    }

                    if (speed < 0.1f)
                    {
                        audioS.Stop();
                        audioS.pitch = 1.0f;
                        audioS.volume = 1.0f;
                        audioS.loop = false;
                        speed = 0.0f;
                        state = State.FindPlace;
                        // Disabling the animator stops it from overwriting the transform that
                        // FindPlace now moves by hand.
                        arrowAnimator.enabled = false;
                        selectedPrize = FindPrize(arrowTransform);
                        startPosition = arrowTransform.position;
                        startAngle = arrowTransform.localEulerAngles;
                        targetPosition = prizePoints[selectedPrize].position;
                        targetAngle = prizePoints[selectedPrize].localEulerAngles;
                        // A full turn is added to the target z, so the raw Euler interpolation in
                        // FindPlace runs toward an equivalent angle one turn higher.
                        targetAngle.z += 360.0f;
                        move = 1.0f;
                    }

                    arrowAnimator.speed = speed;
                }
                break;

            case State.FindPlace:
                {
                    // Move runs from 1 to 0 at 2 per second, so the snap takes 0.5 s.
                    move -= Time.deltaTime * 2.0f;
                    if (move < 0.0f)
                    {
                        audioS.PlayOneShot(stopSound);
                        move = 0.0f;
                        state = State.Collect;
                    }

                    // At move = 1 the result is the start and at 0 the target, so the arrow moves
                    // in a straight line between them.
                    Vector3 nPos = targetPosition - (targetPosition - startPosition) * move;
                    Vector3 nAng = targetAngle - (targetAngle - startAngle) * move;

                    arrowTransform.position = nPos;
                    arrowTransform.localEulerAngles = nAng;
                }
                break;

            // Runs one frame, then waits in Wait for the collect press.
            case State.Collect:
                {
                    collectButton.animator.Play("BlimButton");
                    buttonText.text = I2.Loc.ScriptLocalization.collect;
                    coinsIndex = selectedPrize;
                    state = State.Wait;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the index of the nearest prize point, with ties going to the lower index; an empty
    /// array gives −1.
    /// </summary>
    int FindPrize(Transform tr)
    {
        int bestIndex = -1;
        float metric = float.MaxValue;
        for (int i = 0; i < prizePoints.Length; i++)
        {
            float d = (tr.position - prizePoints[i].position).magnitude;
            if (d < metric)
            {
                metric = d;
                bestIndex = i;
            }
        }
        return bestIndex;
    }

    public void PlayButton()
    {
        switch (state)
        {
            case State.None:
                {
                    state = State.Rotate;
                }
                break;

            // This applies only while the state is still Rotate, which lasts until the next Update
            // moves it to Swing.
            case State.Rotate:
                {
                    arrowAnimator.Play("ArrowStop");
                }
                break;

            case State.Wait:
                {
                    coinShadow.gameObject.SetActive(true);
                    coinMaker.gameObject.SetActive(true);
                    state = State.None;
                    Debug.Log("PRICE: " + coinsPrices[coinsIndex]);
                    // The index comes from selectedPrize, copied in Collect.
                    PlayerManager.Instance.Coins += coinsPrices[coinsIndex];
                    if (WheelDialog.Instance != null)
                    {
                        WheelDialog.Instance.Close();
                    }
                }
                break;
        }
    }
}
