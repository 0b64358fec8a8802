/*
 * Drives a player character in a rotating-view puzzle map: each frame Update reads the control
 * direction, starts grid travel, advances ActorMovement, offsets the view parent, feeds the
 * animation state machine and reports when the character settles. Stackable locks returned by the
 * Make* methods gate input, stepping and travel, and the Is* properties combine them with
 * ActorMovement's grounded and moving flags. During a rotation drag the IRotationControlEvent
 * handlers save the position, tint whichever platform blocks the view and may tween the character
 * to a pulled position or back. Falling below the map triggers a one-time revival when the last
 * touched block was a FallingPlatform. Initialize must run before the first Update, because Update
 * reads GameContext and the travel, step and rotation callbacks are attached there.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ActionEngine;

public sealed class Character: MonoBehaviour, IEventBase,
    IGameEvent, IRotationControlEvent, IRotationEvent
{
    /// <summary>
    /// When nonzero, this overrides the input system's direction in ControlDirection, so it drives
    /// ProcessInput and the animation data as though that key were held.
    /// </summary>
    public int testControlDirection = 0;

    #region Hierarchy
    [SerializeField]
    Transform viewParentTr;
    [SerializeField]
    Transform viewTr;
    [SerializeField]
    Transform mascotTr;
    [SerializeField]
    SpeechBalloon balloon;
    [SerializeField]
    StateMachine animStateMachine;
    [SerializeField]
    ActorMovement actorMovement;
    [SerializeField]
    ActorTravelController travelController;
    #endregion
    #region Inspector settings
    public Color normalCoverColor;
    public Color obstacleCoverColor;
    #endregion

    [SerializeField]
    ParticleSystem tailFire;
    [SerializeField]
    AEScriptRunner revivalAEX;
    [SerializeField]
    OverlayFixer overlayFixer;
    public GameObject defaultModel;

    /// <summary>
    /// Rotation-pull timings in seconds: the wait before the pull tween starts, the wait after it
    /// starts before the landing sound, the pull tween length, and the tween length back to the
    /// saved position when the rotation restarts.
    /// </summary>
    public float pullingStartWaitTime = 0.2f;
    public float pullingIdleTime = 0.2f;
    public float pullingTime = 0.5f;
    public float pullingRestoreTime = 0.25f;
    public bool platformEventEnabled = true;

    readonly StackableLock steppableLock_ = new StackableLock("steppableLock");
    readonly StackableLock moveControlLock_ = new StackableLock("moveControlLock");
    readonly StackableLock rotateControlLock_ = new StackableLock("rotateControlLock");
    readonly StackableLock updateMovementLock_ = new StackableLock("updateMovementLock");
    readonly StackableLock vjumpLock_ = new StackableLock("vjumpLock");
    readonly StackableLock transportingLock_ = new StackableLock("transportingLock");
    readonly StackableLock blockingTravelLock_ = new StackableLock("blockingTravelLock");

    /// <summary>
    /// Colour multiplier added to the active model by ApplyModelRenderingAttributes.
    /// </summary>
    ColorMultiplier coverColor_;
    GameObject ellie_;
    RotationPhaseActionCounter rotationPhaseActionCounter_;
    /// <summary>
    /// Position and grounded state from the previous UpdateAnimationState call, used to derive the
    /// previous vertical position and the flying flag.
    /// </summary>
    Vector3 oldPosition_ = Vector3.zero;
    bool oldGrounded_ = true;
    /// <summary>
    /// Stability from the previous frame; CheckCharacterStable emits only on the change from
    /// unstable to stable.
    /// </summary>
    bool characterWasStable_ = true;
    readonly CharacterAnimationStateData animStateData_ = new CharacterAnimationStateData();
    Action onTravelComplete_;
    Action onTravelStopped_;
    /// <summary>
    /// Pulling state during a rotation drag: the position and grid cell saved when the drag begins,
    /// the running tween and coroutine, and whether a pull was started for the current finish.
    /// </summary>
    Coroutine pullingCoroutine_;
    Vector3 pullingRestorePos_;
    IntCoord pullingRestoreWorldPos_;
    Tweener pullingTweener_;
    bool pulling_ = false;
    public bool enableViewParentPulling = true;
    Coroutine obstacleWatcher_ = null;
    MapObject lastObstacle_ = null;
    ViewType oldViewType_ = ViewType.NONE;
    /// <summary>
    /// Original shared materials of the currently tinted obstacle, indexed by renderer index, so
    /// they can be put back when the obstacle changes.
    /// </summary>
    Material[] lastObstacleOrgMats_ = new Material[10];
    /// <summary>
    /// One tinted copy per source material, reused across obstacles and destroyed in OnDestroy.
    /// </summary>
    readonly Dictionary<Material, Material> obstacleMats_ = new Dictionary<Material, Material>();
    int stencilRefId_;
    int stencilWriteMaskId_;
    int stencilZFailId_;
    readonly Dictionary<string, object> revivalProp_ = new Dictionary<string, object>();
    readonly ActionInstance revivalActionInstance_ = new ActionInstance();
    /// <summary>
    /// Set after the first dying frame so the death handling runs once; only the revival callback
    /// clears it.
    /// </summary>
    bool isDeadCalled_ = false;

    void IRotationEvent.OnRotationStart()
    {
        // Movement events stay off for the whole rotation and come back in OnRotationEnd.
        ActorMovement.eventEnabled = false;
    }

    void IRotationEvent.OnRotationEnd(Vector3 angle)
    {
        ActorMovement.eventEnabled = true;
    }

    void IRotationEvent.OnObstacleFound()
    {
        // The balloon and the on-screen notice share the same 0.8 s delay, so both appear
        // together.
        var delay = 0.8f;
        ShowBalloon("obstacle", delay, 1.5f);
        StartCoroutine(DoShowRotationObstacleNotice(delay));
    }

    void IRotationEvent.OnViewTypeChanged(ViewType viewType, bool changed)
    {
        // These WaitFor calls run before the early return, so they happen even when the view type
        // did not change.
        GameContext.WaitFor<IRotationEvent>(rotationPhaseActionCounter_);
        GameContext.WaitFor<IRotationEvent>(GameContext.ActiveMap);

        if (!changed)
        {
            return;
        }

        // Runs a zero-length movement update before the view parent is turned to the new view
        // type.
        UpdateMovementEventsOnly();

        viewParentTr.rotation = viewType.GetQAngleFrom();

        RecordManager.Incremental("rotation", 1);
        GameContext.Emit<ICharacterRotationEvent>(x => x.OnCharacterRotated());
    }

    public IntCoord WorldPosition
    {
        get
        {
            // Derived from the transform, not from ActorMovement.Position, so it follows whatever
            // the transform currently holds.
            var pos = WorldPositionUtil.FromVectorPosition(transform.position);
            return pos;
        }
    }

    public IntCoord ViewPosition
    {
        get
        {
            var viewPos = WorldPosition.GetViewPos(GameContext.ViewType);
            return viewPos;
        }
    }

    public Vector3 Position
    {
        get
        {
            return ActorMovement.Position;
        }
        set
        {
            ActorMovement.Position = value;
        }
    }

    public Vector3 AlignedPosition
    {
        get
        {
            // Snaps to the grid: the world cell converted back to a vector, so a character between
            // cells reports its cell's position.
            return WorldPosition.ToVector3();
        }
    }

    public Transform ViewParent { get { return viewParentTr; } }
    public Transform View { get { return viewTr; } }
    public CharacterAnimator Animator { get; private set; }
    public ActorMovement ActorMovement { get { return actorMovement; } }
    public MapObject TouchingMapObject
    {
        get
        {
            var touchingBlock = ActorMovement.TouchingBlock;
            return touchingBlock != null ? touchingBlock.MapObject : null;
        }
    }
    public bool GirlVisibility {
        get { return ellie_.activeSelf; }
        set { ellie_.SetActive(value); }
    }
    public int ControlDirection
    {
        get
        {
            // Any nonzero test value wins; for example 1 is returned even while the input system
            // reports -1.
            if(testControlDirection != 0)
            {
                return testControlDirection;
            }
            var controlDirection = InputSystem.Instance.ControlDirection;
            return controlDirection;
        }
    }
    public bool IsTravelling
    {
        get
        {
            return travelController.IsTravelling;
        }
    }
    public bool IsActorMoving
    {
        get
        {
            return ActorMovement.IsMoving;
        }
    }
    public bool IsActorGrounded
    {
        get
        {
            return ActorMovement.IsGrounded;
        }
    }
    public bool IsActorStanding
    {
        get
        {
            return ActorMovement.IsStanding;
        }
    }
    public bool IsActorOnFan
    {
        get
        {
            return ActorMovement.HasTag("ON_TOP_OF_FAN");
        }
    }
    public bool IsActorStable
    {
        get
        {
            // Standing on a fan counts as stable even while not grounded.
            return IsActorOnFan || IsActorGrounded;
        }
    }
    public bool IsDying
    {
        get
        {
            var map = GameContext.ActiveMap;
            if(map == null)
            {
                return false;
            }
            // Dying once the character is more than 10 units below the lowest block; with a lowest
            // block at y 0 that means y below -10. With no active map it is never dying.
            return Position.y < map.LowestBlockPos.y - 10f;
        }
    }
    public bool IsTransporting
    {
        get
        {
            return transportingLock_.IsLocked;
        }
    }
    public bool IsTravelBlocked
    {
        get
        {
            return blockingTravelLock_.IsLocked;
        }
    }
    public bool IsRotateControlLocked
    {
        get
        {
            return rotateControlLock_.IsLocked;
        }
    }
    public bool IsMoveControlLocked
    {
        get
        {
            return moveControlLock_.IsLocked;
        }
    }
    public bool IsMovementUpdatable
    {
        get
        {
            return !updateMovementLock_.IsLocked;
        }
    }
    public bool IsSteppable
    {
        get
        {
            // Steppable only while the steppable lock is held (see MakeSteppable), the actor is
            // not moving, and it is grounded or on a fan.
            return !IsActorMoving && (IsActorGrounded || IsActorOnFan) && steppableLock_.IsLocked;
        }
    }
    public bool IsRotateInputable
    {
        get
        {
            // Rotation needs real grounding; being on a fan is not enough here, unlike
            // IsSteppable.
            return !IsRotateControlLocked && IsActorGrounded && IsSteppable && !IsTravelling;
        }
    }
    public bool IsSkillInputable
    {
        get
        {
            return !IsMoveControlLocked && IsSteppable && !IsTravelling;
        }
    }
    public bool IsVJumping
    {
        get
        {
            return vjumpLock_.IsLocked;
        }
    }

    public LockInstance MakeSteppable()
    {
        return StackableLock.AcquireMultipleLocks(
            steppableLock_
        );
    }

    /// <summary>
    /// Blocks rotate and move input and also makes UpdateActorMovement skip travel and movement
    /// updates entirely while the returned lock is held.
    /// </summary>
    public LockInstance MakeUnmovable()
    {
        return StackableLock.AcquireMultipleLocks(
            rotateControlLock_,
            moveControlLock_,
            updateMovementLock_
        );
    }

    /// <summary>
    /// Unlike MakeUnmovable, movement updates keep running, so gravity and an ongoing step still
    /// play out.
    /// </summary>
    public LockInstance MakeMoveAndRotateUncontrollable()
    {
        return StackableLock.AcquireMultipleLocks(
            rotateControlLock_,
            moveControlLock_
        );
    }

    /// <summary>
    /// While held, TravelTo refuses every request and shows the reason instead.
    /// </summary>
    public LockInstance MakeMoveBlocked()
    {
        return StackableLock.AcquireMultipleLocks(
            blockingTravelLock_
        );
    }

    public LockInstance MakeVJumping()
    {
        return StackableLock.AcquireMultipleLocks(
            vjumpLock_
        );
    }

    public LockInstance MakeTransporting()
    {
        return StackableLock.AcquireMultipleLocks(
            transportingLock_
        );
    }

    public CharacterAnimationStateBase AnimState
    {
        get
        {
            return animStateMachine.CurrentState as CharacterAnimationStateBase;
        }
    }

    public GameScene GameContext { get; private set; }

    /// <summary>
    /// Order matters: Animator must exist before ApplyCharacter writes its animation, and the
    /// starter object supplies the start position and facing.
    /// </summary>
    public void Initialize(GameScene gameContext, string mascotId)
    {
        this.GameContext = gameContext;
        Animator = new CharacterAnimator();
        rotationPhaseActionCounter_ = gameContext.FindOrCreateActionCounter<RotationPhaseActionCounter>();
        travelController.OnTravelFinished += TravelController_OnTravelFinished;
        travelController.OnTravelStopped += TravelController_OnTravelStopped;
        ActorMovement.OnStepStart += ActorMovement_OnStepStart;
        ActorMovement.OnStepComplete += ActorMovement_OnStepComplete;

        GameContext.Listen<IRotationEvent>(this);
        GameContext.Listen<IRotationControlEvent>(this);

        animStateMachine.SetData(new CharacterAnimationStateData());

        var starterObject = GameContext.ActiveMap.StarterObject;
        // Placed 0.01 below the starter object's position; SEE_LEFT faces the character with
        // direction -1, anything else with 1.
        Position = starterObject.transform.position + new Vector3(0, -0.01f, 0);
        FlipCharacterBy(starterObject.characterDirection == CharacterDirection.SEE_LEFT ? -1 : 1);
        ApplyCharacter(mascotId);

        InitializeObstacleMaterial();
    }

    void OnDestroy()
    {
        ReleaseObstacleMaterials();
    }

    void ApplyCharacter(string mascotId)
    {
        // A null mascot id keeps the default model already in the hierarchy; otherwise the first
        // child under the mascot transform is destroyed and replaced by a fresh instance of the
        // mascot resource model.
        if (mascotId == null)
        {
            ApplyModelRenderingAttributes(defaultModel);
            return;
        }

        var dataManager = Backpack.Locator.Resolve<DataManager>();
        var mascotDataProvider = dataManager.GetProvider<MascotDataProvider>();

        if (mascotTr.childCount > 0)
        {
            var preChild = mascotTr.GetChild(0);
            DestroyImmediate(preChild.gameObject);
        }

        var resource = mascotDataProvider.GetResource(mascotId);
        var model = resource.gameModel;
        var tr = model.transform;
        // The instance is parented using the prefab's own local position, scale and rotation.
        var tModel = Instantiate(model);

        ApplyModelRenderingAttributes(tModel);
        tModel.transform.SetParent(mascotTr, tr.localPosition, tr.localScale, tr.rotation);
    }

    void ApplyModelRenderingAttributes(GameObject model)
    {
        // The model must have children named "max" and "ellie"; the ellie object becomes the one
        // toggled by GirlVisibility.
        var max = model.transform.FindChild("max").gameObject;
        var girl = model.transform.FindChild("ellie").gameObject;

        model.SetActive(false);
        var cover = model.AddComponent<ColorMultiplier>();
        cover.affectedByParent = false;
        model.SetActive(true);

        ellie_ = girl;
        coverColor_ = cover;
        Animator.animation_ = model.GetComponent<Animation>();
    }

    public void PlayTailFire(Quaternion rotation, Vector2 xy)
    {
        // Kills any pending delayed stop from StopTailFire, since that sequence is targeted at the
        // same particle system.
        DOTween.Kill(tailFire, false);
        tailFire.transform.rotation = rotation;
        tailFire.transform.localPosition = new Vector3(xy.x, xy.y, -0.5f);
        tailFire.Play(true);
    }

    public void StopTailFire(float delay = 0)
    {
        // The delayed stop is a DOTween sequence targeted at tailFire so a later PlayTailFire can
        // cancel it before it fires.
        DOTween.Sequence()
            .InsertCallback(delay, delegate
            {
                tailFire.Stop(true);
            }
        )
        .SetTarget(tailFire)
        .Play();
    }

    void Update()
    {
        // Input is read before movement so a travel started this frame is already stepped in the
        // same Update; animation and the stability check then see the updated state.
        ProcessInput();
        UpdateActorMovement();
        UpdateViewParentPulling();
        UpdateAnimationState();
        CheckCharacterStable();
    }

    void ProcessInput()
    {
        var controlDirection = ControlDirection;
        // No input while the view is rotating or the direction is zero.
        if (controlDirection == 0 || GameContext.IsRotating)
        {
            return;
        }

        var viewPos = ViewPosition;
        var actorMovementLocked = !IsSteppable;
        var moveControlLocked = IsMoveControlLocked;
        var cantMove = moveControlLocked || actorMovementLocked || IsTravelling;
        if (cantMove)
        {
            return;
        }

        // Moves one view cell in the control direction; from view x 3 with direction -1 the target
        // is x 2, same y.
        viewPos.x += controlDirection;
        TravelTo(viewPos);
    }

    void UpdateActorMovement()
    {
        if (GameContext.IsRotating || !IsMovementUpdatable)
        {
            return;
        }

        // The controller is told each frame whether a step may start, then movement advances by
        // the frame time.
        travelController.steppable = IsSteppable;
        travelController.UpdateTravelling();
        UpdateMovement(Time.deltaTime);

        if (IsDying)
        {
            OnCharacterDying();
        }
    }

    public void AdvanceMovement(int frame = 1)
    {
        // Fixed step of 0.0333 s per frame; AdvanceMovement(3) advances 0.0999 s.
        UpdateMovement(0.0333f * frame);
    }

    public void UpdateMovementEventsOnly()
    {
        // A zero time step runs the movement update without advancing by time.
        UpdateMovement(0);
    }

    public void UpdateMovement(float deltaTime)
    {
        ActorMovement.UpdateMovement(deltaTime);
        // Facing follows the moving direction; a zero direction leaves the facing unchanged.
        FlipCharacterBy(ActorMovement.MovingDirection);
    }

	void CheckCharacterStable()
	{
        // Stable means grounded or on a fan, not moving and not transporting.
        var characterIsStable = IsActorStable && !IsActorMoving && !IsTransporting;

		if(!characterWasStable_ && characterIsStable)
		{
            GameContext.Emit<ICharacterEvent>(x => x.OnCharacterGotStable());
		}

        characterWasStable_ = characterIsStable;
	}

    public void UpdateAnimationState()
    {
        UpdateAnimationState(IsActorGrounded, IsTravelling, IsActorMoving, ControlDirection, Position, ActorMovement.VerticalSpeed);
    }

    void UpdateAnimationState(bool isActorGrounded, bool isStepping, bool isActorMoving, float controlDirection, Vector3 position, float verticalSpeed)
    {
        animStateData_.isActorGrounded = isActorGrounded;
        animStateData_.controlDirection = controlDirection;
        animStateData_.position = position;
        animStateData_.oldVPos = oldPosition_.y;
        animStateData_.vPos = position.y;
        animStateData_.vSpeed = verticalSpeed;
        // Flying only after two consecutive ungrounded calls, so a single airborne frame does not
        // count.
        animStateData_.flying = !isActorGrounded && !oldGrounded_;
        animStateData_.isStepping = isStepping;
        animStateData_.isActorMoving = isActorMoving;
        animStateData_.hasVerticalForce = ActorMovement.VerticalForce > 0;

        oldGrounded_ = isActorGrounded;
        oldPosition_ = position;
        animStateMachine.SetData(animStateData_);
        animStateMachine.ProceedState();
    }

    /// <summary>
    /// When blocked, onStopped runs at once and false is returned; otherwise the callbacks replace
    /// any still pending from an earlier travel and fire later from the travel controller events.
    /// </summary>
    public bool TravelTo(IntCoord viewPos, Action onComplete = null, Action onStopped = null)
    {
        if (IsTravelBlocked)
        {
            ShowWhyCharacterCantMove();

            if (onStopped != null)
            {
                onStopped();
            }

            return false;
        }

        onTravelComplete_ = onComplete;
        onTravelStopped_ = onStopped;
        travelController.TravelTo(viewPos);

        return true;
    }

    /// <summary>
    /// Stops movement and travel first, then places the character and recomputes both pulling
    /// offsets.
    /// </summary>
    public void MovePositionWithoutEvents(Vector3 position)
    {
        Stop();
        Position = position;
        AdjustPullingPosition();
        UpdateViewParentPulling();
    }

    void UpdateViewParentPulling()
    {
        if (!enableViewParentPulling)
        {
            return;
        }
        var grounded = IsActorGrounded;
        var moving = IsActorMoving;
        var groundedAndNotMoving = grounded && !moving;

        // A grounded, still character keeps the view parent at its own origin; otherwise the view
        // parent is moved to a pulled position when the utility finds one for the bounding box.
        if (groundedAndNotMoving)
        {
            RestoreViewParentPosition();
            return;
        }

        PullViewParentPositionIfPossible();
    }

    void RestoreViewParentPosition()
    {
        viewParentTr.localPosition = Vector3.zero;
    }

    void PullViewParentPositionIfPossible()
    {
        var map = GameContext.ActiveMap;
        var viewType = GameContext.ViewType;
        var pullingPos = Vector3.zero;

        if (CharacterViewPullingUtility.FindPullingPosForBoxObject(map, actorMovement.boundingBox, viewType, viewParentTr.position, ref pullingPos))
        {
            viewParentTr.position = pullingPos;
        }
    }

    public void Stop()
    {
        ActorMovement.Stop();
        StopTravellingOnly();
    }

    public void StopTravellingOnly()
    {
        travelController.StopTravelling();
    }

	/// <summary>
	/// Both callbacks are cleared after either outcome, so each travel runs at most one of them
	/// once.
	/// </summary>
	void TravelController_OnTravelFinished()
	{
        if(onTravelComplete_ != null)
        {
            onTravelComplete_();
        }

        onTravelComplete_ = null;
        onTravelStopped_ = null;
        EmitTravelFinished();
    }

    void TravelController_OnTravelStopped()
	{
        if (onTravelStopped_ != null)
        {
            onTravelStopped_();
        }

        onTravelComplete_ = null;
        onTravelStopped_ = null;
        EmitTravelStopped();
    }

    void ActorMovement_OnStepStart()
    {
        RecordManager.Incremental("moving", 1);
        GameContext.Emit<ICharacterStepEvent>(x => x.OnCharacterStepStart());
    }

    void ActorMovement_OnStepComplete()
    {
        GameContext.Emit<ICharacterStepEvent>(x => x.OnCharacterStepComplete());
    }

    void EmitTravelStopped()
    {
        GameContext.Emit<ICharacterTravelEvent>(
            x => x.OnCharacterTravelStopped());
    }

    void EmitTravelFinished()
    {
        GameContext.Emit<ICharacterTravelEvent>(
            x => x.OnCharacterTravelFinished());
    }

    public void EmitTransportStart()
    {
        GameContext.Emit<ICharacterTransportEvent>(
            x => x.OnCharacterTransportStart());
    }

    public void EmitTransportComplete()
    {
        GameContext.Emit<ICharacterTransportEvent>(
            x => x.OnCharacterTransportComplete());
    }

    /// <summary>
    /// Uses the state type's name as the state key.
    /// </summary>
    public void SetAnimState<T>(object param = null, bool updateNow = false) where T : StateBehaviour
    {
        SetAnimState(typeof(T).Name, param, updateNow);
    }

    public void SetAnimState(string stateName, object param = null, bool updateNow = false)
    {
        animStateMachine.SetState(stateName, param);

        if (updateNow)
        {
            UpdateAnimState();
        }
    }

    void UpdateAnimState()
    {
        animStateMachine.ProceedState();
    }

    public void ShowWhyCharacterCantMove()
    {
        if (TouchingMapObject is GumPlatform)
        {
            SetAnimState<CharacterGumReactionAnimState>();
        }
    }

    public void ShowBalloon(string imageName, float delay = 0, float seconds = 1.5f)
    {
        // The balloon side is the negated facing: with FlipDirection 1 it is shown at -1.
        balloon.ShowInSeconds(-(int)FlipDirection, imageName, delay, seconds);
    }

    IEnumerator DoShowRotationObstacleNotice(float delay)
    {
        yield return new WaitForSeconds(delay);
        FeedbackNoticeController.Instance.Show(Locale.Text("game.rotation_obstacle_found"));
    }

    public void MakeOverlay()
    {
        overlayFixer.enabled = true;
    }

    public void RestoreOverlay()
    {
        overlayFixer.enabled = false;
    }

	public void OnRotationControlBegin(Vector3 angle)
    {
        // Saves the exact position and grid cell at drag start; the finish and restart handlers
        // pull from and back to these.
        pullingRestorePos_ = Position;
        pullingRestoreWorldPos_ = WorldPosition;
        oldViewType_ = GameContext.ViewType;
    }

	public void OnRotationControlUpdate(Vector3 angle, MapObject obstacle)
    {
        ApplyObstaclePlatformMaterial(obstacle);
    }

    public void OnRotationControlFinishStarted(Vector3 angle)
    {
        // A pull happens only when a pulling position is found, differs from the saved position,
        // and no rotation obstacle stands at the saved cell for the new view type.
        var map = GameContext.ActiveMap;
        var pullingPos = Vector3.zero;
        var viewType = angle.GetViewTypeFrom();
        var touchedBlock = ActorMovement.LastTouchedBlock;
        var viewPos = touchedBlock.worldPosition;
        var obstacle = ActorMovementUtility.FindRotationObstacle(map, viewType, pullingRestoreWorldPos_);

        pulling_ = ActorMovementUtility.FindPullingPosition(map, viewType, viewPos, pullingRestorePos_, ref pullingPos);
        pulling_ &= pullingPos != pullingRestorePos_;
        pulling_ &= obstacle == null;

        // if destinatin is not on obstacle and follow viewParent rotation
        if (obstacle == null && viewType != viewParentTr.eulerAngles.GetViewTypeFrom())
        {
            SoundPlayer.Play("Jump");

            SetAnimState<CharacterRotationAnimState>(viewType);
            viewParentTr.rotation = viewType.GetQAngleFrom();
        }

        // The obstacle watcher is restarted so tinting follows the camera angle until the rotation
        // finishes.
        obstacleWatcher_.StopCoroutineSafely(this);
        obstacleWatcher_ = StartCoroutine(WatchObstaclePlatform());

        if (!pulling_)
        {
            return;
        }

        TweenEx.KillIfExists(pullingTweener_);
        // The character is reset to the saved position before the delayed pull tween starts.
        Position = pullingRestorePos_;
        pullingCoroutine_ = StartCoroutine(PullingCharacter_Helper_Rotation(pullingPos));
    }

    public void OnRotationControlObstacleFound(Vector3 angle, MapObject obstacle)
    {
    }

    public void OnRotationControlFinished(Vector3 angle)
    {
        // Cancels any pull tween and coroutine and snaps the view parent to the final view type.
        TweenEx.KillIfExists(pullingTweener_);
        viewParentTr.rotation = GameContext.ViewType.GetQAngleFrom();

        pullingCoroutine_ = pullingCoroutine_.StopCoroutineSafely(this);
        obstacleWatcher_ = obstacleWatcher_.StopCoroutineSafely(this);
    }

    public void OnRotationControlRestarted()
    {
        TweenEx.KillIfExists(pullingTweener_);

        // Nothing to undo unless the last finish started a pull; otherwise the character tweens
        // back to the saved position over pullingRestoreTime.
        if (!pulling_)
        {
            return;
        }

        pullingCoroutine_ = pullingCoroutine_.StopCoroutineSafely(this);
        obstacleWatcher_ = obstacleWatcher_.StopCoroutineSafely(this);
        SoundPlayer.Play("Landing");

        pullingTweener_ = DOTween.To(() => Position, delegate (Vector3 x)
        {
            Position = x;
        }, pullingRestorePos_, pullingRestoreTime)
        .SetEase(Ease.Linear)
        .OnKill(delegate
        {
            pullingTweener_ = null;
        });
    }

    void ApplyObstaclePlatformMaterial(MapObject targetObstacle)
    {
        // Same obstacle as before: nothing to change, so calling this every frame stays cheap.
        if (targetObstacle == lastObstacle_)
        {
            return;
        }

        // The previous obstacle's renderers get their saved materials back before another is
        // tinted; a null renderer still has its slot cleared.
        if (lastObstacle_ != null)
        {
            var rendererCount = lastObstacle_.GetViewRendererCount();

            for (var i=0; i<rendererCount; i++)
            {
                var lastRenderer = lastObstacle_.GetViewRenderer(i);

                if (lastRenderer != null)
                {
                    lastRenderer.sharedMaterial = lastObstacleOrgMats_[i];
                }
                lastObstacleOrgMats_[i] = null;
            }

            lastObstacle_ = null;
        }

        if (targetObstacle == null)
        {
            return;
        }

        // Each renderer's current material is saved by index and swapped for the cached tinted
        // copy.
        var obsRendererCount = targetObstacle.GetViewRendererCount();

        for (var i=0; i<obsRendererCount; i++)
        {
            var renderer = targetObstacle.GetViewRenderer(i);

            if (renderer == null)
            {
                lastObstacleOrgMats_[i] = null;
                continue;
            }

            lastObstacleOrgMats_[i] = renderer.sharedMaterial;
            renderer.sharedMaterial = GetObstacleMaterial(renderer.sharedMaterial);
        }

        lastObstacle_ = targetObstacle;
    }

    /// <summary>
    /// Property ids are looked up once here and used by GetObstacleMaterial.
    /// </summary>
    void InitializeObstacleMaterial()
    {
        stencilRefId_ = Shader.PropertyToID("_StencilRef");
        stencilWriteMaskId_ = Shader.PropertyToID("_StencilWriteMask");
        stencilZFailId_ = Shader.PropertyToID("_StencilZFail");
    }

    Material GetObstacleMaterial(Material material)
    {
        // Cached per source material, so repeated obstacles reuse one copy.
        Material obstacleMaterial = null;

        if (obstacleMats_.TryGetValue(material, out obstacleMaterial))
        {
            return obstacleMaterial;
        }

        const int MASK = 8;
        obstacleMaterial = new Material(material);
        obstacleMaterial.hideFlags = HideFlags.DontSave;

        // The stencil reference gets bit 8 ORed in, for example 1 becomes 9, and the write mask is
        // set to that same value.
        var mask = obstacleMaterial.GetInt(stencilRefId_) | MASK;
        obstacleMaterial.SetInt(stencilRefId_, mask);
        obstacleMaterial.SetInt(stencilWriteMaskId_, mask);
        // The stencil Z-fail property is set to 2.
        obstacleMaterial.SetInt(stencilZFailId_, 0x02);

        obstacleMats_.Add(material, obstacleMaterial);
        return obstacleMaterial;
    }

    /// <summary>
    /// Destroys every tinted copy made by GetObstacleMaterial.
    /// </summary>
    void ReleaseObstacleMaterials()
    {
        foreach (var material in obstacleMats_.Values)
        {
            DestroyImmediate(material);
        }

        obstacleMats_.Clear();
    }

    IEnumerator WatchObstaclePlatform()
    {
        ViewType viewType = ViewType.NONE;
        MapObject obstacle = null;

        // Runs every frame until OnRotationControlFinished or a restart stops it, tinting the
        // obstacle for the camera's current angle.
        while (true)
        {
            viewType = ViewCamera.instance.angle.GetViewTypeFrom();
            obstacle = FindRotationObstacle(viewType);
            ApplyObstaclePlatformMaterial(obstacle);
            yield return null;
        }
    }

    public MapObject FindRotationObstacle(ViewType viewType)
    {
        return ActorMovementUtility.FindRotationObstacle(GameContext.ActiveMap, viewType, WorldPosition);
    }

    /// <summary>
    /// Waits pullingStartWaitTime, tweens to the pulled position over pullingTime, then after
    /// pullingIdleTime more plays the landing sound, so the sound comes before the tween ends when
    /// idle time is shorter.
    /// </summary>
    IEnumerator PullingCharacter_Helper_Rotation(Vector3 pullingPos)
    {
        yield return new WaitForSeconds(pullingStartWaitTime);

        pullingTweener_ = DOTween.To(() => Position, delegate (Vector3 x)
        {
            Position = x;
        }, pullingPos, pullingTime)
        .SetEase(Ease.Linear)
        .OnKill(delegate
        {
            pullingTweener_ = null;
        });

        yield return new WaitForSeconds(pullingIdleTime);

        SoundPlayer.Play("Landing");
    }

    public float FlipDirection
    {
        get
        {
            // A negative x scale reads as 1, anything else as -1.
            return viewParentTr.localScale.x < 0 ? 1 : -1;
        }
    }

    public void FlipCharacterBy(float direction)
    {
        if (direction == 0)
        {
            return;
        }

        // A positive direction makes the x scale negative, so FlipDirection then reads 1; the
        // magnitude of the scale is kept.
        var newDirection = direction > 0 ? -1 : 1;
        var scale = viewParentTr.localScale;

        scale.x = Mathf.Abs(scale.x) * newDirection;
        viewParentTr.localScale = scale;
    }

    public void SetViewVisibility(bool visibility)
    {
        var wasVisible = viewTr.gameObject.activeSelf;

        // Does nothing when the visibility is already as requested; becoming visible replays the
        // animator.
        if (wasVisible == visibility)
        {
            return;
        }

        viewTr.gameObject.SetActive(visibility);

        if (visibility)
        {
            Animator.Replay();
        }
    }

    public void AdjustPullingPosition()
    {
        actorMovement.AdjustPullingPosition();
    }

    void OnCharacterDying()
    {
        // Runs the death handling once per fall; the flag is set even when OnCharacterDead finds
        // no block to revive from.
        if(!isDeadCalled_)
        {
            OnCharacterDead();
            isDeadCalled_ = true;
        }
    }

    void ResetDead()
    {
        isDeadCalled_ = false;
    }

    void OnCharacterDead()
    {
        // Only a fall from a FallingPlatform leads to revival; with no last block, or any other
        // block, nothing happens.
        var lastBlock = actorMovement.LastTouchedBlock;

        if (lastBlock == null)
        {
            return;
        }

        var mapObj = lastBlock.MapObject;

        if (mapObj is FallingPlatform)
        {
            Revive_FallingPlatform(mapObj as FallingPlatform);
        }
    }

    void Revive_FallingPlatform(FallingPlatform obj)
    {
        // The platform is rolled back and the revival script is given a target one unit above the
        // platform's original position.
        Stop();
        obj.Rollback();
        revivalProp_["$target_pos"] = (obj.nativePosition + new Vector3(0, 1, 0));
        AE.Play(AE.Sequence(
            revivalAEX.Create(revivalProp_),
            AE.Script(delegate()
            {
                FeedbackNoticeController.Instance.Show(Locale.Text("game.after_dying"));
                // The dead flag is cleared only when the revival sequence reaches this script
                // step, so dying frames before then are ignored.
                ResetDead();
            })),
            revivalActionInstance_
        );
    }
}
