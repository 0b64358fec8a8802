/// <summary>
/// On entry makes the girl visible and plays the riding animation, then switches to idle once the
/// animator is no longer playing.
/// </summary>
public class CharacterRidingAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Character.GirlVisibility = true;
        Animator.Play("riding", 0f);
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
