/*
 * Animates the background of the result screen for a cleared or failed play. Awake registers the
 * single instance, sets all alphas to zero and deactivates the object. Show picks the success or
 * fail background, reactivates the object and starts the opening coroutine. On success, the ray
 * and glow grow, spin and fade in with staggered delays; on failure, the fail particle plays. The
 * returned coroutine ends after 0.5 s while the tweens keep running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core.Easing;

[RequireComponent(typeof(CanvasGroup))]
public class ResultBackgroundDisplay : MonoBehaviour
{
    [SerializeField] ParticleSystem successParticle;
    [SerializeField] ParticleSystem failParticle;
    [SerializeField] GameObject successBG;
    [SerializeField] GameObject failBG;

    [SerializeField] Graphic rayColor;
    [SerializeField] Graphic glowColor;

    CanvasGroup canvasGroup_;

    public static ResultBackgroundDisplay Instance { get; private set; }

    void Awake()
    {
        // Instance is set before the object is deactivated, so callers can still reach the hidden
        // display.
        Instance = this;

        canvasGroup_ = GetComponent<CanvasGroup>();

        canvasGroup_.alpha = 0;
        rayColor.SetAlpha(0);
        glowColor.SetAlpha(0);

        gameObject.SetActive(false);
    }

	public Coroutine Show(bool is_cleared)
	{
        successBG.SetActive(is_cleared);
        failBG.SetActive(!is_cleared);

        // The object must be active before StartCoroutine is called on it.
        gameObject.SetActive(true);
		return StartCoroutine (DoPlayOpeningAnimation (is_cleared));
	}

    IEnumerator DoPlayOpeningAnimation(bool is_cleared)
    {
        canvasGroup_.DOFade(1, 0.7f);
        // The alphas are reset on every show, so a repeated show fades in again from zero.
        rayColor.SetAlpha(0);
        glowColor.SetAlpha(0);

        // Both particles are stopped first, so emission from an earlier result does not carry
        // over.
        successParticle.Stop();
        failParticle.Stop();

        if (is_cleared)
        {
            // With From(false), the scale jumps to zero and tweens back to its current value,
            // after a 0.5 s delay.
            rayColor.transform.DOScale(Vector3.zero, 1f).From(false)
                .SetEase(Ease.OutBack)
                .SetDelay(0.5f);

            // The ray starts at 300 degrees around z and rotates back to its current angle.
            rayColor.transform.DOLocalRotate(new Vector3(0, 0, 300), 1.5f, RotateMode.Fast).From(false)
                .SetEase(Ease.OutBack)
                .SetDelay(0.5f);

            rayColor.DOFade(0.8f, 1.5f)
                .SetDelay(0.7f);

            glowColor.transform.DOScale(Vector3.zero, 1.3f).From(false)
                .SetEase(Ease.OutBack)
                .SetDelay(1.5f);
            
            glowColor.DOFade(1, 2f)
                .SetEase(Ease.OutBack)
                .SetDelay(1f);
        }
        else
        {
            PlayFailParticle();
        }

        // Callers that yield on the returned coroutine wait only 0.5 s; the longest tween, the
        // glow fade, ends at about 3 s.
        yield return new WaitForSeconds(0.5f);
    }

    public void PlaySuccessParticle()
    {
        successParticle.Play();
    }

    public void PlayFailParticle()
    {
        failParticle.Play();
    }

    public void SetRayAlpha(float alpha)
    {
        rayColor.SetAlpha(alpha);
    }
}
