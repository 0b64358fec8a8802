/// <summary>
/// Plays part of the run clip and returns to idle when it ends, unless vertical force switches to
/// the fan state first.
/// </summary>
public class CharacterItemJumpAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("run", 0f, 0.5f);
    }

    public override void OnUpdate()
    {
        if (Data.hasVerticalForce)
        {
            SetState<CharacterFanAnimState>();
            return;
        }

        if (Animator.IsPlaying())
            return;

        SetState<CharacterIdleAnimState>();

        return;
    }
}
