/*
 * Turns a LEFT or RIGHT hint into a single click-and-go move. It takes the first move and keeps
 * taking equal moves while a look-ahead step simulation finds nothing worth stopping at. It then
 * computes where to click for the total step count and plays the click-hand animation. Finally it
 * shows the flag, moves the character and waits for the animation to end.
 */
using System.Collections;
using System.Collections.Generic;
using ActionEngine;
using UnityEngine;
using DG.Tweening;


public sealed class HintMoveActionState : HintActionStateBase
{
    /// <summary>
    /// One reused instance: each PlayClickAction kills the previous sequence, and ProcessQueue
    /// waits on it until the hand is hidden.
    /// </summary>
    private readonly ActionInstance clickActionInstance_ = new ActionInstance();

    public HintMoveActionState()
    {
    }

    public override bool CheckIfProcessable(PathHintAction topAction, Queue<PathHintAction> queue)
    {
        switch (topAction)
        {
            case PathHintAction.LEFT:
            case PathHintAction.RIGHT:
                return true;
        }

        return false;
    }

    public override IEnumerator ProcessQueue(Queue<PathHintAction> queue)
    {
        var action = queue.Dequeue();
        var startAction = action;

        // step counts the dequeued moves as a signed offset: LEFT is -1 and RIGHT is +1.
        var dir = (action == PathHintAction.LEFT) ? -1 : +1;
        var step = dir;

        var map = GameContext.ActiveMap;
        var viewType = GameContext.ViewType;
        var character = GameContext.Character;
        var viewPos = character.ViewPosition;
        var isGrounded = character.IsActorGrounded;
        // Simulates from the character's real position. Each pass advances viewPos one step and
        // checks the cell reached. A break leaves the next equal move in the queue for a later
        // call. For example, LEFT, LEFT, LEFT, ROTATE_1 with no break gives step -3 and leaves
        // ROTATE_1 queued.
        while (queue.Count > 0 && queue.Peek() == startAction)
        {
            var stepResult = ActorMovementUtility.ComputeNextStep(map, viewType, viewPos, isGrounded, dir);
            viewPos = stepResult.viewPos;
            isGrounded = stepResult.isGrounded;

            var triggerBlock = map.FindFrontTriggerBlock(viewType, viewPos.x, viewPos.y,
                    (MapObjectBlock x) => x.colliderActive);
            // The platform check looks at the cell under the simulated position and only at blocks
            // with an active collider and y collision.
            var platformBlock = map.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y-1,
                    (MapObjectBlock x) => x.colliderActive && x.yCollision);

            if (triggerBlock != null && triggerBlock.MapObject != null && ShouldBreakOnTriggerBlock(triggerBlock.MapObject))
            {
                break;
            }

            if (platformBlock != null && platformBlock.MapObject != null && ShouldBreakOnSolidBlock(platformBlock.MapObject))
            {
                break;
            }

            queue.Dequeue();
            step += dir;
        }

        // The click target comes from the character's actual position and the accumulated step,
        // not from the simulated viewPos.
        var clickRange = ClickAndGoController.ComputeClickRange(map, viewType, character.ViewPosition, character.IsActorGrounded, step);
        var handWorldPos = WorldPositionUtil.GetWorldPos(clickRange.flagPosition, viewType).ToVector3();

        PlayClickAction(handWorldPos, viewType, clickRange.flagPosition);
        // The hand press starts 0.15 seconds before the flag appears.
        yield return new WaitForSeconds(0.15f);

        ClickFlag.Instance.ShowUp(viewType, handWorldPos);

        // Moves the full accumulated step and waits until the travel ends.
        yield return Context.StartCoroutine(MoveCharacter(step));

        ClickFlag.Instance.Hide();
        while (clickActionInstance_.State == ActionInstance.InstanceState.Running) yield return null;
    }

    /// <summary>
    /// A checkpoint that is not activated never stops a run; any other trigger object stops it
    /// until it has been used.
    /// </summary>
    private static bool ShouldBreakOnTriggerBlock(MapObject obj)
    {
        if (obj is CheckpointFlatObject checkpoint)
        {
            if (checkpoint.Activated == false)
            {
                return false;
            }
        }

        return !obj.Used;
    }

    /// <summary>
    /// Cube, falling, on-off and fan platforms never stop a run; any other platform object stops it
    /// until it has been used.
    /// </summary>
    private static bool ShouldBreakOnSolidBlock(MapObject obj)
    {
        if (obj is CubePlatform)
        {
            return false;
        }

        if (obj is FallingPlatform)
        {
            return false;
        }

        if (obj is OnOffPlatform)
        {
            return false;
        }

        if (obj is FanPlatform)
        {
            return false;
        }

        return !obj.Used;
    }

    private IEnumerator MoveCharacter(int dir)
    {
        var character = GameContext.Character;

        var viewPos = character.ViewPosition;
        // Despite the name, dir is the signed step count; the character travels to its x plus that
        // offset.
        viewPos.x += dir;

        var stopped = false;
        // Both callbacks set the same flag, so the wait ends on whichever one TravelTo calls.
        character.TravelTo(viewPos, (System.Action)(() => { stopped = true; }), (System.Action)(() => { stopped = true; }));
        while (stopped == false)
        {
            yield return null;
        }
    }

    private void PlayClickAction(Vector3 pos, ViewType viewType, IntCoord viewPos)
    {
        clickActionInstance_.Kill();

        // The hand sits 0.25 units along the view's right direction and 0.5 units below the click
        // point.
        var dx = ViewTypeUtil.GetRight(viewType) * 0.25f;
        var dy = new Vector3(0, -0.5f);

        // Timeline: the hand appears up, presses down with the click particle after 0.1 seconds,
        // lifts after 0.3 more and hides after 0.25 more, 0.65 seconds in all.
        ActionEngine.AE.Play(ActionEngine.AE.Sequence(
            ActionEngine.AE.Script(() =>
            {
                Context.MoveClickHandOnWorld(pos + dx + dy);
                Context.SetClickHand(HintModeRule.ClickHandType.UP);
            }),
            ActionEngine.AE.Delay(0.1f),
            ActionEngine.AE.Script(() =>
            {
                Context.SetClickHand(HintModeRule.ClickHandType.DOWN);

                ClickAndGoController.PlayParticle(viewType, viewPos, true);
            }),
            ActionEngine.AE.Delay(0.3f),
            ActionEngine.AE.Script(() =>
            {
                Context.SetClickHand(HintModeRule.ClickHandType.UP);
            }),
            ActionEngine.AE.Delay(0.25f),
            ActionEngine.AE.Script(() =>
            {
                Context.SetClickHand(HintModeRule.ClickHandType.NONE);
            })), clickActionInstance_);
    }
}
