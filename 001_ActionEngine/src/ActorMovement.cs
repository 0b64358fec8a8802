/*
 * Moves an actor one view column at a time and integrates its vertical speed, then reports which
 * blocks and triggers it touches. UpdateMovement splits the frame into sub-steps of at most
 * maximumDeltaTime, and each sub-step runs in a fixed order: horizontal interpolation, vertical
 * movement, ground block lookup, depth pulling, block and trigger events, then queued events. Step
 * and Jump only set the target; UpdateStep moves toward it and queues OnStepComplete, which runs
 * after that sub-step's block events. The grounded, standing and moving flags written by the
 * movement steps are read later by the block and event steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent (typeof (PlatformerCharacterController))]
public sealed class ActorMovement : MonoBehaviour
{
    /// <summary>
    /// Every position change goes through this controller; its Move result supplies the grounded
    /// and roof flags.
    /// </summary>
    private PlatformerCharacterController controller_;

    public BoxCollider boundingBox;
    public float moveDuration = 0.2f;
    public float jumpForce = 9.0f;
    public float jumpDuration = 0.4f;
    public bool useVerticalForce = true;
    public bool eventEnabled = true;
    public float maximumDeltaTime = 0.04f;
    /// <summary>
    /// Holds one tag per tagger, so setting a tag again for the same tagger replaces the old one.
    /// </summary>
    private readonly Dictionary<object, string> tags_ = new Dictionary<object, string>();
    
    /// <summary>
    /// Events raised during a sub-step wait here so handlers see the position and block state after
    /// that whole sub-step.
    /// </summary>
    private readonly Queue<Action> delayedEventQueue_ = new Queue<Action>();

    // 이동용 멤버 변수
    private float moveEndPos_;
    private float moveRemainingTime_;
    /// <summary>
    /// Snap target used when the step times out before reaching moveEndPos_.
    /// </summary>
    private IntCoord moveTargetViewPos_;

    public event Action OnStepStart;
    public event Action OnStepComplete;

    /// <summary>
    /// Carried between sub-steps; each vertical update adds forces and gravity to it.
    /// </summary>
    private float lastVerticalSpeed_;
    private float avgVerticalSpeed_;
    private float avgVerticalSpeedDampVelo_ = 0;
    private float lastVerticalForce_;

    /// <summary>
    /// touchedTriggers_ holds the triggers that accepted a collision and still overlap;
    /// touchedTriggersDummy_ is the scratch set, and the two are swapped after each trigger update.
    /// </summary>
    private HashSet<MapObjectBlock> touchedTriggers_ = new HashSet<MapObjectBlock>();
    private HashSet<MapObjectBlock> touchedTriggersDummy_ = new HashSet<MapObjectBlock>();
    /// <summary>
    /// Cleared and refilled on every FindTouchingTriggers call, so the returned set is only valid
    /// until the next call.
    /// </summary>
    private readonly HashSet<MapObjectBlock> touchingTriggers_ = new HashSet<MapObjectBlock>();
    /// <summary>
    /// Block that last got OnActorEnter; lastStandBlock_ is the block that last got OnActorStand.
    /// </summary>
    private MapObjectBlock lastEnteredBlock_;
    private MapObjectBlock lastStandBlock_;
    
    void Awake()
    {
        controller_ = GetComponent<PlatformerCharacterController>();
        IsGrounded = false;
        IsStanding = false;
        MovingDirection = 0;
    }
    
    public Vector3 Position
    {
        get { return controller_.Position; }
        set { controller_.Position = value; }
    }

    public IntCoord WorldPosition
    {
        get { return WorldPositionUtil.FromVectorPosition(Position); }
    }

    public IntCoord ViewPosition
    {
        get { return WorldPositionUtil.GetViewPos(WorldPosition, CurrentViewType); }
    }

    public Vector3 PrecisedViewPosition
    {
        // Unrounded view position, unlike ViewPosition, which goes through the integer world cell.
        get { return WorldPositionUtil.GetViewPos(Position, CurrentViewType); } 
    }

    public bool IsGrounded
    {
        get; private set;
    }

    public bool IsStanding
    {
        get; private set;
    }

    public bool IsTouchedRoof
    {
        get; private set;
    }
    
    public bool IsMoving
    {
        get { return MovingDirection != 0; }
    }

    public int MovingDirection
    {
        get; private set;
    }

    public float VerticalSpeed
    {
        get { return lastVerticalSpeed_; }
    }
    
    public float AvgVerticalSpeed
    {
        get { return avgVerticalSpeed_; }
    }

    public float VerticalForce
    {
        get { return lastVerticalForce_; }
    }
    
    private ViewType CurrentViewType
    {
        get { return GameScene.instance.ViewType; }
    }

    private Map ActiveMap
    {
        get { return GameScene.instance.ActiveMap; }
    }

    public void SetTag(object tagger, string tag)
    {
        tags_[tagger] = tag;
    }
    
    public void RemoveTag(object tagger)
    {
        if (!tags_.ContainsKey(tagger))
            return;
        
        tags_.Remove(tagger);
    }

    /// <summary>
    /// Scans every tag value, so any tagger holding the tag is enough.
    /// </summary>
    public bool HasTag(string tag)
    {
        return tags_.ContainsValue(tag);
    }
    
    public bool HasTagger(object tagger)
    {
        return tags_.ContainsKey(tagger);
    }

    /// <summary>
    /// Clears the step and all vertical speed without queuing OnStepComplete.
    /// </summary>
    public void Stop()
    {
        MovingDirection = 0;
        ResetVerticalForces();
    }
    
    /// <summary>
    /// A deltaTime above zero is split into chunks; for 0.1 with maximumDeltaTime 0.04 the
    /// sub-steps are 0.04, 0.04 and 0.02. A deltaTime of zero or less runs exactly one sub-step
    /// with that value.
    /// </summary>
    public void UpdateMovement(float deltaTime = 0)
    {
        bool loop = deltaTime <= 0;

        for (float dt = deltaTime; dt > 0 || loop; loop = false)
        {
            float stepDT = Mathf.Min(dt, maximumDeltaTime);
            
            UpdateStep(stepDT);
            UpdateVerticalPosition(stepDT);
            // Runs after the vertical move so the ground block matches the new position and
            // grounded flag.
            UpdateBlocks();
            AdjustPullingPosition();
            UpdateBlockEvents();
            // Runs last, so OnStepComplete handlers see the block events of this sub-step already
            // applied.
            ExecuteDelayedEvents();
            
            dt -= stepDT;
        }
    }

    /// <summary>
    /// The end x is the current view x plus direction, rounded; from x 3.4 with direction 1 the
    /// target is 4. A duration of zero or less falls back to moveDuration. OnStepStart runs
    /// immediately rather than being queued.
    /// </summary>
    public void Step(int direction, IntCoord targetViewPos, float duration = -1)
    {
        var viewPos = WorldPositionUtil.GetViewPos(Position, CurrentViewType);
        
        MovingDirection = direction;
        moveEndPos_ = Mathf.RoundToInt(viewPos.x + direction);
        moveRemainingTime_ = duration > 0 ? duration : moveDuration;
        moveTargetViewPos_ = targetViewPos;
        
        RunEvent(OnStepStart);
    }

    public void Jump(int direction, IntCoord targetViewPos)
    {
        Step(direction, targetViewPos, jumpDuration);
        
        // Adds to the current vertical speed instead of replacing it, so an upward speed already
        // present stacks with the jump.
        lastVerticalSpeed_ += jumpForce;
    }

    public ActorMovementUtility.StepResult ComputeNextStep(int direction)
    {
        return ActorMovementUtility.ComputeNextStep(
            ActiveMap, CurrentViewType, ViewPosition, IsGrounded, direction);
    }

    public bool IsPossibleToMove(int direction)
    {
        var step = ComputeNextStep(direction);
        var type = step.stepType;

        return type != ActorMovementUtility.StepType.BLOCKED && type != ActorMovementUtility.StepType.DIE;
    }
    
    /// <summary>
    /// Each call covers the fraction dt / remaining time of the remaining distance, so the actor
    /// arrives linearly when the time runs out. For distance 1, 0.2 s left and dt 0.04, r is 0.2
    /// and it moves 0.2; next call 0.8 left, r 0.25, again 0.2. Once remaining time is at most dt,
    /// r is 1 and the rest is covered.
    /// </summary>
    private void UpdateStep(float dt)
    {
        if (MovingDirection == 0) return;

        var viewType = GameScene.instance.ViewType;
        var right = ViewTypeUtil.GetRight(viewType);
        var viewPos = WorldPositionUtil.GetViewPos(Position, viewType);
        float scaledDist = moveEndPos_ - viewPos.x;

        float r = 1.0f;
        if (moveRemainingTime_ > dt)
        {
            r = dt / moveRemainingTime_;
        }

        moveRemainingTime_ -= dt;
        
        float displace = r * scaledDist;
        controller_.Move(displace * right);

        viewPos = WorldPositionUtil.GetViewPos(Position, viewType);
        bool pass = Mathf.Abs(viewPos.x - moveEndPos_) <= 0.01f;
        
        bool timeout = moveRemainingTime_ <= 0;

        // If a collision kept the actor from the target before time ran out, it is placed on
        // moveTargetViewPos_ at its current rounded depth.
        if (!pass && timeout)
        {
            var viewPos2 = moveTargetViewPos_;
            viewPos2.z = Mathf.RoundToInt(viewPos.z);
            var p3 = WorldPositionUtil.GetWorldPos(viewPos2, viewType);
            Position = p3.ToVector3();
        }

        // Either reaching the target or timing out ends the step; the completion event is queued,
        // not run here.
        if (pass || timeout)
        {
            MovingDirection = 0;
            EnqueueDelayedEvent(OnStepComplete);
        }
    }

    private float ComputeVerticalForceSum(float dt)
    {
        return ActorPhysics.ComputeVerticalForce(this, dt);
    }

    private void ResetVerticalForces()
    {
        lastVerticalSpeed_ = 0;
        avgVerticalSpeed_ = 0;
        avgVerticalSpeedDampVelo_ = 0;
        lastVerticalForce_ = 0;
    }
    
    /// <summary>
    /// Adds the force sum and gravity only when useVerticalForce is set, caps falling speed at
    /// -9.8, then moves. Speed is zeroed on landing, or on hitting a roof while rising, so it does
    /// not build up against a surface.
    /// </summary>
    private void UpdateVerticalPosition(float dt)
    {
        float vSpeed = lastVerticalSpeed_;

        if (useVerticalForce)
        {
            float vSum = ComputeVerticalForceSum(dt);
            vSpeed += vSum;
            vSpeed += ActorPhysics.GRAVITY * dt;
            lastVerticalForce_ = vSum;
        }
        else
        {
            lastVerticalForce_ = 0;
        }

        vSpeed = Mathf.Max(vSpeed, -9.8f);
        
        var result = controller_.Move(new Vector3(0, vSpeed * dt, 0));
        bool grounded = result.isGrounded;
        bool touchingRoof = (result.flags & CollisionFlags.Above) != 0;

        if (grounded || (touchingRoof && vSpeed > 0))
        {
            vSpeed = 0;
        }

        IsGrounded = grounded;
        IsTouchedRoof = touchingRoof;
        // Standing needs both ground contact and no step in progress.
        IsStanding = MovingDirection == 0 && IsGrounded;
        
        lastVerticalSpeed_ = vSpeed;
        // Smoothed copy of the vertical speed with a 0.333 s damping time, kept separate from the
        // raw value used for movement.
        avgVerticalSpeed_ = Mathf.SmoothDamp(avgVerticalSpeed_, vSpeed, ref avgVerticalSpeedDampVelo_, 0.333f);
    }

    // Block related

    public MapObjectBlock LastTouchedBlock
    {
        // Keeps the last block found underfoot even after leaving the ground; TouchingBlock hides
        // it while airborne.
        get; private set;
    }
    
    public MapObjectBlock TouchingBlock
    {
        get { return IsGrounded ? LastTouchedBlock : null; }
    }

    public void AdjustPullingPosition()
    {
        var ground = FindNearestGroundSolidBlock();
        AdjustPullingPosition(ground);
    }
    
    /// <summary>
    /// When the ground block sits at another depth, the actor is moved onto that depth so it stays
    /// on the block under any view.
    /// </summary>
    private void AdjustPullingPosition(MapObjectBlock ground)
    {
        if (ground == null)
            return;
        
        Vector3 pullingPos = Vector3.zero;
        var g = ground.worldPosition;
        
        if (ActorMovementUtility.FindPullingPosition(ActiveMap, CurrentViewType, g, Position, ref pullingPos))
        {
            Position = pullingPos;
        }
    }

    /// <summary>
    /// A null result leaves the previous block in place.
    /// </summary>
    private void UpdateBlocks()
    {
        var touchingBlock = FindTouchingSolidBlock();

        if (touchingBlock != null)
        {
            LastTouchedBlock = touchingBlock;
        }
    }

    private void UpdateBlockEvents()
    {
        if (eventEnabled)
            UpdateTriggerEvents();

        if (eventEnabled)
            UpdateSolidBlockEvents();
    }

    private void EnqueueDelayedEvent(Action evt)
    {
        delayedEventQueue_.Enqueue(evt);
    }

    private void RunEvent(Action evt)
    {
        if (evt != null)
            evt();
    }

    /// <summary>
    /// The loop also runs events that handlers enqueue while the queue is draining.
    /// </summary>
    private void ExecuteDelayedEvents()
    {
        while (delayedEventQueue_.Count > 0)
        {
            var evt = delayedEventQueue_.Dequeue();
            RunEvent(evt);
        }
    }

    /// <summary>
    /// When the touching block changes, the old block gets OnActorExit before the new one gets
    /// OnActorEnter, and the stand record is reset so the new block can receive OnActorStand.
    /// OnActorStand fires once per block, on the first sub-step the actor is standing there; a
    /// block reached mid-step gets it only after the step ends.
    /// </summary>
    private void UpdateSolidBlockEvents()
    {
        var touchingBlock = TouchingBlock;

        if (lastEnteredBlock_ != touchingBlock)
        {
            if (lastEnteredBlock_ != null)
            {
                lastEnteredBlock_.OnActorExit(this);
            }

            if (touchingBlock != null)
            {
                touchingBlock.OnActorEnter(this);
            }

            lastStandBlock_ = null;
        }
            
        if (lastStandBlock_ != touchingBlock && IsStanding)
        {
            if (touchingBlock != null)
            {
                touchingBlock.OnActorStand(this);
            }
            lastStandBlock_ = touchingBlock;
        }

        lastEnteredBlock_ = touchingBlock;
    }

    /// <summary>
    /// A newly overlapping trigger is tracked only if OnCollideWithActor returns true; otherwise it
    /// is offered again on the next sub-step. Tracked triggers missing from the new set get
    /// OnExitActor. The swap then makes the new set current without allocating.
    /// </summary>
    private void UpdateTriggerEvents()
    {
        var touchingTriggers = FindTouchingTriggers();
        touchedTriggersDummy_.Clear();
        foreach (var trigger in touchingTriggers)
        {
            if (touchedTriggers_.Contains(trigger))
            {
                touchedTriggersDummy_.Add(trigger);
                continue;
            }

            bool activated = trigger.OnCollideWithActor(this);
            if (!activated)
                continue;

            touchedTriggersDummy_.Add(trigger);
        }

        foreach (var trigger in touchedTriggers_)
        {
            if (touchedTriggersDummy_.Contains(trigger))
                continue;

            trigger.OnExitActor(this);
        }

        var tmp = touchedTriggers_;
        touchedTriggers_ = touchedTriggersDummy_;
        touchedTriggersDummy_ = tmp;
    }
    
    private MapObjectBlock FindNearestGroundSolidBlock()
    {
        var viewType = CurrentViewType;
        var p = ViewPosition;

        // Searches up to 15 cells downward from the actor's view cell for an active block with y
        // collision.
        return ActiveMap.CastFrontSolidBlock(viewType, p.x, p.y, IntCoord.down, x => x.colliderActive && x.yCollision, 15);
    }

    /// <summary>
    /// A zero move only queries ground contact. The three cells below the actor (x-1, x, x+1) are
    /// compared by the horizontal view distance between each block centre and the actor, and the
    /// closest wins; on a tie the later cell wins. For an actor at view x 5.3, blocks at 4, 5 and 6
    /// give 1.3, 0.3 and 0.7, so block 5 is chosen.
    /// </summary>
    private MapObjectBlock FindTouchingSolidBlock()
    {
        var result = controller_.Move(Vector3.zero);
        if (!result.isGrounded)
            return null;

        var viewType = CurrentViewType;
        var prevPos = Position;
        var p = ViewPosition;

        MapObjectBlock nearestTouchedBlock = null;
        float minDistToCenter = 10;

        for (int xOffset = -1; xOffset <= 1; ++xOffset)
        {
            var block = ActiveMap.FindFrontSolidBlock(viewType, p.x + xOffset, p.y - 1);
            if (block == null)
                continue;

            var displace = block.nativePosition - prevPos;
            var viewDisplace = WorldPositionUtil.GetViewPos(displace, viewType);

            float distToCenter = Mathf.Abs(viewDisplace.x);
            if (minDistToCenter < distToCenter)
                continue;

            minDistToCenter = distToCenter;
            nearestTouchedBlock = block;
        }

        return nearestTouchedBlock;
    }

    private HashSet<MapObjectBlock> FindTouchingTriggers()
    {
        touchingTriggers_.Clear();
        
        var viewType = CurrentViewType;
        var viewPos = ViewPosition;
        int movingDirection = MovingDirection;
        
        // While stepping on the ground, an actor more than 0.15 past its cell in the moving
        // direction reports no triggers, so tracked triggers receive OnExitActor at that point.
        if (movingDirection != 0 && IsGrounded)
        {
            var precisedViewPos = PrecisedViewPosition;
            var diff = precisedViewPos.x - viewPos.x;
            var distToRight = diff * movingDirection;

            if (distToRight > 0.15f)
                return touchingTriggers_;
        }
        
        // Only the actor's own view cell is checked, and only active, collider-enabled trigger
        // blocks are kept.
        var blocks = ActiveMap.ViewPosMap.FindBlocksBy(viewType, viewPos.x, viewPos.y);
        if (blocks == null)
            return touchingTriggers_;

        for (int i = 0; i < blocks.Count; ++i)
        {
            var blockInfo = blocks[i];
            var block = blockInfo.block;

            if (!block.gameObject.activeInHierarchy)
                continue;

            if (block.type != MapObjectBlock.Type.TYPE_TRIGGER)
                continue;

            if (!block.colliderActive)
                continue;

            touchingTriggers_.Add(block);
        }

        return touchingTriggers_;
    }
}
