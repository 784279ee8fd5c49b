/*
 * Opens an info text panel, holds it, then closes it, using a four-state machine. Show sets the
 * text and restarts in the Show state at zero height. Update raises progress at speed per second
 * through the animate curve, waits waitTime seconds, then lowers progress and deactivates the
 * object at zero, returning to None.
 */
namespace WordPiratesGame
{
    using TMPro;
    using UnityEngine;

    public class WordInfoPanel : MonoBehaviour
    {
        public enum State
        {
            None,
            Show,
            Wait,
            Hide
        }

        public string Text
        {
            get => this.textInfo.text;

            set => this.textInfo.text = value;
        }

        /// <summary>
        /// Only y is animated while x and z stay at 1, so the panel unfolds vertically.
        /// </summary>
        public float Scale
        {
            get => this.transform.localScale.y;

            set => this.transform.localScale = new Vector3(1, value, 1);
        }

        public TextMeshProUGUI textInfo;

        public AnimationCurve animate;

        public float speed = 1.0f;

        public float waitTime = 2.0f;

        private State state;

        private float progress;

        private float wait;

        private void Start()
        {
            this.Scale = 0;
        }

        public void Show(string text)
        {
            this.Text = text;
            this.gameObject.SetActive(true);
            this.state = State.Show;
            this.Scale = 0;
            this.progress = 0;
        }

        private void Update()
        {
            switch(this.state)
            {
                case State.Show:
                    // With speed 1 and waitTime 2, opening and closing take one second each, so
                    // the panel shows for about four seconds.
                    this.progress = Mathf.Clamp01(this.progress + Time.deltaTime * this.speed);
                    this.Scale = this.animate.Evaluate(this.progress);
                    if(this.progress >= 1.0f)
                    {
                        this.state = State.Wait;
                        this.wait = this.waitTime;
                    }
                    break;
                case State.Wait:
                    this.wait -= Time.deltaTime;
                    if(this.wait <= 0)
                    {
                        this.wait = 0;
                        this.state = State.Hide;
                    }
                    break;
                case State.Hide:
                    this.progress = Mathf.Clamp01(this.progress - Time.deltaTime * this.speed);
                    // Closing uses progress directly rather than the curve, so the panel shrinks
                    // linearly.
                    this.Scale = this.progress;
                    if(this.progress <= 0)
                    {
                        this.state = State.None;
                        this.gameObject.SetActive(false);
                    }
                    break;
            }


        }
    }
}
