/*
 * Consumes a single PORTAL action by waiting one frame, then until the character stops
 * transporting, then 0.2 seconds, so the next hint action starts after the portal move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class HintPortalActionState : HintActionStateBase
{
    public HintPortalActionState()
    {
    }

    public override bool CheckIfProcessable(PathHintAction topAction, Queue<PathHintAction> queue)
    {
        return (topAction == PathHintAction.PORTAL);
    }

    public override IEnumerator ProcessQueue(Queue<PathHintAction> queue)
    {
        var character = GameContext.Character;

        var action = queue.Dequeue();
        if (action == PathHintAction.PORTAL)
        {
            // The first poll of IsTransporting happens on the next frame.
            yield return null;

            while (character.IsTransporting)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.2f);
        }
    }
}
