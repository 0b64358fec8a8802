/*
 * Plays the run clip and step sound, and spawns dust just before the step ends. It ignores the
 * first 0.05 s, then goes to fan under vertical force, to fall on a steep drop while the clip
 * plays, and to idle once the clip stops.
 */
using UnityEngine;

public class CharacterRunAnimState : CharacterAnimationStateBase
{
    private float startTime_;
    
    public override void OnEnter(object param)
    {
        Animator.Play("run", 0.1f);
        SoundPlayer.Play("Step");
        
        // The dust fires 0.05 s before moveDuration ends, 0.1 ahead in the moving direction, and
        // only if the character is still grounded then.
        Co.Delay(() =>
        {
            if (!Character.IsActorGrounded)
                return;
            
            var p = Character.Position;
            int dir = Character.ActorMovement.MovingDirection;
            p += ViewTypeUtil.GetRight(GameScene.instance.ViewType) * dir * 0.1f;
            Particles.MakeDust(p + new Vector3(0, -0.5f), 3);
        }, Character.ActorMovement.moveDuration - 0.05f);

        startTime_ = Time.time;
    }

    public override void OnUpdate()
    {
        var delta = Time.time - startTime_;
        if (delta <= 0.05f)
        {
            return;
        }
        
        if (Data.hasVerticalForce)
        {
            SetState<CharacterFanAnimState>();
            return;
        }
        
        if (Animator.IsPlaying())
        {
            // Counts as steep when vPos dropped more than 0.05 below oldVPos.
            bool tooSteep = Data.oldVPos - Data.vPos > 0.05f;
            if (tooSteep)
            {
                SetState<CharacterFallAnimState>();
            }

            return;
        }

        SetState<CharacterIdleAnimState>();
        return;
    }
}
