using UnityEngine;

/// <summary>
/// Grid over the play area shown while a skill waits for the player to pick a target cell.
/// </summary>
public sealed class TouchGrid : MonoBehaviour
{
    /// <summary>
    /// Unscaled seconds of the fade.
    /// </summary>
    private const float FadeDuration = 0.2f;

    [SerializeField]
    private GameObject grid;

    private float alpha_;
    private float targetAlpha_;

    public static TouchGrid instance { get; private set; }

    private void Awake()
    {
        instance = this;
        grid.SetActive(false);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// With useTween the grid fades in; otherwise it shows at once.
    /// </summary>
    public void Show(bool useTween = true)
    {
        grid.SetActive(true);
        targetAlpha_ = 1.0f;
        SetAlpha(useTween ? alpha_ : 1.0f);
    }

    /// <summary>
    /// With useTween the grid fades out and is then hidden; otherwise it is hidden at once.
    /// </summary>
    public void Hide(bool useTween = true)
    {
        targetAlpha_ = 0.0f;
        if (!useTween)
        {
            SetAlpha(0.0f);
            grid.SetActive(false);
        }
    }

    private void Update()
    {
        if (alpha_ == targetAlpha_)
        {
            return;
        }

        SetAlpha(Mathf.MoveTowards(alpha_, targetAlpha_, Time.unscaledDeltaTime / FadeDuration));
        if (alpha_ == 0.0f)
        {
            grid.SetActive(false);
        }
    }

    /// <summary>
    /// The alpha goes to a ColorMultiplier on the grid, if it has one.
    /// </summary>
    private void SetAlpha(float alpha)
    {
        alpha_ = alpha;

        var color = grid.GetComponent<ColorMultiplier>();
        if (color != null)
        {
            color.Alpha = alpha;
        }
    }
}
