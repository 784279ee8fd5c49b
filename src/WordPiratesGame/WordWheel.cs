/*
 * Lays out a word's letters evenly around a circle and animates them between the centre and the
 * rim, spinning the wheel as they move. Create spawns one letter per character and sorts them by
 * random keys, so the characters land in shuffled slots. Update then runs a state machine driven
 * by move, a progress value from 0 to 1. Shuffle starts OrderHide, which collapses the letters,
 * calls Reorder once they reach the centre, and then expands them again through OrderShow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WordPiratesGame
{
    public class WordWheel : MonoBehaviour
    {
        public enum State
        {
            None,
            Show,
            Hide,
            OrderHide,
            OrderShow,
        }

        public string Word { get; private set; }
        /// <summary>
        /// Zero until Create sets Word; Create and Reorder divide 360 by this value.
        /// </summary>
        public int Count { get { return this.Word != null ? this.Word.Length : 0; } }

        public ParticleSystem[] seastarParticle;
        public BigLetter letterPrefab;

        private List<BigLetter> letters  = new List<BigLetter>();
        private RectTransform rectTransform;
        private float radius = 110.0f;
        private float rotation = 0.0f;
        /// <summary>
        /// Progress from 0 (collapsed) to 1 (fully out); Update uses it to scale the radius, the
        /// alpha and the wheel's spin.
        /// </summary>
        public float move = 0.0f;
        private float angle = 0.0f;
        private State state = State.None;


    
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

    
        /// <summary>
        /// Degrees are measured clockwise from straight up, because x takes the sine and y takes
        /// the cosine: 0 gives (0,1) and 90 gives (1,0).
        /// </summary>
        public Vector2 GetDirection(float angle)
        {
            angle *= Mathf.Deg2Rad;
            return new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
        }

        private int SortByValue(BigLetter a, BigLetter b)
        {
            if (a.Value < b.Value) return -1;
            if (a.Value > b.Value) return 1;
            return 0;
        }

        /// <summary>
        /// The integer Range excludes 99999, and the modulo folds the result into 0..max-1. These
        /// keys only decide the sort order, so duplicates are harmless.
        /// </summary>
        private int RandomValue(int max)
        {
            return UnityEngine.Random.Range(0, 99999) % max;
        }

        public void Hide()
        {
            state = State.Hide;
        }

        public void Create(string word) 
        {
            Word = word;
            angle = 360f / Count;

            // Half a slot of offset keeps the slots symmetric about the top; with 4 letters, angle
            // is 90 and the slots sit at -45, 45, 135 and 225.
            float startAngle = -angle * 0.5f;
            for (int i = 0; i < word.Length; i++)
            {
                BigLetter letter = Instantiate(letterPrefab);
                letter.Value = RandomValue(999);
                letter.Character = word[i].ToString();
                letter.transform.SetParent(transform);
                letters.Add(letter);
            }

            // Sorting by the random keys is what shuffles which character gets which slot.
            letters.Sort(new Comparison<BigLetter>(SortByValue));

            for(int i = 0; i < word.Length; i ++)
            {
                BigLetter letter = letters[i];
                letter.Direction = GetDirection(startAngle + (angle * i));
                // Letters start at the centre; the Show state moves them outward along Direction.
                letter.Position = Vector2.zero;
                letter.Rotation = UnityEngine.Random.Range(-20f, 20f);
            }

            move = 0;
            state = State.Show;
        }

        public void Shuffle()
        {
            if (state == State.None)
            {
                // A shuffle runs only when the wheel is idle and no touch line is being drawn, so
                // it cannot interrupt an animation or a drag.
                if (TouchLine.Instance.HasPoints == false) 
                {
                    SoundPlayer.PlaySound("shuffle", 1.0f);
                    state = State.OrderHide;
                    
                    for(var i =0; i< seastarParticle.Length; ++i)
                    {
                        if (!seastarParticle[i].gameObject.activeSelf)
                        {
                            seastarParticle[i].gameObject.SetActive(true);
                        }
                        // Stopping and clearing before Play restarts the effect from the
                        // beginning, even if it is already running.
                        seastarParticle[i].Stop();
                        seastarParticle[i].Clear();
                        seastarParticle[i].Play();
                    }


                }
            }
        }

        /// <summary>
        /// Update calls this when OrderHide reaches zero, so the letters are at the centre and
        /// their new directions take effect out of sight. Alpha is left as it is.
        /// </summary>
        public void Reorder()
        {
            SoundPlayer.PlaySound("loop", 1.0f);
            angle = 360f / Count;

            float startAngle = -angle * 0.5f;
            for (int i = 0; i < letters.Count; i ++)
            {
                letters[i].Value = RandomValue(999);
            }

            letters.Sort(new Comparison<BigLetter>(SortByValue));

            for(int i = 0; i < letters.Count; i ++)
            {
                BigLetter letter = letters[i];
                letter.Direction = GetDirection(startAngle + (angle * i));
                letter.Position = Vector2.zero;
                letter.Rotation = UnityEngine.Random.Range(-20f, 20f);
            }
        }

        public void Clear()
        {
            for (int i = 0; i < letters.Count; i ++)
            {
                GameObject.Destroy(letters[i].gameObject);
            }
            letters.Clear();
        }

        /// <summary>
        /// Each character takes the first unused letter that matches it, so a repeated character
        /// maps to separate letters. Unmatched characters are skipped: "AA" on a wheel with one A
        /// yields a single position.
        /// </summary>
        public Vector2[] GetWordLetterPositions(string word)
        {
            List<Vector2> positions = new List<Vector2>();
            List<BigLetter> temp = new List<BigLetter>(letters);

            for (int i = 0; i < word.Length; i ++)
            {
                string character = word[i].ToString();
                for(int j = 0; j < temp.Count; j ++)
                {
                    if (temp[j].Character == character)
                    {
                        positions.Add(temp[j].transform.position);
                        temp.RemoveAt(j);
                        break;
                    }
                }
            }

            return positions.ToArray();
        }

        void Update()
        {
            switch(state)
            {
            case State.Show:
                // At a rate of 3 per second, the animation takes about a third of a second.
                move = Mathf.Clamp01(move + (Time.deltaTime * 3.0f));
                for (int i = 0; i < letters.Count; i++)
                {
                    BigLetter letter = letters[i];
                    letter.Position = letter.Direction * radius * move;
                    letter.Alpha = move;
                }

                // The wheel turns once (0 to 360 degrees) as move goes from 0 to 1.
                rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

                if (move >= 1.0f)
                {
                    state = State.None;
                    // Only the first reveal after Create calls ShowHelp; the end of a shuffle does
                    // not.
                    WordSnackGameManager.Instance.ShowHelp();
                }
                break;

            case State.Hide:
                move = Mathf.Clamp01(move - (Time.deltaTime * 3.0f));
                for (int i = 0; i < letters.Count; i++)
                {
                    BigLetter letter = letters[i];
                    letter.Position = letter.Direction * radius * move;
                    letter.Alpha = move;
                }

                rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

                if (move <= 0.0f)
                {
                    state = State.None;
                }
                break;

            // Unlike Hide, this state leaves Alpha alone, so the letters stay visible while they
            // collapse and regroup.
            case State.OrderHide:
                move = Mathf.Clamp01(move - (Time.deltaTime * 3.0f));
                for (int i = 0; i < letters.Count; i++)
                {
                    BigLetter letter = letters[i];
                    letter.Position = letter.Direction * radius * move;
                }

                rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

                if (move <= 0.0f)
                {
                    state = State.OrderShow;
                    // The state is switched before Reorder, so the next frame expands the letters
                    // with their new directions.
                    Reorder();
                }
                break;

            case State.OrderShow:
                move = Mathf.Clamp01(move + (Time.deltaTime * 3.0f));
                for (int i = 0; i < letters.Count; i++)
                {
                    BigLetter letter = letters[i];
                    letter.Position = letter.Direction * radius * move;
                }
                rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

                if (move >= 1.0f)
                {
                    state = State.None;
                }
                break;
            }

        }
    }
}
