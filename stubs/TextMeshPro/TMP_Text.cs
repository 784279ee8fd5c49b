// Stand-in for TextMeshPro: plain text components; the host's show prints their text.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public sealed class TextMeshProUGUI : TMP_Text { }

    /// <summary>The host's keyboard sets its text.</summary>
    public sealed class TMP_InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}
