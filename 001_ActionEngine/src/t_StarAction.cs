/*
 * Test scene for star effects. It parses the star action JSON once and plays it on three stars,
 * with the popup bound to the "star_bg" object. The stars array needs at least three entries.
 */
using MiniJSON;
using UnityEngine;
using ActionEngine;
using System.Collections;
using System.Collections.Generic;

public class t_StarAction : MonoBehaviour
{
    public GameObject[] stars;
    
    private IEnumerator Start()
    {
        yield return null;

        string json_str = Resources.Load<TextAsset>("t_star_action").text;
        var json_obj = (MultiOrderedDictionary)MultiOrderedJson.Deserialize(json_str);
        
        GameObject bg = GameObject.Find("star_bg");

        // 하나(애니메이션이있는것)만 있어도되지만 테스트를 위해 3개를 만든다.
        for (int si = 0; si < 3; ++si) {
            // The parsed JSON is reused for each star. Only the first wait differs, giving 1.0,
            // 1.2 and 1.4 for stars 0, 1 and 2.
            ActionConverter.load(json_obj, new Dictionary<string, object>() {
                { "self", stars[si].gameObject },
                { "popup", bg },
                { "$first_wait", 1.0 + 0.2 * si },
            }).Play();
        }
    }
}
