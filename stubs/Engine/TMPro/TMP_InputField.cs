// Stands in for TextMesh Pro's input field: holds the text the player typed.
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public enum ContentType { Standard, Name }

        public string text { get; set; } = "";
        public ContentType contentType { get; set; }
    }
}
