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
        protected Material m_Material;

        [SerializeField]
        Color m_Color = Color.white;

        [SerializeField]
        bool m_RaycastTarget = true;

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

        /// <summary>Whether touches can hit this graphic.</summary>
        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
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

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering
        {
            get { return material; }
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

        /// <summary>Fills one quad covering the rect, in the graphic's colour.</summary>
        protected virtual void OnFillVBO(List<UIVertex> vbo)
        {
            var r = GetPixelAdjustedRect();
            AddQuad(vbo, new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMax), color);
        }

        internal static void AddQuad(List<UIVertex> vbo, Vector2 min, Vector2 max, Color c)
        {
            var v = UIVertex.simpleVert;
            v.color = c;
            v.position = new Vector3(min.x, min.y);
            v.uv0 = new Vector2(0f, 0f);
            vbo.Add(v);
            v.position = new Vector3(min.x, max.y);
            v.uv0 = new Vector2(0f, 1f);
            vbo.Add(v);
            v.position = new Vector3(max.x, max.y);
            v.uv0 = new Vector2(1f, 1f);
            vbo.Add(v);
            v.position = new Vector3(max.x, min.y);
            v.uv0 = new Vector2(1f, 0f);
            vbo.Add(v);
        }

        public Rect GetPixelAdjustedRect()
        {
            return rectTransform == null ? new Rect() : rectTransform.rect;
        }

        /// <summary>Sizes the rect to the graphic's natural size (Image: its sprite).</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    /// <summary>A graphic that masks (stencils) can clip; masking draws nothing in the stand-in.</summary>
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField]
        bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set
            {
                if (m_Maskable == value)
                {
                    return;
                }
                m_Maskable = value;
                SetMaterialDirty();
            }
        }
    }
}
