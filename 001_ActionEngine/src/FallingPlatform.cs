/*
 * A platform that cracks when stood on and breaks away after the character leaves it. Standing
 * replays the crack script and shows the crack object. Leaving marks the platform used, plays the
 * exit script, hides the view, and only schedules the full deactivation. That pending deactivation
 * runs on the next character step, rotation or transport event received while the map is active,
 * and then refreshes the map. Rollback stops both scripts and restores the scale, crack object,
 * active state and Used.
 */
using ActionEngine;
using UnityEngine;

/// <summary>
/// 밟으면 먼지나면서 사라짐 
/// </summary>
public sealed class FallingPlatform
    : BasePlatform,
    ICharacterTransportEvent,
    ICharacterRotationEvent,
    ICharacterStepEvent
{
    public GameObject crackObject;
    public ActionEngine.AEScriptRunner crackAEX;
    public ActionEngine.AEScriptRunner exitAEX;

    public const float FALL_DURATION = 2.5f; // 이부분은 게임 내의 게임 밸런싱값에 관련된 내용임.

    /// <summary>
    /// Each script plays into its own instance, so it can be killed before it is restarted or
    /// rolled back.
    /// </summary>
    ActionInstance crackActionInstance_ = new ActionInstance();
    ActionInstance exitActionInstance_ = new ActionInstance();
    /// <summary>
    /// Set on exit and cleared once the deactivation runs or on rollback; while it is false,
    /// character events do nothing.
    /// </summary>
    bool shouldDeactivatePlatform_;

    void ICharacterStepEvent.OnCharacterStepStart() { }

    void ICharacterStepEvent.OnCharacterStepComplete()
    {
        TryDeactivatePlatform();
    }

    void ICharacterRotationEvent.OnCharacterRotated()
    {
        TryDeactivatePlatform();
    }

    void ICharacterTransportEvent.OnCharacterTransportStart()
    {
        TryDeactivatePlatform();
    }

    void ICharacterTransportEvent.OnCharacterTransportComplete()
    {
        TryDeactivatePlatform();
    }

    protected override void OnInit()
    {
        base.OnInit();

        PrimaryBlock.onActorStand += OnActorStand;
        PrimaryBlock.onActorExit += OnActorExit;
    }

    /// <summary>
    /// Listening happens only while the map is active, so the deferred deactivation can run only
    /// then.
    /// </summary>
    protected override void OnMapActivated()
    {
        GameContext.Listen<ICharacterStepEvent>(this);
        GameContext.Listen<ICharacterRotationEvent>(this);
        GameContext.Listen<ICharacterTransportEvent>(this);
    }

    protected override void OnMapDeactivated()
    {
        GameContext.Unlisten<ICharacterStepEvent>(this);
        GameContext.Unlisten<ICharacterRotationEvent>(this);
        GameContext.Unlisten<ICharacterTransportEvent>(this);
    }

    #region event handlers

    /// <summary>
    /// 캐릭터가 올라갔을때 크랙 발화 (스파인)
    /// </summary>
    public void OnActorStand(ActorMovement actor)
    {
        // Killing first stops an earlier crack run, so standing again restarts it rather than
        // overlapping it.
        crackActionInstance_.Kill();
        AE.Play(crackAEX.Create(), crackActionInstance_);
        crackObject.SetActive(true);

        RecordManager.Incremental("steppedOnIce", 1);
    }

    /// <summary>
    /// 캐릭터가 기둥에서 떨어지면서 작아진다. (조각남)
    /// </summary>
    public void OnActorExit(ActorMovement actor)
    {
        Used = true;
        exitActionInstance_.Kill();

        shouldDeactivatePlatform_ = true;

        // The view is hidden only after the exit script finishes, because the script call is the
        // last step of the sequence.
        AE.Play(
            AE.Sequence(new ActionBase[] {
                exitAEX.Create(),
                AE.Script(() => {
                    SetViewActive(false);
                })
            }),
            exitActionInstance_);
    }
    #endregion

    /// <summary>
    /// 비활성화가 예약된 경우 플랫폼을 비활성화한다.
    /// </summary>
    private void TryDeactivatePlatform()
    {
        if (!shouldDeactivatePlatform_)
            return;

        SetObjectActive(false);
        GameContext.RefreshMap();

        shouldDeactivatePlatform_ = false;
    }

    public void Rollback()
    {
        crackActionInstance_.Kill();
        exitActionInstance_.Kill();

        view.localScale = Vector3.one;
        crackObject.SetActive(false);
        SetObjectActive(true);

        Used = false;
        GameContext.RefreshMap();
        // Clearing the flag here means a later character event does not hide the platform that was
        // just restored.
        shouldDeactivatePlatform_ = false;
    }

    /// <summary>
    /// Switches the view, the block's logic flag, its collider and the GameObject as one unit.
    /// </summary>
    private void SetObjectActive(bool active)
    {
        SetViewActive(active);
        PrimaryBlock.active = active;
        PrimaryBlock.colliderActive = active;
        gameObject.SetActive(active);
    }
}
