/*
 * Blinks a status label: hidden at Awake, then Show fades it in, holds it, fades it out and loops
 * forever. With the defaults one cycle is 0.625 + 0.25 + 0.625 = 1.5s.
 */
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;

public sealed class HintStatus : MonoBehaviour
{
    [SerializeField]
    Text statusText;

    [SerializeField]
    float interval = 1.25f;

    [SerializeField]
    float focusDuration = 0.25f;

    readonly ActionInstance actionInstance_ = new ActionInstance();

    void Awake()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // The loop is infinite, so it must be killed here or it outlives the label.
        actionInstance_.Kill();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        statusText.color = new Color(1, 1, 1, 0);
        AE.Play(AE.Repeat(statusText.AEFade(1, interval * 0.5f),
            AE.Delay(focusDuration),
            statusText.AEFade(0, interval * 0.5f)).SetLoops(-1),
            actionInstance_);
    }
}
