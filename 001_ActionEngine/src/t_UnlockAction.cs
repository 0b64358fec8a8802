/*
 * Test scene for the unlock effect. It waits six frames, then plays the gate-unlock action on the
 * locked object with a jewel wave, black board show and hide actions, and a white splash bound by
 * name. Start is public so the F5 handler can start it again. Each run first resets to the locked
 * state, so a replay looks the same.
 */
using ActionEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class t_UnlockAction : MonoBehaviour
{
    public GameObject locked;
    public GameObject unlocked;
    public GameObject jewel;

    public IEnumerator Start()
    {
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        yield return null;

        // Restores the starting visibility, which the previous run's splash callback changed,
        // before playing again.
        locked.SetActive(true);
        unlocked.SetActive(false);
        
        // 화면 전체를 whiteboard가 가리고, 그 순간에 locked -> unlocked로 바꾼다.
        var splash = WhiteBoard.instance.makeSplashAction(() =>
        {
            locked.SetActive(false);
            unlocked.SetActive(true);
        }, null);

        // The jewel wave is passed in as a sub-action, and the unlock action decides when it
        // plays.
        var wave_jewel = ActionConverter.load("action_icon_wave", new Dictionary<string, object>(){
            { "self", jewel.gameObject },
            { "$big_val", 1.5 },
            { "$normal_val", 1 },
        });
        
        // The jewel moves from the given up point, one unit above the lock, down to the lock's own
        // position. Positions are read once when the action is built.
        ActionConverter.load("t_gate_unlock_action", new Dictionary<string, object>(){
            { "self", locked.gameObject },
            { "jewel", jewel.gameObject },
            { "wave_jewel", wave_jewel },
            { "show_black", BlackBoard.instance.makeShowAction(0.3f, 0.4f) },
            { "hide_black", BlackBoard.instance.makeHideAction(0.5f) },
            { "splash", splash },
            
            { "$jewel_up_x", locked.transform.position.x },
            { "$jewel_up_y", locked.transform.position.y + 1 },
            { "$jewel_dst_x", locked.transform.position.x },
            { "$jewel_dst_y", locked.transform.position.y },
        }).SetUnscaled().Play();
    }
}
