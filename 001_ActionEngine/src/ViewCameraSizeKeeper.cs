using UnityEngine;

// Adjust scale of game objects to keep their visible size be same as possible.
public class ViewCameraSizeKeeper : MonoBehaviour
{
    public float baseOrthoSize = 5.0f;

    Vector3 baseScale_;

    void Awake ()
    {
        // Captured once, so scale changes made by others after Awake are overwritten every frame.
        baseScale_ = transform.localScale;
    }

    /// <summary>
    /// Scales linearly with orthographic size; at the base size of 5 and a size of 10 the object
    /// doubles.
    /// </summary>
    void LateUpdate ()
    {
        // NOTE: not t work on 3d :p.
        var orthoSize = ViewCamera.instance.Camera.orthographicSize;
        var scale = orthoSize / baseOrthoSize;
        transform.localScale = baseScale_ * scale;
    }
}
