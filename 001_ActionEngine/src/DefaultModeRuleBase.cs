/*
 * Reacts to the player touching a checkpoint, after OnInitialize has registered the rule as a
 * checkpoint listener. An inactive checkpoint only shows its conditions. An active one starts a
 * coroutine that waits for the character, then either ends the game as a success on the last map
 * or advances to the next phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------------------
// DefaultModeRuleBase
//-----------------------------------------------------------------------------
public abstract class DefaultModeRuleBase : PlayModeRuleBase, ICheckpointEvent
{
    protected DefaultModeRuleBase()
    {
    }

    // public methods
    public override void OnInitialize()
    {
        base.OnInitialize();

        GameContext.Listen<ICheckpointEvent>(this);
    }

    public void OnCheckpointTouched(CheckpointFlatObject checkpoint)
    {
        var nextMap = checkpoint.Parent.Next;

        if (checkpoint.Activated == false)
        {
            ShowCheckpointConditions();
            return;
        }

        Co.Run(RunCheckpointAction(checkpoint, nextMap));
    }
    
    private IEnumerator RunCheckpointAction(CheckpointFlatObject checkpoint, Map nextMap)
    {
        // Polls each frame so the clear or phase change only starts once the character can step
        // again.
        while (!Character.IsSteppable)
        {
            yield return null;
        }

        if (nextMap == null)
        {
            checkpoint.PlayClearAction();
            GameContext.FinishAsSuccessNow();
            yield break;
        }

        checkpoint.PlayDisappearAction();

        // Plays the phase-change animation, then finishes this phase and starts the next at the
        // checkpoint's native position.
        Character.SetAnimState<CharacterChangePhaseAnimState>();

        GameContext.FinishPhase(true);
        GameContext.NextPhase(checkpoint.nativePosition);
    }

    // protected methods
    virtual protected void ShowCheckpointConditions()
    {

    }
}
