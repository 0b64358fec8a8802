/*
 * Handles a return after a clear when the player now stands at a gate. Prepare marks the gate
 * closed and places the pin and scroller on the previous level. Play waits half a second and moves
 * the pin to the gate. The UI command opens the gate popup, as a click on the gate would.
 */
using UnityEngine;
using System.Collections;

public sealed class WorldGoNextGateSequence : WorldSequenceBase
{
    private int nextLevel_;
    private int prevLevel_;

    public WorldGoNextGateSequence(int nextLevel)
    {
        nextLevel_ = nextLevel;
        // The previous level is the one before the gate; a gate at 6 starts the pin on level 5.
        prevLevel_ = nextLevel - 1;
    }

    public override void OnPrepare()
    {
        var prevLevObj = Scene.GetLevelObject(prevLevel_);
        var gateObj = Scene.GetGateObject(nextLevel_);

        gateObj.SetClosed();

        Scene.Scroller.CenterTo(prevLevObj.transform.position);
        Scene.playerPin.MoveToLevelObject(prevLevObj);
    }

    public override IEnumerator PlaySequence()
    {
        // ピンは前のレベルにいる状態で、次の開かずのゲートへピンが移動するアクションを再生。

        yield return new WaitForSeconds(0.5f);

        // The returned value is yielded so the sequence ends only when the pin's action completes.
        yield return Scene.playerPin.PlayGoNextGate(nextLevel_);
    }

    public override IEnumerator InvokeUICommand()
    {
        // ゲートオブジェクトのクリックと同等。

        var gateObj = Scene.GetGateObject(nextLevel_);

        Popup<GatePopup, GatePopupProp>
            .Create()
            .SetData(gateObj.Data)
            .SetState(gateObj.State)
            .Open()
            ;

        yield break;
    }
}
