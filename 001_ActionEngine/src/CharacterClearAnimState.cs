/*
 * On entry plays the clear animation, tweens local rotation back to zero in 0.1 seconds, and makes
 * the overlay.
 */
using DG.Tweening;
using UnityEngine;

public class CharacterClearAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("clear", 0.2f);
        Character.transform.DOLocalRotate(Vector3.zero, 0.1f);
        Character.MakeOverlay();
    }
}
