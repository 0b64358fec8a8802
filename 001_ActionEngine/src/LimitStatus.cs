/*
 * Shows how many steps or rotations remain by reading one limited-phase counter, chosen by mode,
 * and passing its Remaining value to the display. The mode must be set through UseAsStepCounter or
 * UseAsRotationCounter before activation; if left unset it is STEP, the enum's first value.
 * Counter events redraw with the dirty check and a tween, while activation draws once
 * unconditionally without a tween.
 */
using UnityEngine;
using ActionEngine;

public class LimitStatus : StatusBase
{
    // Public Definitions

    public enum Mode
    {
        STEP,
        ROTATION,
    }

    // Serialize Fields

    [SerializeField]
    private LimitStatusDisplay display;

    // Private Fields

    private LimitedPhaseActionCounterBase actionCounter_;

    private Mode mode_;
    private int oldCount_;

    // Public Methods

    protected override void OnActivate()
    {
        if (mode_ == Mode.STEP) {
            actionCounter_ = GameContext.FindOrCreateActionCounter<StepPhaseActionCounter>();
        } else if (mode_ == Mode.ROTATION) {
            actionCounter_ = GameContext.FindOrCreateActionCounter<RotationPhaseActionCounter>();
        }

        actionCounter_.Listen((int)ActionCounterCallbackKind.EVENT, OnCounterUpdated);

        UpdateCount(false, false);
    }

    public void UseAsStepCounter()
    {
        mode_ = Mode.STEP;
        display.SetIcon(mode_);
    }

    public void UseAsRotationCounter()
    {
        mode_ = Mode.ROTATION;
        display.SetIcon(mode_);
    }

    private void OnCounterUpdated()
    {
        UpdateCount(true, true);
    }

    private void UpdateCount(bool dirtyCheck, bool useTween)
    {
        var count = actionCounter_.Remaining;
        // A repeated count is ignored on events; for example, two events that both report 5 cause
        // one redraw.
        if (dirtyCheck && oldCount_ == count) { return; }

        display.SetCount(count, dirtyCheck, useTween);

        oldCount_ = count;
    }

    public void Tada()
    {
        display.Tada();
    }

    public void StopRotateLimiterIconAction()
    {
        display.StopRotateLimiterIconAction();
    }
}
