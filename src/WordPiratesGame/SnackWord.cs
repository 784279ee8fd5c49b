/*
 * Builds one SnackLetter child per character of word, each with its letter graphic hidden until
 * ShowText activates them all. Update grows the word from zero scale toward full size by shrinking
 * move by a tenth each frame.
 */
namespace WordPiratesGame
{
    using System.Collections.Generic;
    using UnityEngine;

    public class SnackWord : MonoBehaviour
    {
        public string word;
        public SnackLetter letterPrefab;
        public List<SnackLetter> letterList = new List<SnackLetter>();

        private Vector3 scale;
        private float move;

        private void Awake()
        {
            this.CreateWord(this.word);
        }

        public void CreateWord(string wrd)
        {
            this.word = wrd;

            for (int i = 0; i < this.word.Length; ++i)
            {
				string ch = this.word[i].ToString();

				SnackLetter letter = Instantiate(this.letterPrefab);
				letter.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                letter.Letter = ch;
                letter.transform.SetParent(this.transform);
                letter.letter.gameObject.SetActive(false);

                
                this.letterList.Add(letter);
            }

            this.scale = Vector3.one;
            // Setting move back to 1 restarts the grow-in from zero scale.
            this.move = 1.0f;
        }

        public void ShowText()
        {
            for (int i = 0; i < this.letterList.Count; ++i)
            {
                this.letterList[i].letter.gameObject.SetActive(true);
            }
        }

        private void Update()
        {

            // The decay is per frame, not per second: after 10 frames move is about 0.35, so the
            // word is at about 65% of full size.
            this.move *= 0.9f;
            Vector3 s = this.scale * (1.0f - this.move);
            this.transform.localScale = s;

        }
    }
}
