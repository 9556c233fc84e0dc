// Stand-in for TextMesh Pro, which can't be had here: the text components with the members the
// game's scripts call. Nothing is drawn; the start prints the texts on screen.
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TMP_Text : Graphic
    {
        public string text;
        public float fontSize;
        public TextAlignmentOptions alignment;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
