/*
 * Test scene for the gate effect. After six frames, it plays the gate-disappear action on the
 * locked object and gives it a white splash. The splash callback swaps the locked object for the
 * unlocked one.
 */
using ActionEngine;
using System.Collections.Generic;
using UnityEngine;

public class t_GateAction : MonoBehaviour
{
    public GameObject locked;
    public GameObject unlocked;

    private System.Collections.IEnumerator Start()
    {
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        yield return null;
        
        // 화면 전체를 whiteboard가 가리고, 그 순간에 locked -> unlocked로 바꾼다.
        var change = WhiteBoard.instance.makeSplashAction(() =>
        {
            locked.SetActive(false);
            unlocked.SetActive(true);
        }, null);
        
        // The splash is passed in as the named sub-action "change", so the gate action chooses
        // when the swap happens. The backward callback is null.
        ActionConverter.load("t_gate_disappear_action", new Dictionary<string, object>(){
            { "self", locked },
            { "change", change },
        }).SetUnscaled().Play();
    }
}
