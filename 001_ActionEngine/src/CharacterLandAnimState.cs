/*
 * On landing spawns dust half a unit below the character and plays the land animation. It stays in
 * this state until the animator stops playing, then switches to idle.
 */
using UnityEngine;

public class CharacterLandAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        Particles.MakeDust(Data.position + new Vector3(0f, -0.5f), 3);
        Animator.Play("land", 0.1f);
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
