/*
 * Test scene for cookie effects. After one frame, it loads two action definitions from JSON in
 * Resources and plays one on the first cookie and one on the UI cookie. Only index 0 of each array
 * is used.
 */
using MiniJSON;
using System;
using UnityEngine;
using ActionEngine;
using System.Collections;
using System.Collections.Generic;

public class t_CookieAction : MonoBehaviour
{
    public GameObject[] cookies;
    public ParticleSystem[] cookieParticles;
    public GameObject cookieOnUI;

    private IEnumerator Start()
    {
        yield return null;

		// The particle start and stop callbacks are passed by name so the action definition
		// decides when the first cookie's particles play.
		Action normal_particle_on = () => {
			cookieParticles[0].Play();
		};
		Action normal_particle_off = () => {
			cookieParticles[0].Stop();
		};
        
        // The JSON is read and parsed on each run. The cast requires the root to deserialize as a
        // MultiOrderedDictionary.
        ActionConverter.load((MultiOrderedDictionary)MultiOrderedJson.Deserialize(Resources.Load<TextAsset>("t_cookie_action").text), new Dictionary<string, object>() {
            { "self", cookies[0].gameObject },
            
            { "normal_particle_on", normal_particle_on },
            { "normal_particle_off", normal_particle_off },
        }).Play();

        ActionConverter.load((MultiOrderedDictionary)MultiOrderedJson.Deserialize(Resources.Load<TextAsset>("t_cookie_on_ui_action").text), new Dictionary<string, object>() {
            { "self", cookieOnUI.gameObject },
        }).Play();
    }
}
