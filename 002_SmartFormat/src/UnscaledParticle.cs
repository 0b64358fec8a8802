using UnityEngine;

// パーティクルを最後まで描画するために
[RequireComponent(typeof(ParticleSystem))]
public class UnscaledParticle : MonoBehaviour
{
    private ParticleSystem pSys_;

    // Use this for initialization
    void Start ()
    {
        pSys_ = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update ()
    {
        // Only below 0.01 time scale; otherwise the normal scaled simulation already advances the
        // effect.
        if( Time.timeScale <= 0.01f ) {
            // Real elapsed time keeps the effect playing while paused; false means no restart.
            pSys_.Simulate( Time.unscaledDeltaTime, true, false );
        }
    }
}
