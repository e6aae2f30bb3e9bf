// Stand-in for TextMeshPro (namespace TMPro): a UI text that holds its string and colour; nothing is
// drawn. Only the members that src/ and the start call.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
        public Color color;

        public RectTransform rectTransform => (RectTransform)transform;
    }
}
