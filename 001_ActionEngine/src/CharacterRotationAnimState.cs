/// <summary>
/// On entry plays the run animation at speed 0.5, then switches to idle once the animator is no
/// longer playing.
/// </summary>
public class CharacterRotationAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("run", 0.1f, 0.5f);
    }

    public override void OnUpdate()
    {
        if (Animator.IsPlaying())
        {
            return;
        }
        SetState<CharacterIdleAnimState>();
    }
}
