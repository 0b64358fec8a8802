/*
 * Plays the run clip and spins the character's view one full relative turn, with an overlay shown
 * for the length of the state, then returns to idle once the clip stops.
 */
using ActionEngine;
using UnityEngine;

public sealed class CharacterChangePhaseAnimState : CharacterAnimationStateBase
{
    private readonly ActionInstance rotateActionInstance_ = new ActionInstance();

    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        Animator.Play("run", 0.1f, 0.2f);
        var animState = Animator.GetState("run");
        // Half the clip's real play time; length 0.8 at speed 2 gives 0.4 s of playback and a 0.2
        // s turn.
        var animDuration = animState.length / animState.speed * 0.5f;

        var dest = new Vector3(0, 360, 0);
        // Stops any turn still running so two turns never stack.
        rotateActionInstance_.Kill();
        ActionEngine.AE.Play(Character.View.AELocalRotate(dest, animDuration).SetRelative(true), rotateActionInstance_);
        
        Character.MakeOverlay();
    }
    
    public override void OnExit()
    {
        base.OnExit();
        
        Character.RestoreOverlay();
    }

    public override void OnUpdate()
    {
        if (Animator.IsPlaying())
            return;

        SetState<CharacterIdleAnimState>();
    }
}
