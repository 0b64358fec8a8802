// Stand-in for the Unity engine UI (UnityEngine.UI.Image): sprite, fill and native size; plain, draws nothing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>Shows a sprite. Its natural size is the sprite's pixel size over the canvas's reference pixels per unit.</summary>
    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3,
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4,
        }

        [SerializeField]
        Sprite m_Sprite;

        [SerializeField]
        Type m_Type = Type.Simple;

        [SerializeField]
        bool m_PreserveAspect;

        [SerializeField]
        FillMethod m_FillMethod = FillMethod.Radial360;

        [SerializeField]
        float m_FillAmount = 1f;

        [SerializeField]
        bool m_FillClockwise = true;

        [SerializeField]
        int m_FillOrigin;

        Sprite overrideSprite_;

        protected Image()
        {
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>Shown instead of sprite while set.</summary>
        public Sprite overrideSprite
        {
            get { return overrideSprite_ != null ? overrideSprite_ : m_Sprite; }
            set
            {
                if (overrideSprite_ == value)
                {
                    return;
                }
                overrideSprite_ = value;
                SetAllDirty();
            }
        }

        public Type type
        {
            get { return m_Type; }
            set
            {
                if (m_Type == value)
                {
                    return;
                }
                m_Type = value;
                SetVerticesDirty();
            }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set
            {
                m_PreserveAspect = value;
                SetVerticesDirty();
            }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set
            {
                m_FillMethod = value;
                SetVerticesDirty();
            }
        }

        /// <summary>Shown part of a Filled image, 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                var v = Mathf.Clamp01(value);
                if (m_FillAmount == v)
                {
                    return;
                }
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }

        public bool fillClockwise
        {
            get { return m_FillClockwise; }
            set
            {
                m_FillClockwise = value;
                SetVerticesDirty();
            }
        }

        public int fillOrigin
        {
            get { return m_FillOrigin; }
            set
            {
                m_FillOrigin = value;
                SetVerticesDirty();
            }
        }

        /// <summary>Sprite pixels per canvas unit.</summary>
        public float pixelsPerUnit
        {
            get
            {
                var s = overrideSprite;
                if (s == null)
                {
                    return 1f;
                }
                var c = canvas;
                float reference = c != null ? c.referencePixelsPerUnit : 100f;
                return reference > 0f ? s.pixelsPerUnit / reference : 1f;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>Sizes the rect to the sprite (anchors collapsed, sizeDelta = sprite size).</summary>
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null)
            {
                return;
            }
            float ppu = pixelsPerUnit;
            var size = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = size;
            SetAllDirty();
        }

        /// <summary>A Filled image shows fillAmount of its rect along its fill (a radial fill is approximated by the same share).</summary>
        protected override void OnFillVBO(List<UIVertex> vbo)
        {
            var r = GetPixelAdjustedRect();
            var min = new Vector2(r.xMin, r.yMin);
            var max = new Vector2(r.xMax, r.yMax);
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount <= 0f)
                {
                    return;
                }
                if (m_FillMethod == FillMethod.Vertical)
                {
                    if (m_FillOrigin == 0)
                    {
                        max.y = min.y + r.height * m_FillAmount;
                    }
                    else
                    {
                        min.y = max.y - r.height * m_FillAmount;
                    }
                }
                else
                {
                    if (m_FillOrigin == 0)
                    {
                        max.x = min.x + r.width * m_FillAmount;
                    }
                    else
                    {
                        min.x = max.x - r.width * m_FillAmount;
                    }
                }
            }
            AddQuad(vbo, min, max, color);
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

        public virtual float preferredWidth
        {
            get { return overrideSprite == null ? 0f : overrideSprite.rect.width / pixelsPerUnit; }
        }

        public virtual float flexibleWidth
        {
            get { return -1f; }
        }

        public virtual float minHeight
        {
            get { return 0f; }
        }

        public virtual float preferredHeight
        {
            get { return overrideSprite == null ? 0f : overrideSprite.rect.height / pixelsPerUnit; }
        }

        public virtual float flexibleHeight
        {
            get { return -1f; }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }

        /// <summary>Every point of the rect hits the image.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }
    }
}
