/*
 * Plays a two-step fan lift: entry records the entry time and starts a coroutine that plays
 * air_up, waits 0.15 seconds, then plays air_down. Exit passes that coroutine to Co.Stop, so
 * air_down is not started after the state is left.
 */
using System.Collections;
using UnityEngine;

public class CharacterFanMovingAnimState : CharacterAnimationStateBase
{
    private float time_;
    private Coroutine animCoroutine_;

    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        animCoroutine_ = Co.Run(_PlayAnim());
        time_ = Time.time;
    }

    private IEnumerator _PlayAnim()
    {
        Animator.Play("air_up", 0.05f, 1f, true);
        yield return new WaitForSeconds(0.15f);
        Animator.Play("air_down", 0.25f);
    }

    public override void OnExit()
    {
        base.OnExit();

        Co.Stop(animCoroutine_);
    }

    public override void OnUpdate()
    {
        var delta = Time.time - time_;
        // Both conditions must hold. For example, if the state is entered at time 10.0, the switch
        // to the fan state comes no earlier than 10.23, and only once the actor has stopped
        // moving.
        if (!Data.isActorMoving && delta >= 0.23f)
        {
            SetState<CharacterFanAnimState>();
            return;
        }
    }
}
