namespace WordPiratesGame
{
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// One letter of a word on the board; its letter text stays hidden until the word is found.
    /// </summary>
    public class SnackLetter : MonoBehaviour
    {
        public TMP_Text letter;

        public string Letter
        {
            get => letter.text;

            set => letter.text = value;
        }
    }
}
