// Stand-in for the Unity engine UI (UnityEngine.UI.Text): the string and its style; sizes are rough estimates, nothing is drawn.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    /// <summary>
    /// Holds a string, its font, size and alignment. With no glyphs to measure, the preferred size is
    /// an estimate: each character half the font size wide, each line fontSize * lineSpacing high
    /// (rich-text tags are not counted).
    /// </summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        static readonly Regex tags_ = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField]
        Font m_Font;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        int m_FontSize = 14;

        [SerializeField]
        TextAnchor m_Alignment = TextAnchor.UpperLeft;

        [SerializeField]
        float m_LineSpacing = 1f;

        [SerializeField]
        bool m_RichText = true;

        protected Text()
        {
        }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? string.Empty;
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value)
                {
                    return;
                }
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value)
                {
                    return;
                }
                m_FontSize = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set
            {
                if (m_Alignment == value)
                {
                    return;
                }
                m_Alignment = value;
                SetVerticesDirty();
            }
        }

        string[] VisibleLines()
        {
            var s = m_RichText ? tags_.Replace(m_Text, string.Empty) : m_Text;
            return s.Split('\n');
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth
        {
            get { return 0f; }
        }

        /// <summary>Longest line times half the font size.</summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in VisibleLines())
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * m_FontSize * 0.5f;
            }
        }

        public virtual float flexibleWidth
        {
            get { return -1f; }
        }

        public virtual float minHeight
        {
            get { return 0f; }
        }

        /// <summary>Line count times fontSize * lineSpacing.</summary>
        public virtual float preferredHeight
        {
            get { return string.IsNullOrEmpty(m_Text) ? 0f : VisibleLines().Length * m_FontSize * m_LineSpacing; }
        }

        public virtual float flexibleHeight
        {
            get { return -1f; }
        }
    }
}
