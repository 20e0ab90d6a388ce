// Stand-in for TextMesh Pro's text component, not its code: the text is kept, not drawn.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;

        public void SetText(string sourceText) => text = sourceText;
    }
}
