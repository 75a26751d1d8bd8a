// Stand-in for TextMesh Pro's text components (outside code that cannot run here): text and colour kept, nothing drawn.
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        // The text without its rich-text tags.
        public string GetParsedText()
        {
            return Regex.Replace(text ?? "", "<[^>]*>", "");
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
