/*
 * Test scene for the heart effect. After one frame, it plays the heart action on this object with
 * testObjects[0] bound as "black" and a target at (0, 1). It also plays an icon wave on
 * testObjects[1], so the array needs at least two entries.
 */
using MiniJSON;
using UnityEngine;
using ActionEngine;
using System.Collections;
using System.Collections.Generic;

public class t_HeartAction : MonoBehaviour
{
    public GameObject[] testObjects;

    private IEnumerator Start()
    {
        yield return null;

        ActionConverter.load("t_heart_action", new Dictionary<string, object>() {
            { "self", gameObject },
            { "black", testObjects[0]},
            { "$dst_x", 0 },
            { "$dst_y", 1 },
        }).Play();
        
        ActionConverter.load("t_action_icon_wave", new Dictionary<string, object>() {
            { "self", testObjects[1] },
        }).Play();
    }
}
