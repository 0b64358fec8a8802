using UnityEngine;
using UnityPromise;

/// <summary>
/// Offered instead of NoHeartPopup to players still at or below the free-heart level limit: one
/// button refills the hearts for free.
/// </summary>
public sealed class FreeHeartPopup : Popup<FreeHeartPopup, DefaultPopupProp>
{
    [SerializeField]
    private EvledorButton getButton;

    private PlayerHeartService heartService_;

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "heart_bar_without_buy" };
    }

    protected override void OnAwake()
    {
        heartService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerHeartService>();

        getButton.SetClickHandler(OnGetClick);
    }

    /// <summary>
    /// The bar stops updating until the flying heart lands; a refusal (hearts already full, or
    /// the level limit passed) shows its error message and leaves the popup open.
    /// </summary>
    private void OnGetClick()
    {
        HeartBarController.instance.DisableUpdate();
        Promise.Action(() => heartService_.GetFreeHeart())
            .Then(_ => PlayFlyingHeartAndDismiss(getButton.gameObject))
            .Finally(() => HeartBarController.instance.EnableUpdate())
            .HandleErrorMessages()
            .Run();
    }

    private Promise<object> PlayFlyingHeartAndDismiss(GameObject srcObj)
    {
        return TopCanvas.instance.PlayFlyingHeart(srcObj)
            .Then(() => Dismiss(false));
    }
}
