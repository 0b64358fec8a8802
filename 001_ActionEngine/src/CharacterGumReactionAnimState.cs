/*
 * On entry shows a gum balloon and a stuck-in-gum notice, then a coroutine returns to idle after
 * 0.6 seconds. Exit stops that coroutine, so a state that has already been left does not switch to
 * idle later.
 */
using System.Collections;
using UnityEngine;

public class CharacterGumReactionAnimState : CharacterAnimationStateBase
{
    Coroutine coroutine_;

    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Character.ShowBalloon("gum", 0f, 1.5f);
        FeedbackNoticeController.Instance.Show(Locale.Text("game.stuck_in_gum"));
        coroutine_ = Co.Run(WaitAndGoIdle());
    }

    private IEnumerator WaitAndGoIdle()
    {
        yield return new WaitForSeconds(0.6f);
        SetState<CharacterIdleAnimState>();
    }

    public override void OnExit()
    {
        Co.Stop(coroutine_);
    }
}
