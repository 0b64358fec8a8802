/*
 * On entry plays the fail animation and tweens local rotation back to zero in 0.1 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class CharacterFailAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("fail", 0.2f);
        Character.transform.DOLocalRotate(Vector3.zero, 0.1f);
    }
}
