using System;
using UnityEngine;

/// <summary>
/// Shows a turning spinner and hides it with a short unscaled animation.
/// </summary>
public sealed class SpinnerAction : MonoBehaviour
{
    /// <summary>
    /// Unscaled seconds of the hide animation.
    /// </summary>
    private const float HideDuration = 0.2f;

    /// <summary>
    /// Degrees turned per unscaled second while shown.
    /// </summary>
    [SerializeField]
    private float turnSpeed = 360.0f;

    private bool hiding_;
    private float hideTime_;
    private Action onHidden_;

    /// <summary>
    /// Activates the object and starts turning; a hide in progress is dropped without its callback.
    /// </summary>
    public void Show()
    {
        hiding_ = false;
        onHidden_ = null;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivates the object when the hide animation ends, then calls onComplete (null is
    /// allowed). An object that is not active hides at once.
    /// </summary>
    public void Hide(Action onComplete)
    {
        onHidden_ = onComplete;

        if (!isActiveAndEnabled)
        {
            FinishHide();
            return;
        }

        hiding_ = true;
        hideTime_ = 0.0f;
    }

    private void Update()
    {
        var delta = Time.unscaledDeltaTime;
        transform.Rotate(0.0f, 0.0f, -turnSpeed * delta);

        if (!hiding_)
        {
            return;
        }

        hideTime_ += delta;
        if (hideTime_ >= HideDuration)
        {
            FinishHide();
        }
    }

    private void FinishHide()
    {
        hiding_ = false;
        gameObject.SetActive(false);

        var onHidden = onHidden_;
        onHidden_ = null;
        if (onHidden != null)
        {
            onHidden();
        }
    }
}
