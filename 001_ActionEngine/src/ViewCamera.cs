/*
 * Drives an orthographic camera from a pivot, an Euler angle and a distance. The orthographic size
 * is projectionSize times zoomSize, and the property setters reapply the camera on change. Switch
 * methods animate these properties through DOTween, keeping one tweener per property that is
 * stopped before a new one starts and cleared when killed. Shake adds a random offset whose radius
 * is tweened to zero, repositioning the camera on each update. Awake publishes the static instance
 * that the billboards read.
 */
using DG.Tweening;
using System.Runtime.InteropServices;
using UnityEngine;

public class ViewCamera : MonoBehaviour
{
    public static ViewCamera instance;

    private float shake_distance_;
    public float forceNormalProjectionSize;
    /// <summary>
    /// Filled by RefreshNormalProjectionSize: one size for the front view and one for the side
    /// view.
    /// </summary>
    private float frontNormalProjectionSize_;
    private float sideNormalProjectionSize_;

    private Camera cam_;

    private float projectionSize_;
    private DG.Tweening.Tweener lastProjTweener_;

    private DG.Tweening.Tweener lastZoomTweener_;

    private DG.Tweening.Tweener lastAngleTweener_;

    private DG.Tweening.Tweener lastShakeTweener_;

    public float maxProjectionSize = 5f;

    public float distance = 50f;
    private float zoomSize_ = 1f;
    private Vector3 angle_ = Vector3.zero;
    private Vector3 pivot_ = Vector3.zero;

    /// <summary>
    /// A -1 start value means the first switch is not skipped by the same-size check unless -1 is
    /// requested.
    /// </summary>
    private float lastProjSize_ = -1;
    private float lastZoomSize_ = -1;

    // Use forceNormalProjectionSize first on calc
    public float GetNormalProjectionSizeByCurrentViewType()
    {
        if (forceNormalProjectionSize > 0.0f)
        {
            return forceNormalProjectionSize;
        }
        else
        {
            // Otherwise the size depends on whether the current angle is a front view, capped by
            // maxProjectionSize: a front size of 7 with a max of 5 gives 5.
            if (ViewTypeUtil.IsFrontView(
                    ViewTypeUtil.GetViewTypeFrom(angle)
                    )
                )
            {
                return Mathf.Min(frontNormalProjectionSize_, maxProjectionSize);
            }
            else
            {
                return Mathf.Min(sideNormalProjectionSize_, maxProjectionSize);
            }
        }
    }

    public Camera Camera
    {
        get { return cam_; }
    }

    public Vector3 position
    {
        get { return transform.position; }
    }

    public float projectionSize
    {
        get { return projectionSize_; }
        set
        {
            if (projectionSize_ == value)
                return;

            projectionSize_ = value;
            _UpdateProjection();
        }
    }

    public float zoomSize
    {
        get { return zoomSize_; }
        set
        {
            if (zoomSize_ == value)
                return;

            zoomSize_ = value;
            _UpdateProjection();
        }
    }

    private void _UpdateProjection()
    {
        // Example: projectionSize 4 and zoomSize 1.5 give an orthographic size of 6.
        cam_.orthographicSize = projectionSize_ * zoomSize_;
    }

    public Vector3 angle
    {
        get { return angle_; }
        set
        {
            if (angle_ == value) return;

            angle_ = value;
            _UpdateAngleAndPivot();
        }
    }

    void Awake()
    {
        instance = this;

        cam_ = GetComponent<Camera>();
        cam_.orthographic = true;
        cam_.transparencySortMode = TransparencySortMode.CustomAxis;

        // Places the camera from the initial zero angle and pivot before any other script runs
        // Start.
        _UpdateAngleAndPivot();
    }

    void Start()
    {
        // The front and side sizes must be computed before the first projectionSize is chosen from
        // them.
        RefreshNormalProjectionSize();

        projectionSize = GetNormalProjectionSizeByCurrentViewType();
    }

    public Vector3 Pivot
    {
        get { return pivot_; }
        // Unlike angle, there is no equality check, so every set repositions the camera.
        set
        {
            pivot_ = value;
            _UpdateAngleAndPivot();
        }
    }

    private void _UpdateAngleAndPivot()
    {
        Vector3 shakeOffset = new Vector3(0, 0, 0);
        if (shake_distance_ > 0)
        {
            // A new random direction on every call, with radius shake_distance_ along world x and
            // y.
            float shakeAngle = Random.value * Mathf.PI * 2;
            shakeOffset.x = Mathf.Cos(shakeAngle) * shake_distance_;
            shakeOffset.y = Mathf.Sin(shakeAngle) * shake_distance_;
        }

        // The angle is applied first, because transform.forward below depends on it.
        transform.eulerAngles = angle_;

        var p = pivot_ + shakeOffset;
        // After this step the camera's depth along forward is always -distance. Example: distance
        // 50 and a pivot depth of 3 shift it by -53, and 3 - 53 = -50. Only the pivot's part
        // across the view moves the camera.
        float entireOffset = Vector3.Dot(transform.forward, p);
        p += transform.forward * (-distance - entireOffset);

        transform.position = p;
    }

    public void RefreshNormalProjectionSize()
    {
        frontNormalProjectionSize_ = GameScene.instance.BoundsTracker.ComputeCameraProjectionSize(Vector3.zero, false, 2.0f);
        sideNormalProjectionSize_ = GameScene.instance.BoundsTracker.ComputeCameraProjectionSize(new Vector3(0, 90, 0), false, 2.0f);
    }

    public Vector3 NormalizeAngle()
    {
        // Assigned through the property so the camera is repositioned.
        angle = RotationUtil.GetNormalizedAngle(angle);
        return angle;
    }

    public void CancelSwitchProjectionSize()
    {
        TweenEx.KillIfExists(lastProjTweener_);
    }

    public void SwitchProjectionSize(float size, float duration,
        [Optional, DefaultParameterValue(true)] bool sameCheck,
        [Optional, DefaultParameterValue(Ease.OutBack)] Ease ease,
        EaseFunction easeFunc = null)
    {
        // Compares against the last requested target, not the current size.
        if (sameCheck && size == lastProjSize_)
        {
            return;
        }

        TweenEx.KillIfExists(lastProjTweener_);
        // Zero or negative duration applies the size at once without a tween.
        if (duration <= 0.0f)
        {
            lastProjSize_ = size;
            projectionSize = size;
            lastProjTweener_ = null;
            return;
        }

        lastProjSize_ = size;
        // The tween writes through projectionSize, so each update resizes the camera; OnKill
        // clears the field so a finished tween is not reused.
        lastProjTweener_ = DOTween.To(
                () => projectionSize,
                x => projectionSize = x,
                size,
                duration).OnKill(() => { lastProjTweener_ = null; });
        // A custom ease function takes priority over the ease value.
        if (easeFunc != null)
        {
            lastProjTweener_.SetEase(easeFunc);
        }
        else
        {
            lastProjTweener_.SetEase(ease);
        }
    }

    public void SwitchZoom(float size, float duration, bool sameCheck = true)
    {
        if (sameCheck && size == lastZoomSize_)
            return;

        TweenEx.KillIfExists(lastZoomTweener_);
        // Only an exact zero duration applies the zoom at once; zoom tweens always use OutQuad.
        if (duration == 0.0f)
        {
            lastZoomSize_ = size;
            zoomSize = size;
            lastZoomTweener_ = null;
            return;
        }

        lastZoomSize_ = size;
        lastZoomTweener_ = DOTween.To(
                () => zoomSize, x => zoomSize = x,
                size, duration
                ).SetEase(Ease.OutQuad)
                .OnKill(() => { lastZoomTweener_ = null; });
    }

    public void SwitchAngle(Vector3 angle, float duration,
        [Optional, DefaultParameterValue(Ease.OutQuad)] Ease ease,
        EaseFunction easeFunc = null)
    {
        // No same-value check here. Euler angles tween per component, so (0, 350, 0) to (0, 10, 0)
        // passes through 180.
        TweenEx.KillIfExists(lastAngleTweener_);
        if (duration == 0.0f)
        {
            this.angle = angle;
            lastAngleTweener_ = null;
            return;
        }

        lastAngleTweener_ = DOTween.To(
                () => this.angle, x => this.angle = x,
                angle, duration
                ).OnKill(() => { lastAngleTweener_ = null; });

        if (easeFunc != null)
        {
            lastAngleTweener_.SetEase(easeFunc);
        }
        else
        {
            lastAngleTweener_.SetEase(ease);
        }
    }

    public void Shake(float initial_distance, float duration)
    {
        TweenEx.KillIfExists(lastShakeTweener_);
        if (duration == 0.0f)
        {
            shake_distance_ = 0f;
            lastShakeTweener_ = null;
            return;
        }

        shake_distance_ = initial_distance;
        // Each update shrinks the radius and repositions the camera with a new random offset,
        // ending at 0.
        lastShakeTweener_ = DOTween.To(
                () => shake_distance_, x => { shake_distance_ = x; _UpdateAngleAndPivot(); },
                0f, duration
                ).OnKill(() => { lastShakeTweener_ = null; });
    }
}
