using UnityEngine;

/// <summary>
/// Sky layer that follows the main camera's movement by settings.followRatio, so far layers seem
/// to move slower. Frozen layers stay where they are.
/// </summary>
public sealed class ParallaxBackground : MonoBehaviour
{
    public enum State
    {
        UPDATE,
        FREEZE,
    }

    public State state = State.UPDATE;
    public ParallaxBackgroundSettings settings;

    private Vector3 lastCameraPos_;
    private bool hasLastCameraPos_;

    private void LateUpdate()
    {
        var cam = Camera.main;
        if (cam == null)
        {
            hasLastCameraPos_ = false;
            return;
        }

        var cameraPos = cam.transform.position;
        if (hasLastCameraPos_ && state == State.UPDATE && settings != null)
        {
            // The camera's move since the last frame, in the layer parent's space.
            var delta = cameraPos - lastCameraPos_;
            if (transform.parent != null)
            {
                delta = transform.parent.InverseTransformVector(delta);
            }

            var pos = transform.localPosition;
            pos.x += delta.x * settings.followRatio.x;
            pos.y += delta.y * settings.followRatio.y;
            transform.localPosition = pos;
        }

        lastCameraPos_ = cameraPos;
        hasLastCameraPos_ = true;
    }
}
