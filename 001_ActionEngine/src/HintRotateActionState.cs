/*
 * Consumes one rotation hint and replays it as a drag gesture. ROTATE_1, ROTATE_2 and ROTATE_3
 * become -90, +180 and +90 degrees. The rotation controller is driven through begin, update and
 * finish while the click hand presses and sweeps across the screen in the matching direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public sealed class HintRotateActionState : HintActionStateBase
{
    public HintRotateActionState()
    {
    }

    public override bool CheckIfProcessable(PathHintAction topAction, Queue<PathHintAction> queue)
    {
        return (topAction == PathHintAction.ROTATE_1 || topAction == PathHintAction.ROTATE_2 || topAction == PathHintAction.ROTATE_3);
    }

    public override IEnumerator ProcessQueue(Queue<PathHintAction> queue)
    {
        var action = queue.Dequeue();
        var angle = 0;
        if (action == PathHintAction.ROTATE_1)
        {
            angle = -90;
        }
        else if (action == PathHintAction.ROTATE_2)
        {
            angle = +180;
        }
        else if (action == PathHintAction.ROTATE_3)
        {
            angle = +90;
        }

        // Actions outside the three rotations leave angle at 0, and nothing is played for them.
        if (angle == 0)
        {
            yield break;
        }

        yield return Context.StartCoroutine(Rotate(angle));
    }

    private IEnumerator Rotate(int deltaAngle)
    {
        var rotationController = GameContext.RotationController;

        // 1.25 seconds per 90 degrees: ±90 gives 1.25 seconds and 180 gives 2.5.
        var duration = (Mathf.Abs(deltaAngle) / 90.0f) * 1.25f;
        var startAngle = ViewCamera.instance.angle;
        // Start and target both carry x raised by 15; only y differs, by deltaAngle.
        startAngle.x += 15;
        var targetAngle = startAngle;
        targetAngle.y += deltaAngle;

        var handStartPos = new Vector3(0, -1, 10);
        var handEndPos = new Vector3(0, -1, 10);
        // The sweep runs from -5 to +5 for 180 degrees, from -3 to +3 for +90 and from +3 to -3
        // for -90.
        if (deltaAngle >= 180.0f)
        {
            handStartPos.x = -5;
            handEndPos.x = +5;
        }
        else if (deltaAngle > 0.0f)
        {
            handStartPos.x = -3;
            handEndPos.x = +3;
        }
        else if (deltaAngle < 0.0f)
        {
            handStartPos.x = +3;
            handEndPos.x = -3;
        }

        Context.MoveClickHandOnScreen(handStartPos);
        Context.SetClickHand(HintModeRule.ClickHandType.UP);
        yield return new WaitForSeconds(0.05f);
        Context.SetClickHand(HintModeRule.ClickHandType.DOWN);
        yield return new WaitForSeconds(0.1f);

        // The rotation begins half a second after the press, updates while the hand sweeps, then
        // finishes one second before the hand hides.
        rotationController.BeginRotation(startAngle, 0.5f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Context.MoveClickHandOnScreen(handEndPos, duration);
        rotationController.UpdateRotation(targetAngle, duration, 0.15f, Ease.OutQuad, null, Ease.OutQuad, null);
        yield return new WaitForSeconds(duration);

        Context.SetClickHand(HintModeRule.ClickHandType.UP);
        rotationController.FinishRotation(targetAngle, 0.5f, 0.8f);
        yield return new WaitForSeconds(1.0f);

        Context.SetClickHand(HintModeRule.ClickHandType.NONE);
        yield return new WaitForSeconds(0.25f);
    }
}
