/*
 * Text display for the word being spelled, reached through a static Instance and a TextMeshPro
 * component, both set in Start. Add appends a string and DelLast drops the last character. Clear
 * submits a non-empty word to WordSnackGameManager for checking, empties the text, then asks the
 * manager to create sea stars.
 */
using UnityEngine;

namespace WordPiratesGame
{
    public class WordWriter : MonoBehaviour
    {
        public static WordWriter Instance { get; private set; }

        private TMPro.TextMeshProUGUI textWord;

        void Start()
        {
            Instance = this;
            textWord = GetComponent<TMPro.TextMeshProUGUI>();
        }
        public string Word
        {
            get { return textWord.text; }
            set { textWord.text = value; }
        }
        public void Add(string c)
        {
            Word = Word + c;
        }
        public void DelLast()
        {
            if (Word.Length > 0)
                Word = Word.Substring(0, Word.Length - 1);
        }
        public void Clear()
        {
            // An empty word is neither checked nor followed by sea stars.
            if (!string.IsNullOrEmpty(Word))
            {
                WordSnackGameManager.Instance.CheckWord(Word);
                Word = string.Empty;

                WordSnackGameManager.Instance.CreateSeaStars();
            }
        }


    }
}
