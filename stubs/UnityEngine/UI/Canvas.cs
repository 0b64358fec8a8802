// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, ICanvasRaycastFilter): plain, draws nothing.
namespace UnityEngine
{
    /// <summary>
    /// The root of a UI tree. A screen-space root canvas's rect covers the screen (Screen.width x
    /// Screen.height divided by scaleFactor). Layout and graphic rebuilds run after LateUpdate each frame
    /// (CanvasUpdateRegistry).
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        float scaleFactor_ = 1f;

        Canvas()
        {
        }

        public float referencePixelsPerUnit { get; set; } = 100f;

        /// <summary>Canvas units per screen pixel of a screen-space root canvas (1 unless a scaler sets it).</summary>
        public float scaleFactor
        {
            get { return scaleFactor_; }
            set { scaleFactor_ = value > 0f ? value : 1f; }
        }

        /// <summary>True when no enabled canvas is above this one.</summary>
        public bool isRootCanvas
        {
            get
            {
                var t = transform.parent;
                return t == null || t.GetComponentInParent<Canvas>() == null;
            }
        }

        /// <summary>The topmost canvas above this one, or this one.</summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }
    }

    /// <summary>Lets an object decide whether a pointer at a screen point hits it.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>
    /// Fades and blocks a UI subtree: a group whose blocksRaycasts is off keeps touches from the
    /// objects below it (see EventSystem.IsTouchable); interactable off makes its Selectables inert.
    /// </summary>
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        float alpha_ = 1f;

        CanvasGroup()
        {
            interactable = true;
            blocksRaycasts = true;
        }

        public float alpha
        {
            get { return alpha_; }
            set { alpha_ = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; }

        public bool blocksRaycasts { get; set; }

        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return blocksRaycasts;
        }
    }
}
