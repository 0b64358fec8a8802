// Stand-in for the Unity engine (UnityEngine.RectOffset): padding of a layout group; plain data.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        [SerializeField]
        int m_Left;
        [SerializeField]
        int m_Right;
        [SerializeField]
        int m_Top;
        [SerializeField]
        int m_Bottom;

        /// <summary>
        /// Only a parameterless constructor; Unity also offers RectOffset(left, right, top,
        /// bottom).
        /// </summary>
        public RectOffset()
        {
        }

        public int left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }

        public int right
        {
            get { return m_Right; }
            set { m_Right = value; }
        }

        public int top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }

        public int bottom
        {
            get { return m_Bottom; }
            set { m_Bottom = value; }
        }

        public int horizontal
        {
            get { return left + right; }
        }

        public int vertical
        {
            get { return top + bottom; }
        }

        public override string ToString()
        {
            return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
        }
    }
}
