/*
 * Lets a drag rotate the camera. OnBegin starts a rotation through RotationController with the
 * pitch raised 30 degrees, or resumes one already running. OnDrag maps the offset from the drag
 * start to a target angle, and OnEnd finishes the rotation. A fast final movement adds a 45-degree
 * flick, and releasing while hovering the cancel button returns to the angle captured at the
 * start. The drag UI is shown while a drag lasts, each step is logged, and
 * UpdateRotation_ForInGamePlayLog feeds recorded values back through the same angle path.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// It provide constant logic for free movement of camera along view ring.
/// </summary>
[RequireComponent(typeof(TouchControlRecognizer))]
public class DragToRotationController : MonoBehaviour, IJustDragEvent
{
    /// <summary>
    /// Use same RotationController with normal dragging.
    /// </summary>
    [SerializeField]
    RotationController rotationController;
    public RotationController RotationController { get { return rotationController; } }

    /// <summary>
    /// To control right panel of game screen.
    /// </summary>
    [SerializeField]
    EvledorFlipBase controlFlip;

    /// <summary>
    /// To adjust backgroundOpacity when dragging & cancel request
    /// </summary>
    [SerializeField]
    GameObject dragUiGroup;

    /// <summary>
    /// To adjust bar's opacity to match with cancelHoverGroup
    /// </summary>
    [SerializeField]
    Image barBlack;

    /// <summary>
    /// To cancel dragging on mouse hover
    /// </summary>
    [SerializeField]
    CanvasGroup cancelHoverGroup;

    /// <summary>
    /// Cancel button that set feedback on cancel's opacity.
    /// For resetting camera angle to original one
    /// </summary>
    [SerializeField]
    EvledorButton cancelButton;

    /// <summary>
    /// Base angle that every drag step is measured from; it is fixed when the drag begins, so
    /// angles come from the total offset and not from summed increments.
    /// </summary>
    Vector3 oldAngle_;

    /// <summary>
    /// Change of the normalized drag offset between the last two updates, and the frame time of
    /// that update; FinishRotation reads these to detect a flick.
    /// </summary>
    Vector2 delta_DeltaPos_;
    Vector2 oldDeltaPos_;
    float dtForDeltaPos_;

    /// <summary>
    /// Target angle on cancel; a resumed rotation keeps the value set by the earlier begin or by
    /// SetOriginAngle.
    /// </summary>
    Vector3 originAngle_;
    Vector2 startScreenPos_;

    public StackableLock ControlLock { get; private set; }

    private void Awake()
    {
        ControlLock = new StackableLock();
        GetComponent<TouchControlRecognizer>().Register<IJustDragEvent>(this);
        cancelButton.OnTouchEnter.AddListener(OnCancelEnter);
        cancelButton.OnTouchExit.AddListener(OnCancelExit);

        dragUiGroup.SetActive(false);
        SetCancelState(false, false);
    }

    void OnCancelEnter()
    {
        SetCancelState(true, true);
    }

    void OnCancelExit()
    {
        SetCancelState(false, true);
    }

    bool toCancel_;

    public void SetCancelState(bool toCancel, bool useTween)
    {
        toCancel_ = toCancel;
        // All three tweens share cancelButton as their id, so this one call stops every running
        // cancel tween without jumping it to its end.
        DOTween.Kill(cancelButton, complete: false);
        const float tweenTime = 0.25f;
        var cancelButtonScale = toCancel ? 1.1f : 1f;
        var cancelHoverGroupAlpha = toCancel ? 1f : 0f;
        var barBlackAlpha = toCancel ? 0f : 1f;
        if (useTween)
        {
            cancelButton.transform
                .DOScale(cancelButtonScale, tweenTime)
                .SetId(cancelButton);
            cancelHoverGroup
                .DOFade(cancelHoverGroupAlpha, tweenTime)
                .SetId(cancelButton);
            barBlack
                .DOFade(barBlackAlpha, tweenTime)
                .SetId(cancelButton);
        }
        else
        {
            cancelButton.transform.localScale = Vector3.one * cancelButtonScale;
            cancelHoverGroup.alpha = cancelHoverGroupAlpha;
            barBlack.SetAlpha(barBlackAlpha);
        }
    }

    public bool debugMode = false;

    bool isDragging_;
    public bool IsDragging { get { return isDragging_; } }

    public void OnBegin(TouchEventData eventData)
    {
        if (isDragging_) return;
        if (ControlLock.IsLocked) return;

        var position = eventData.screenPosition;
        if (rotationController.IsRotating)
        {
            // A running rotation is only taken over if it can be resumed, and it then continues
            // from the current camera angle.
            if (!rotationController.IsRotationResumable)
            {
                return;
            }
            rotationController.ResumeRotation();
            oldAngle_ = ViewCamera.instance.angle;

            startScreenPos_ = position;
            isDragging_ = true;
            eventData.Use();

            ShowUI();
            InGamePlayLogger.Instance.AddLog(
                new InGamePlayLog_RotateBegin(position, true));
            return;
        }

        if (!GameScene.instance.IsRotationStartable())
        {
            if (GameScene.instance.Character.IsActorOnFan)
            {
                FeedbackNoticeController.Instance.Show
                    (Locale.Text("game.no_rotation_on_fan"));
            }
            return;
        }
        var angle = ViewCamera.instance.angle;
        originAngle_ = angle;
        // The pitch is tilted 30 degrees at the start, and the first drag update clamps it back
        // into 2..25: a pitch of 10 becomes 40 here and then 25.
        angle.x += 30f;
        rotationController.BeginRotation(angle, duration: 0.5f);
        oldAngle_ = angle;

        startScreenPos_ = position;
        isDragging_ = true;
        eventData.Use();

        ShowUI();
        InGamePlayLogger.Instance.AddLog(
            new InGamePlayLog_RotateBegin(position, false));
    }

    public void OnDrag(TouchEventData eventData)
    {
        if (!isDragging_) return;
        if (!rotationController.IsRotating) return;

        var position = eventData.screenPosition;
        var startScreenPos = startScreenPos_;
        var deltaPos = ScreenUtil.GetNormalizedMousePosition(position - startScreenPos);

        UpdateRotation(deltaPos);
    }

    public void SetOriginAngle(Vector3 origin)
    {
        originAngle_ = origin;
    }

    public bool EndDrag(Vector3 angle)
    {
        if (!isDragging_) return false;
        if (!rotationController.IsRotating) return false;
        // In debugMode the drag is never ended, so the rotation stays under drag control.
        if (debugMode) return false;

        // This is read before FinishRotation and HideUI run, because HideUI resets toCancel_
        // through SetCancelState.
        var isCanceled = toCancel_;
        FinishRotation(angle);
        // Clearing the flick data keeps a following drag with no update from reusing this drag's
        // speed.
        delta_DeltaPos_ = Vector2.zero;
        oldDeltaPos_ = Vector2.zero;
        dtForDeltaPos_ = 0f;
        HideUI();
        isDragging_ = false;
        InGamePlayLogger.Instance.AddLog(
            new InGamePlayLog_RotateFinish(isCanceled, angle, originAngle_));
        return true;
    }

    public void OnEnd(TouchEventData eventData)
    {
        EndDrag(ViewCamera.instance.angle);
    }

    void ShowUI()
    {
        CharacterControlDisplay.Instance.Hide(true);
        dragUiGroup.SetActive(true);
        SetCancelState(false, false);
        controlFlip.Show(useTween: true);
    }

    void HideUI()
    {
        CharacterControlDisplay.Instance.Show(true);
        SetCancelState(false, true);
        // The drag UI group is deactivated when the flip's hide starts, not after it ends.
        controlFlip.Hide(useTween: true, onStart: () =>
        {
            dragUiGroup.SetActive(false);
        });
    }

    void UpdateRotation(Vector2 deltaPos)
    {
        var nextAngle = ComputeNewAngle(oldAngle_, deltaPos);
        rotationController.UpdateRotation(
            nextAngle, -1f, 0.5f,
            Ease.OutBack, null, Ease.OutQuad, null);
        delta_DeltaPos_ = deltaPos - oldDeltaPos_;
        oldDeltaPos_ = deltaPos;
        // Time.deltaTime is the frame time, not the time since the previous drag event.
        dtForDeltaPos_ = Time.deltaTime;

        InGamePlayLogger.Instance.AddLog(
            new InGamePlayLog_RotateUpdate(deltaPos, delta_DeltaPos_, dtForDeltaPos_));
    }

    void FinishRotation(Vector3 angle)
    {
        // Flick test: the release yaw must stay within 90 degrees of the drag's base angle, and
        // the last offset change must exceed 0.3 normalized units per second. For example, an x
        // change of 0.02 in a 0.016 s frame gives 1.25 and adds 45 degrees toward +x.
        if (Mathf.Abs(angle.y - oldAngle_.y) < 90f &&
            dtForDeltaPos_ > 0 && (delta_DeltaPos_.magnitude / dtForDeltaPos_) > 0.3f)
        {
            var rotateDir = delta_DeltaPos_.x > 0 ? 1 : -1;
            angle = new Vector3(angle.x, angle.y + 45.0f * rotateDir, angle.z);
        }

        // Cancel overrides any flick.
        if (toCancel_)
            angle = originAngle_;

        rotationController.FinishRotation(angle, 0.3f);
    }

    /// <summary>
    /// Replays logged drag values instead of measuring them and writes no log entry of its own; it
    /// returns false when no drag rotation is active.
    /// </summary>
    public bool UpdateRotation_ForInGamePlayLog(
        Vector2 deltaPos, Vector2 delta_DeltaPos, float dtForDeltaPos)
    {
        if (!isDragging_) return false;
        if (!rotationController.IsRotating) return false;

        var nextAngle = ComputeNewAngle(oldAngle_, deltaPos);
        rotationController.UpdateRotation(
            nextAngle, -1f, 0.5f,
            Ease.OutBack, null, Ease.OutQuad, null);
        delta_DeltaPos_ = delta_DeltaPos;
        oldDeltaPos_ = deltaPos;
        dtForDeltaPos_ = dtForDeltaPos;

        return true;
    }

    static Vector3 ComputeNewAngle(Vector3 oldAngle, Vector3 deltaPos)
    {
        // One full normalized width of horizontal drag gives 360 degrees of yaw before the 1.3
        // factor, so deltaPos (0.1, 0) adds 46.8 degrees before snapping; a positive y lowers the
        // pitch.
        var amount = new Vector3(-deltaPos.y * 360f, deltaPos.x * 1.0f * 360f, 0f);
        var nextAngle = oldAngle + amount * 1.3f;
        nextAngle.x = Mathf.Clamp(nextAngle.x, 2, 25);
        var snappedAngle = RotationUtil.Snapping(nextAngle, 2, 10);
        return snappedAngle;
    }
}
