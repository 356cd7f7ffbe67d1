// Stand-in for TextMesh Pro's TextMeshProUGUI: its text, colour and visible characters; the parsed text is
// the text without its rich-text tags.
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] string m_text = "";
        [UnityEngine.SerializeField] int m_maxVisibleCharacters = 99999;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public int maxVisibleCharacters
        {
            get => m_maxVisibleCharacters;
            set => m_maxVisibleCharacters = value;
        }

        public void ForceMeshUpdate() { }

        public string GetParsedText() => Regex.Replace(m_text, "<[^>]*>", "");

        internal string VisibleText()
        {
            string parsed = GetParsedText();
            return parsed.Length > m_maxVisibleCharacters ? parsed.Substring(0, m_maxVisibleCharacters) : parsed;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
