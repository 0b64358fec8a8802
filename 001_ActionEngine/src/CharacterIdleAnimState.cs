/*
 * Default state: keeps the character steppable and checks fall, fan, jump, then run, in that
 * order, so earlier checks win. When nothing applies and the clip has ended, it replays an idle
 * variant.
 */
using System;
using UnityEngine;

public class CharacterIdleAnimState : CharacterAnimationStateBase
{
    private LockInstance lockInst_;
    
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("idle0", 0.2f);
        lockInst_ = Character.MakeSteppable();
    }

    public override void OnExit()
    {
        lockInst_.Release();
    }

    public override void OnUpdate()
    {
        if (Data.oldVPos > Data.vPos && Data.flying && Data.vSpeed < -1f)
        {
            SetState<CharacterFallAnimState>();
            return;
        }

        if (Data.hasVerticalForce)
        {
            SetState<CharacterFanAnimState>();
            return;
        }

        if ((Data.vSpeed > 0 && Data.isActorMoving) || (Data.oldVPos < Data.vPos && Data.flying))
        {
            SetState<CharacterJumpAnimState>();
            return;
        }

        if (Data.isActorMoving)
        {
            SetState<CharacterRunAnimState>();
            return;
        }

        // After an idle0 clip there is a 70% chance of idle0 again and a 30% chance of idle1;
        // after any other clip idle0 plays.
        if (!Animator.IsPlaying())
        {
            string clip = Animator.GetLastClipName();

            if (clip == "idle0")
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.7f)
                {
                    Animator.Play("idle0", 0.2f);
                }
                else
                {
                    Animator.Play("idle1", 0.2f);
                }
            }
            else
            {
                Animator.Play("idle0", 0.2f);
            }
        }
    }
}
