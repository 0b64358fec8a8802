/*
 * Presents one challenge: a tooltip that can be shown or hidden, two progress gauges, and three
 * trophy images. SetState drives the rest: ONGOING shows the gauges and the normal trophy, while
 * CLEARED and FAILED hide the gauges and show their own marker and trophy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChallengePanel : MonoBehaviour
{
    [SerializeField]
    private Text statusText;

    [SerializeField]
    private EvledorTooltip tooltip;

    [Header("Objects")]
    [SerializeField]
    private Image trophyNormal;
    [SerializeField]
    private Image trophySuccess;
    [SerializeField]
    private Image trophyFailure;
    [SerializeField]
    private GameObject clearedObj;
    [SerializeField]
    private GameObject failedObj;

    [Header("Gauges")]
    [SerializeField]
    private Sprite cubeIcon;
    [SerializeField]
    private ChallengeGauge cookieGauge;
    [SerializeField]
    private ChallengeGauge rotationGauge;

    // Public Definitions

    public enum State
    {
        ONGOING,
        CLEARED,
        FAILED,
    }

    // Standard Interface

    private void Awake()
    {
        SetState(State.ONGOING);
    }

    // Public Methods

    public void ShowForSeconds(float seconds)
    {
        tooltip.ShowForSeconds(seconds);
    }

    public bool IsVisible()
    {
        return tooltip.IsVisible();
    }

    public void Show()
    {
        tooltip.Show();
    }

    public void Hide()
    {
        tooltip.Hide();
    }

    public void SetState(State state)
    {
        SetTrophy(state);

        cookieGauge.gameObject.SetActive(state == State.ONGOING);
        rotationGauge.gameObject.SetActive(state == State.ONGOING);
        clearedObj.SetActive(state == State.CLEARED);
        failedObj.SetActive(state == State.FAILED);
    }

    private void SetTrophy(State state)
    {
        // Each alpha is 1 only for the image matching the state, so one trophy fades in over 0.4
        // seconds while the other two fade out. These fades are tweened even when called from
        // Awake.
        var normalAlpha = state == State.ONGOING ? 1 : 0;
        var successAlpha = state == State.CLEARED ? 1 : 0;
        var failureAlpha = state == State.FAILED ? 1 : 0;

        const float duration = 0.4f;
        trophyNormal.DOFade(normalAlpha, duration);
        trophySuccess.DOFade(successAlpha, duration);
        trophyFailure.DOFade(failureAlpha, duration);
    }

    public void SetDescriptionText(string text)
    {
        statusText.text = text;
    }

    public void SetCubeIcon()
    {
        // Swaps the cookie gauge's icon to the cube sprite, and the gauge resizes the image to the
        // sprite's native size.
        cookieGauge.SetIcon(cubeIcon);
    }

    public void SetRotationGauge(int current, int total, bool tween)
    {
        rotationGauge.SetGauge(current, total, tween);
    }

    public void SetCookieGauge(int current, int total, bool tween)
    {
        cookieGauge.SetGauge(current, total, tween);
    }
}
