// Stand-in for TextMesh Pro's text, kept and not drawn; not its code.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;

        public void SetText(string sourceText) => text = sourceText;
    }
}
