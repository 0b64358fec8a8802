/*
 * Scales, places and scrolls the far background layers to follow the camera every frame. Its scale
 * comes from the camera's projection and zoom sizes, and its local y is set to minus the
 * orthographic size. Each layer gets a horizontal offset from two sources: the camera's position
 * along this object's right axis and the camera's yaw, both scaled by the layer's scrollRatio. The
 * layer's scroller is then updated at once.
 */
using UnityEngine;

public class FarBackground : MonoBehaviour
{
    public BgInfo[] bgs;

    ColorMultiplier color_;

    [System.Serializable]
    public class BgInfo
    {
        public FarBackgroundInifiteScroller scroller;
        public Transform yPivot;

        public float scrollRatio = 1.0f;
    }

    void Awake()
    {
        color_ = gameObject.GetComponent<ColorMultiplier>();
    }

    void Start()
    {
        
    }

    void LateUpdate()
    {
        // For example, projectionSize 10 and zoomSize 1 give a scale of 2.
        float scale = ViewCamera.instance.projectionSize * ViewCamera.instance.zoomSize * 0.2f;
        transform.localScale = Vector3.one * scale;

        Vector3 pos = transform.localPosition;
        pos.y = - ViewCamera.instance.Camera.orthographicSize;
        transform.localPosition = pos;

        Vector3 cameraPos = ViewCamera.instance.position;
        // This object's right axis in world space; the camera position is projected onto it.
        Vector3 viewPlaneNormalDevice = transform.rotation * Vector3.right;
        float viewPlaneVal = Vector3.Dot(cameraPos, viewPlaneNormalDevice);

        for (int i = 0; i < bgs.Length; ++i)
        {
            var bg = bgs[i];
            float ratio = bg.scrollRatio;

            // A larger scrollRatio moves the layer further for the same camera motion, and a ratio
            // of 0 keeps it still.
            float h = viewPlaneVal * (-0.4f) * ratio
                + ViewCamera.instance.angle.y * (-0.2f) * ratio;

            float v = ViewCamera.instance.angle.x * ratio * 0.25f;

            bg.scroller.hPosition = h;
            bg.scroller.UpdateNow();
        }
    }
}
