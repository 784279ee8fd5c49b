/*
 * Drives one letter tile of a swipe wheel. Each frame it checks touches, and a finger that comes
 * within the tile's radius selects it, adds its position to TouchLine and adds its character to
 * WordWriter. The static fingerId records which finger owns the current swipe and is shared by all
 * tiles, so other fingers cannot add letters while it is set. When the owning finger lifts or is
 * cancelled, fingerId returns to -1, and each selected tile that handles that touch clears
 * WordWriter and deselects. Update also scales the tile along its curves and applies a decaying
 * wobble started by ShakeIt.
 */
namespace WordPiratesGame
{
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI.Extensions;

    public class BigLetter : MonoBehaviour
    {
        public TMP_Text word;
        public float size;
        public float radius;
        public float angle;
        public float upSpeed;
        public float downSpeed;
        public bool isInside;
        public AnimationCurve scaleCurve;
        public AnimationCurve downCurve;
        private Vector3 scale;
        private RectTransform rectTransform;
        private CanvasGroup canvasGroup;
        private Vector3 localAngle;

		public static List<BigLetter> bigLetters = new List<BigLetter>();

		public string Character
        {
            get => word.text;

            set => word.text = value;
        }

        public Vector2 Position
        {
            get => rectTransform.localPosition;

            set => rectTransform.localPosition = value;
        }

        public float Alpha
        {
            get => canvasGroup.alpha;

            set => canvasGroup.alpha = value;
        }

        public int Value { get; set; }

        public Vector2 Direction { get; set; }

        /// <summary>
        /// Holds only the base z angle. Update writes it to localEulerAngles each frame and adds
        /// any shake offset on top.
        /// </summary>
        public float Rotation
        {
            get => localAngle.z;

            set => this.localAngle = new Vector3(0, 0, value);
        }

        public bool shake = false;
        private float shakeTimer = 0;
        private float maxShaker = 0;
        private float shakeSize = 0;
        private bool isShaking = false;

        /// <summary>
        /// t is the shake length in degrees of sine phase, drained at 720 per second. ShakeIt(720,
        /// 20) therefore lasts one second and swings through two full sine cycles, with an
        /// amplitude that starts at 20 degrees and falls linearly to zero.
        /// </summary>
        public void ShakeIt(float t, float s)
        {
            this.isShaking = true;
            this.maxShaker = t;
            this.shakeTimer = t;
            this.shakeSize = s;
            shake = true;
        }
        

        private void Awake()
        {
            this.rectTransform = this.GetComponent<RectTransform>();
            this.canvasGroup = this.GetComponent<CanvasGroup>();
            this.scale = transform.localScale;

            // The hit radius scales with screen height; at 1080 pixels it is 43.2.
            this.radius = Screen.height / 25.0f;
        }

		/// <summary>
		/// Multis the touch control.
		/// </summary>
		private void MultiTouchControl()
		{

			foreach (Touch touch in Input.touches)
			{
				/// look for a touch that is not over any unity canvas gui
				if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
				{
					MultiTouchHandle(touch);
				}
			}
		}

		/// <summary>
		/// Multis the touch handle.
		/// </summary>
		/// <param name="touch">Touch.</param>
		private void MultiTouchHandle(Touch touch)
        {
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    // A swipe can start only when no finger owns the wheel, and this finger then
                    // becomes the owner.
                    if (BigLetter.fingerId == -1 && TouchInside(touch) && this.isInside == false)
                    {
                        SoundPlayer.PlaySound("letter", 0.8f);
                        this.isInside = true;
                        BigLetter.fingerId = touch.fingerId;
                        this.isShaking = true;
                        this.ShakeIt(720, 20);
                        TouchLine.Instance.AddPoint(this.transform.position);
                        WordWriter.Instance.Add(this.Character);
					}
                    break;
                case TouchPhase.Moved:
                    // With no owner yet, a finger dragged onto a tile claims ownership, so a swipe
                    // can begin with a drag instead of a tap.
                    if (BigLetter.fingerId == -1)
                    {
                        if (TouchInside(touch) && this.isInside == false)
                        {
                            SoundPlayer.PlaySound("letter", 0.8f);
                            this.isInside = true;
                            BigLetter.fingerId = touch.fingerId;
                            this.isShaking = true;
                            TouchLine.Instance.AddPoint(this.transform.position);
                            WordWriter.Instance.Add(this.Character);
						}
					}
					else if (BigLetter.fingerId == touch.fingerId)
					{
						// The owning finger adds each new tile it passes over. A tile that is
						// already selected is skipped until the swipe ends.
						if (TouchInside(touch) && this.isInside == false)
						{
							SoundPlayer.PlaySound("letter", 0.8f);
							this.isInside = true;
							this.isShaking = true;
							TouchLine.Instance.AddPoint(this.transform.position);
							WordWriter.Instance.Add(this.Character);

						}
					}
					break;

                // Only the owning finger ending or cancelled clears the line; other fingers
                // lifting are ignored.
                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                    if (BigLetter.fingerId == touch.fingerId)
                    {
                        BigLetter.fingerId = -1;
                        TouchLine.Instance.ClearPoints();
                    }
                    break;
            }

            // In the frame the owner lifts, the first tile to handle that touch resets fingerId.
            // Every later tile that handles it sees -1 here and deselects too.
            if (this.isInside == true && BigLetter.fingerId == -1)
            {
                this.ShakeIt(720, 20);
                WordWriter.Instance.Clear();
                this.isInside = false;
            }
        }

        /// <summary>
        /// Measures the distance between the tile's transform position and the touch position.
        /// Before the line has any points, the limit is 1.5 times the radius; for example, radius
        /// 40 allows 60 for the first letter and 40 after that.
        /// </summary>
        public bool TouchInside(Touch touch)
        {
            float distance = Vector2.Distance(this.transform.position, touch.position);
            float pad = TouchLine.Instance.HasPoints ? 0 : this.radius * 0.5f;
            return distance < this.radius + pad;
        }

        private void MouseTouchControl()
        {
            if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButton(0) && this.isInside == false)
            {

                Vector2 touch = Input.mousePosition;
                Vector2 position = this.transform.position;

                float distance = Vector2.Distance(touch, position);
                // The mouse uses a fixed 20-pixel allowance for the first letter, not a share of
                // the radius.
                float pad = TouchLine.Instance.HasPoints ? 0 : 20;
                if (distance < this.radius + pad)
                {
                    SoundPlayer.PlaySound("letter", 0.8f);
                    this.isInside = true;
                    this.isShaking = true;
                    this.ShakeIt(720, 20);
                    TouchLine.Instance.AddPoint(position);
                    WordWriter.Instance.Add(this.Character);
				}
			}
			

            // Releasing the button clears the whole line and deselects this tile.
            if (Input.GetMouseButtonUp(0) && this.isInside == true)
            {
                TouchLine.Instance.ClearPoints();

                this.ShakeIt(720, 20);
                WordWriter.Instance.Clear();
                this.isInside = false;
            }
        }

        private void Update()
        {
			MultiTouchControl();
            float s = 0;
            // Here angle is a 0 to 1 curve input, not a rotation. It rises at upSpeed while the
            // tile is selected and falls at downSpeed otherwise.
            if (this.isInside == true)
            {
                this.angle += Time.deltaTime * this.upSpeed;
                if (this.angle > 1.0f)
                {
                    this.angle = 1.0f;
                }

                s = this.scaleCurve.Evaluate(this.angle) * this.size;
            }
            else
            {
                this.angle -= Time.deltaTime * this.downSpeed;
                if (this.angle < 0.0f)
                {
                    this.angle = 0.0f;
                }

                s = this.downCurve.Evaluate(this.angle) * this.size;
            }

            // s is added to every axis of the scale saved in Awake, so a curve value of 0 gives
            // the original size.
            Vector3 scale = this.scale + Vector3.one * s;
            this.transform.localScale = scale;
            if (this.shake)
            {
                if (this.isShaking)
                {
                    // The drain rate is fixed at 720 per second whatever maxShaker is, so a shake
                    // lasts t/720 seconds.
                    this.shakeTimer -= Time.deltaTime * 720;
                    if (this.shakeTimer < 0.0f)
                    {
                        this.shake = false;
                        this.isShaking = false;

                    }

                    Vector3 ea = this.localAngle;
                    // For example, with t 720 and size 20, after 90 degrees have elapsed the timer
                    // is 630: sin(630°) is -1 and 630/720 is 0.875, which gives an offset of -17.5
                    // degrees.
                    ea.z += Mathf.Sin(this.shakeTimer * Mathf.Deg2Rad) * this.shakeSize * (this.shakeTimer / this.maxShaker);


                    this.transform.localEulerAngles = ea;
                }
                else
                {
                    this.transform.localEulerAngles = this.localAngle;
                }
            }
            else
            {
                this.transform.localEulerAngles = this.localAngle;
            }
		}

		/// <summary>
		/// -1 means no finger owns the current swipe.
		/// </summary>
		public static int fingerId = -1;
	}
}
