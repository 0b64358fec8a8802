// Stand-in for the Unity engine UI (UnityEngine.UI.Image): sprite, fill and native size; plain, draws nothing.

namespace UnityEngine.UI
{
    /// <summary>Shows a sprite. Its natural size is the sprite's pixel size over the canvas's reference pixels per unit.</summary>
    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        [SerializeField]
        Sprite m_Sprite;

        [SerializeField]
        float m_FillAmount = 1f;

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

        /// <summary>Every point of the rect hits the image.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }
    }
}
