/// <summary>
/// Plays the jump sound, dust and clip on entry. It moves to fall when descending without force, to
/// idle on landing, or to fan under vertical force.
/// </summary>
public class CharacterJumpAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        SoundPlayer.Play("Jump");
        // Dust appears half a unit below the character.
        Particles.MakeDust(Data.position + new UnityEngine.Vector3(0, -0.5f), 1);
        Animator.Play("jump", 0f);
    }

    public override void OnUpdate()
    {
        if (Data.oldVPos > Data.vPos && Data.flying && !Data.hasVerticalForce)
        {
            SetState<CharacterFallAnimState>();
            return;
        }

        if (Data.isActorGrounded && Data.vSpeed <= 0)
        {
            SetState<CharacterIdleAnimState>();
            return;
        }

        if (Data.hasVerticalForce)
        {
            SetState<CharacterFanAnimState>();
            return;
        }
    }
}
