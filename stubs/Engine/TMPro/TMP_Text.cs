// Stands in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): they keep their text and styling.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center, MidlineLeft }

    public abstract class TMP_Text : MaskableGraphic
    {
        // No font is measured here: each line counts as the default font size.
        private const float LineHeight = 36f;

        public string text { get; set; } = "";
        public TextAlignmentOptions alignment { get; set; }
        public Material fontSharedMaterial { get; set; }
        public Material fontMaterial { get => fontSharedMaterial; set => fontSharedMaterial = value; }
        public float preferredHeight => string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * LineHeight;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
