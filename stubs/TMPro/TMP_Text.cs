// Stand-in for TextMeshPro (TMPro): text components keep their text, colour and font size; textBounds measures the
// text plainly (nothing is rendered): each line is fontSize high, each character half fontSize wide, no wrapping.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get => m_text; set => m_text = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        public Bounds textBounds
        {
            get
            {
                if (string.IsNullOrEmpty(m_text)) return new Bounds(Vector3.zero, Vector3.zero);
                string[] lines = m_text.Split('\n');
                return new Bounds(Vector3.zero, new Vector3(lines.Max(l => l.Length) * m_fontSize * 0.5f, lines.Length * m_fontSize, 0f));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
