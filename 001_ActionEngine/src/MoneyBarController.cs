using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar showing the count of one of the player's currencies. FakeUpdateCount shifts the shown
/// count, so money that is still flying to the bar is not counted before it lands.
/// </summary>
public abstract class MoneyBarController : MonoBehaviour, IMoneyBarController
{
    /// <summary>
    /// Unscaled seconds the shown count takes to roll to a new value.
    /// </summary>
    private const float TweenDuration = 0.5f;

    [SerializeField]
    private Text countText;

    private int fakeDelta_;
    private int shownCount_;
    private int tweenFrom_;
    private float tweenTime_ = -1.0f;

    /// <summary>
    /// The inventory item the bar shows.
    /// </summary>
    protected abstract string ItemId { get; }

    public abstract GameObject GetMoneyIcon();

    /// <summary>
    /// Shows the real count plus delta from now on; delta 0 goes back to the real count. With
    /// useTween the shown number rolls to the new value.
    /// </summary>
    public void FakeUpdateCount(int delta, bool useTween = false)
    {
        fakeDelta_ = delta;
        if (useTween)
        {
            tweenFrom_ = shownCount_;
            tweenTime_ = 0.0f;
        }
        else
        {
            tweenTime_ = -1.0f;
        }

        Refresh(0.0f);
    }

    private void Update()
    {
        Refresh(Time.unscaledDeltaTime);
    }

    private void Refresh(float deltaTime)
    {
        var target = GetRealCount() + fakeDelta_;

        if (tweenTime_ >= 0.0f)
        {
            tweenTime_ += deltaTime;
            var t = Mathf.Clamp01(tweenTime_ / TweenDuration);
            shownCount_ = Mathf.RoundToInt(Mathf.Lerp(tweenFrom_, target, t));
            if (t >= 1.0f)
            {
                tweenTime_ = -1.0f;
            }
        }
        else
        {
            shownCount_ = target;
        }

        countText.text = shownCount_.ToString();
    }

    private int GetRealCount()
    {
        var stateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        if (stateManager == null)
        {
            return 0;
        }

        return stateManager.GetService<PlayerInventoryService>().GetItem(ItemId).safeCount.UnsafeValue;
    }
}
