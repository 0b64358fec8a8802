/*
 * Rotation-limited rule base. On initialize it gets the rotation action counter, shows the limit
 * status as a rotation counter and listens to phase lifecycle events. Each phase resets the
 * continue count and listens to rotation events until it ends. After a real view change with no
 * rotations left, one game-over popup opens; a continue adds five rotations, and cancel fails the
 * game.
 */
using UnityEngine;
using ActionEngine;


//-----------------------------------------------------------------------------
// RotationBasedModeRule
//-----------------------------------------------------------------------------
public abstract class RotationBasedModeRule : DefaultModeRuleBase,
    IPhaseLifecycleEvent
    , IRotationEvent
{
    /// <summary>
    /// Keeps a second popup from opening while one is shown; it is cleared only when a continue
    /// completes.
    /// </summary>
    bool presentingGameOver_ = false;

    protected RotationBasedModeRule()
    {
    }


    void IPhaseLifecycleEvent.OnPhaseStart()
    {
        ResetContinueCount();
        GameContext.Listen<IRotationEvent>(this);
    }

    void IPhaseLifecycleEvent.OnPhaseEnd(bool success)
    {
        GameContext.Unlisten<IRotationEvent>(this);
    }



    public RotationPhaseActionCounter RotationActionCounter
    {
        get;
        private set;
    }

    // public methods
    public override void OnInitialize()
    {
        base.OnInitialize();

        RotationActionCounter = GameContext.FindOrCreateActionCounter<RotationPhaseActionCounter>();

        var limitStatus = StatusGroup.Instance.Find<LimitStatus>();
        limitStatus.UseAsRotationCounter();
        StatusGroup.Instance.Activate<LimitStatus>(immediately: true);
        GameContext.Listen<IPhaseLifecycleEvent>(this);

    }

    public void OnRotationStart()
    {
    }

    public void OnRotationEnd(Vector3 angle)
    {
    }

    public void OnObstacleFound()
    {
    }

    public void OnViewTypeChanged(ViewType viewType, bool changed)
    {
        GameContext.WaitFor<IRotationEvent>(RotationActionCounter);

        GameContext.WaitFor<IRotationEvent>(Character);

        // A view-type event without an actual change skips the limit check.
        if (changed == false)
        {
            return;
        }

        CheckGameOver();
    }

    void CheckGameOver()
    {
        var limit = RotationActionCounter.Remaining;
        // The game-over popup opens when Remaining is zero or below.
        if (limit > 0)
        {
            return;
        }

        ShowGameOver();
    }

    void ShowGameOver()
    {
        if (presentingGameOver_)
        {
            return;
        }
        presentingGameOver_ = true;

        // The lock is kept so that a continue can give control back.
        var lockInst = Character.MakeMoveAndRotateUncontrollable();
        var okBtn = !GameContext.LevelParameters.isTutorial;

        Character.Stop();
        // A continue releases the lock and grants 5 more rotations; cancel fails the game.
        // Tutorials pass false for enableBuy.
        GameOverPopupHelper.Show("rotation", IncreaseAndGetContinueCount(),
            onBuyComplete: () =>
            {
                lockInst.Release();
                presentingGameOver_ = false;
                RotationActionCounter.AddLimit(5);
            },
            onCancel: () =>
            {
                GameContext.FinishAsFailureNow();
            },
            enableBuy: okBtn
        );
    }
}
