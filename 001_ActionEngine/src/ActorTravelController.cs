/*
 * Walks an actor toward a target view x one grid step at a time using ActorMovement. The owner
 * calls UpdateTravelling; whenever no step is in progress, it plans the next step and starts a
 * walk or a jump. The OnStepComplete handler ends travel when the x target is reached, or when the
 * actor is grounded and the next step would block or kill it. Only the x coordinate of the target
 * is compared.
 */
using UnityEngine;
using System;
using TinyJSON;

[RequireComponent (typeof (ActorMovement))]
public sealed class ActorTravelController : MonoBehaviour
{
    private ActorMovement actorMovement_;

    private IntCoord travelPos_;
    public bool steppable = true;

    public event Action OnTravelStart;
    public event Action OnTravelFinished;
    public event Action OnTravelStopped;

    void Awake()
    {
        actorMovement_ = GetComponent<ActorMovement>();
        actorMovement_.OnStepComplete += ActorMovement__OnStepComplete;
        IsTravelling = false;
    }
    
    public bool IsTravelling
    {
        get; private set;
    }

    /// <summary>
    /// Ends any current travel first, so OnTravelStopped fires before the new target is set.
    /// </summary>
    public void TravelTo(IntCoord viewPos)
    {
        StopTravelling();
        
        travelPos_ = viewPos;
        IsTravelling = true;
    }

    public void StopTravelling()
    {
        if (!IsTravelling)
            return;
        
        IsTravelling = false;
        
        if (OnTravelStopped != null)
            OnTravelStopped();
    }

    /// <summary>
    /// Waits while a step is running. With steppable false the travel pauses without finishing.
    /// WALK and FALL become a Step and CLIMB becomes a Jump; BLOCKED, DIE and UNDEFINED all finish
    /// the travel.
    /// </summary>
    public void UpdateTravelling()
    {
        if (!IsTravelling)
            return;
        
        if (actorMovement_.MovingDirection != 0)
            return;

        var viewPos = actorMovement_.ViewPosition;
        var viewDiff = travelPos_.x - viewPos.x;
        // dir is 0 once the actor is already on the target x.
        var dir = viewDiff == 0 ? 0 : (int)Mathf.Sign(viewDiff);

        if (!steppable)
            return;
        
        var step = actorMovement_.ComputeNextStep(dir);
        switch (step.stepType)
        {
            case ActorMovementUtility.StepType.FALL:
            case ActorMovementUtility.StepType.WALK:
                actorMovement_.Step(dir, step.viewPos);
                break;
            
            case ActorMovementUtility.StepType.CLIMB:
                actorMovement_.Jump(dir, step.viewPos);
                break;
            
            default:
                FinishTravel();
                break;
        }
    }

    /// <summary>
    /// After a step that leaves the actor airborne, for example on a fan, no check is made here;
    /// UpdateTravelling plans again once the actor is idle.
    /// </summary>
    private void ActorMovement__OnStepComplete()
    {
        if (!IsTravelling)
            return;

        if (actorMovement_.MovingDirection != 0)
            return;
        
        var viewPos = actorMovement_.ViewPosition;
        var viewDiff = travelPos_.x - viewPos.x;
        bool finished = viewDiff == 0;

        if (finished)
        {
            FinishTravel();
            return;
        }
            
        var grounded = actorMovement_.IsGrounded;
            
        if (grounded)
        {
            var dir = (int)Mathf.Sign(viewDiff);
            var step = actorMovement_.ComputeNextStep(dir);

            switch (step.stepType)
            {
                case ActorMovementUtility.StepType.DIE:
                case ActorMovementUtility.StepType.BLOCKED:
                    FinishTravel();
                    break;
            }
        }
    }

    private void FinishTravel()
    {
        IsTravelling = false;

        if (OnTravelFinished != null)
            OnTravelFinished();
    }
}
