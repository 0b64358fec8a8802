// Stand-in for the Unity engine UI (UnityEngine.UI.Graphic, MaskableGraphic): colour, material and vertex rebuilds; plain, draws nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the UI graphics. Changing what it shows marks it dirty; once a frame the canvas update
    /// (CanvasUpdateRegistry) calls UpdateGeometry, which fills the vertex list through OnFillVBO
    /// (the Unity 5.0 fill hook, kept for the classes that override it). Nothing is drawn.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        static Material defaultGraphicMaterial_;

        [SerializeField]
        Color m_Color = Color.white;

        RectTransform rectTransform_;
        bool vertsDirty_;
        bool materialDirty_;
        readonly List<UIVertex> vertices_ = new List<UIVertex>();

        protected Graphic()
        {
        }

        /// <summary>The material UI graphics use when none is set (shader "UI/Default").</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (defaultGraphicMaterial_ == null)
                {
                    defaultGraphicMaterial_ = new Material(Shader.Find("UI/Default"));
                    defaultGraphicMaterial_.name = "Default UI Material";
                }
                return defaultGraphicMaterial_;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color.Equals(value))
                {
                    return;
                }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (rectTransform_ == null)
                {
                    rectTransform_ = GetComponent<RectTransform>();
                }
                return rectTransform_;
            }
        }

        /// <summary>The nearest canvas above (or on) this object.</summary>
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive())
            {
                return;
            }
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive())
            {
                return;
            }
            vertsDirty_ = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive())
            {
                return;
            }
            materialDirty_ = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (gameObject.activeInHierarchy)
            {
                SetVerticesDirty();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            if (rectTransform != null)
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
            base.OnDisable();
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender)
            {
                return;
            }
            if (vertsDirty_)
            {
                UpdateGeometry();
                vertsDirty_ = false;
            }
            if (materialDirty_)
            {
                UpdateMaterial();
                materialDirty_ = false;
            }
        }

        public virtual void LayoutComplete()
        {
        }

        public virtual void GraphicUpdateComplete()
        {
        }

        protected virtual void UpdateMaterial()
        {
        }

        /// <summary>Refills the vertex list (OnFillVBO).</summary>
        protected virtual void UpdateGeometry()
        {
            vertices_.Clear();
            OnFillVBO(vertices_);
        }

        /// <summary>Fills the vertices of what the graphic shows; with nothing drawn, the base fills none.</summary>
        protected virtual void OnFillVBO(List<UIVertex> vbo)
        {
        }

        /// <summary>Sizes the rect to the graphic's natural size (Image: its sprite).</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    /// <summary>A graphic that masks (stencils) can clip; masking draws nothing in the stand-in.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
