/*
 * Runs a spin button that opens the shop popup on its mascot category, or reuses an open one, and
 * starts a gacha spin there. The button is interactable only while the "mascot_spin" product is
 * buyable and at least one mascot is unowned. A hint finger shows when the spin is buyable and the
 * "prizeMachine" record is zero or below. Awake resolves both player services, so Show, ShowIfAble
 * and spin clicks all depend on it having run first.
 */
using System;
using UnityEngine;

public sealed class GachaPanel : MonoBehaviour {
    [SerializeField]
    private ActionObject actionObj;
    [SerializeField]
    private EvledorButton spinButton;
    [SerializeField]
    private GameObject fingerObj;

    private PlayerRecordService recordService_;
    private PlayerInventoryService inventoryService_;

    /// <summary>
    /// Extra callback that runs before the shop work on each spin click; SetClickHandler replaces
    /// it rather than chaining.
    /// </summary>
    private Action onClick_;

 void Awake() {
        var playerStateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        recordService_ = playerStateManager.GetService<PlayerRecordService>();
        inventoryService_ = playerStateManager.GetService<PlayerInventoryService>();

        spinButton.SetClickHandler(OnSpinClick);
    }

    public void SetClickHandler(Action onClick) {
        onClick_ = onClick;
    }

    private void OnSpinClick() {
        if (onClick_ != null) {
            onClick_();
        }

        // Reuses an already open shop popup instead of stacking a second one; a new popup is
        // created with the mascot category only when none is found.
        var shopPopup = PopupSystem.Default.FindPopup<ShopPopup>();

        if (shopPopup == null) {
            // When loading a game sometimes this thing is not opened so just open the popup for it
            shopPopup = (ShopPopup)Popup<ShopPopup, ShopPopupProp>.Create()
                .SetActiveCategory(ShopPopup.Category.MASCOT)
                .Open().Popup;
        } else {
            shopPopup.SetCategory(ShopPopup.Category.MASCOT);
        }

        var mascotGroup = shopPopup.GetComponentInChildren<ShopMascotGroupController>();
        mascotGroup.SpinGacha();

        // Refreshed after the spin so the button and finger reflect any change the spin made to
        // ownership or the prize record.
        UpdateButtonState();
    }

    private void UpdateButtonState() {
        var buyable = IsBuyable();
        // For example, a record value of 0 with a buyable spin shows the finger, while a value of
        // 1 hides it even though the button stays interactable.
        var finger = recordService_.GetState("prizeMachine").value <= 0;
        spinButton.interactable = buyable;
        fingerObj.SetActive(finger && buyable);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// This does not call SetActive(true); the GameObject keeps whatever active state it already
    /// has, and only the button state and action playback change.
    /// </summary>
    public void Show() {
        UpdateButtonState();

        actionObj.Play();
    }

    public bool IsVisible() {
        return gameObject.activeSelf;
    }

    public void ShowIfAble() {
        if (!IsBuyable()) {
            Hide();
            return;
        }

        Show();
    }

    /// <summary>
    /// The purchase check comes first, and owning every mascot also makes the spin unbuyable even
    /// when the product itself is purchasable.
    /// </summary>
    private bool IsBuyable() {
        var gamePurchaseManager = Backpack.Locator.Resolve<GamePurchaseManager>();
        var buyable = gamePurchaseManager.IsBuyable("mascot_spin");

        if (!buyable) {
            return false;
        }

        if (inventoryService_.IsOwnedAllMascots()) {
            return false;
        }

        return true;
    }
}
