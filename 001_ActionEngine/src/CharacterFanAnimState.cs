/// <summary>
/// Plays the upward air clip and keeps the character steppable until exit. It falls when descending
/// without force, lands when grounded, not rising and idle, and moves to the moving-fan state when
/// force and movement coexist.
/// </summary>
public class CharacterFanAnimState : CharacterAnimationStateBase
{
    private LockInstance lockInst_;

    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("air_up", 0.15f);

        lockInst_ = Character.MakeSteppable();
    }

    public override void OnExit()
    {
        base.OnExit();

        // The lock is released exactly once, on leaving the state.
        if (lockInst_ != null)
            lockInst_.Release();
    }

    public override void OnUpdate()
    {
        if (Data.oldVPos > Data.vPos && Data.flying && !Data.hasVerticalForce)
        {
            SetState<CharacterFallAnimState>();
            return;
        }

        if (Data.isActorGrounded && Data.vSpeed <= 0 && !Data.isActorMoving)
        {
            SetState<CharacterLandAnimState>();
            return;
        }

        if (Data.hasVerticalForce && Data.isActorMoving)
        {
            SetState<CharacterFanMovingAnimState>();
            return;
        }
    }
}
