/// <summary>
/// Plays the downward air clip and leaves on landing (with a sound) to the land state. If vPos has
/// not dropped below oldVPos it switches to the fan state when there is vertical force, otherwise
/// to jump. A dying check comes only after those.
/// </summary>
public class CharacterFallAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        Animator.Play("air_down", 0.2f);
    }

    public override void OnUpdate()
    {
        if (Data.isActorGrounded)
        {
            SoundPlayer.Play("Landing");
            SetState<CharacterLandAnimState>();
        }
        else if (Data.vPos >= Data.oldVPos)
        {
            if (Data.hasVerticalForce)
            {
                SetState<CharacterFanAnimState>();
            }
            else
            {
                SetState<CharacterJumpAnimState>();
            }
        }
        else if (Character.IsDying)
        {
            SetState<CharacterDyingAnimState>();
        }
    }
}
