// Stand-in for the Unity engine (UnityEngine.RectTransformUtility): screen points and rects, for canvases that cover the screen.
namespace UnityEngine
{
    /// <summary>
    /// Screen pixels map onto the root canvas: a screen-space root canvas covers the screen with its
    /// lower-left corner at pixel (0, 0). The camera argument is not needed for that and is ignored.
    /// </summary>
    public static class RectTransformUtility
    {
        /// <summary>The point of the rect's plane under a screen point, in the rect's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }
            var root = RootCanvasRect(rect);
            Vector3 world;
            if (root == null)
            {
                world = screenPoint;
            }
            else
            {
                var local = screenPoint + root.rect.min;
                world = root.TransformPoint(new Vector3(local.x, local.y, 0f));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        /// <summary>Screen pixels of a world point on the canvas above t (the inverse of ScreenPointToLocalPointInRectangle).</summary>
        internal static Vector2 CanvasWorldToScreen(Transform t, Vector3 world)
        {
            var root = RootCanvasRect(t);
            if (root == null)
            {
                return world;
            }
            Vector2 local = root.InverseTransformPoint(world);
            return local - root.rect.min;
        }

        static RectTransform RootCanvasRect(Transform t)
        {
            var canvas = t.GetComponentInParent<Canvas>();
            return canvas == null ? null : canvas.rootCanvas.transform as RectTransform;
        }
    }
}
