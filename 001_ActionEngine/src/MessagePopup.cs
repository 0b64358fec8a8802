/*
 * Renders a message popup from its MessagePopupProp. OnOpen sets the icon, button labels and icon,
 * text alignment, title, positive or negative styling and which buttons show. OnOpenComplete then
 * may reveal the premium panel. Each of the three buttons runs its plain callback first and then
 * its bool callback; a false result from the bool callback keeps the popup open, and otherwise the
 * popup dismisses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class MessagePopup : Popup<MessagePopup, MessagePopupProp> {
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private GameObject positiveRepr;
    [SerializeField]
    private GameObject negativeRepr;

    [Header("Buttons")]
    [SerializeField]
    private EvledorButton okButton;
    [SerializeField]
    private EvledorButton cancelButton;
    [SerializeField]
    private EvledorButton middleButton;
    [SerializeField]
    private Text okText;
    [SerializeField]
    private Text cancelText;
    [SerializeField]
    private Text middleText;
    [SerializeField]
    private Image okIcon;

    [Header("Title")]
    [SerializeField]
    private GameObject titleObj;
    [SerializeField]
    private GameObject titlePadding;
    [SerializeField]
    private Text titleText;

    [Header("Icons")]
    [SerializeField]
    private GameObject iconContainer;
    [SerializeField]
    private GameObject iconHeartZero;
    [SerializeField]
    private GameObject iconHeartFull;
    [SerializeField]
    private GameObject iconJewelZero;
    [SerializeField]
    private GameObject iconJewelFull;
    [SerializeField]
    private GameObject iconCubeLevel;

    [Header("Panels")]
    [SerializeField]
    private PremiumPanel premiumPanel;

    protected override void OnAwake() {
        okButton.SetClickHandler(OnOkClick);
        cancelButton.SetClickHandler(OnCancelClick);
        middleButton.SetClickHandler(OnMiddleClick);
    }

    /// <summary>
    /// Returns null when there is no prop, and otherwise whatever SetActiveBarOptions stored, which
    /// is also null if it was never called.
    /// </summary>
    public override string[] GetActiveBarOptions() {
        if (Prop == null) {
            return null;
        }

        return Prop.ActiveBarOptions;
    }

    /// <summary>
    /// Setting any cancel callback blocks dismissal through this check; without one the base class
    /// decides.
    /// </summary>
    public override bool IsDismissable() {
        if (Prop != null && Prop.OnCancel != null) {
            return false;
        }

        return base.IsDismissable();
    }

    /// <summary>
    /// Both callbacks may be set. If OnOkWithReturnValue returns false, the popup stays open even
    /// though OnOk has already run.
    /// </summary>
    private void OnOkClick() {
        if (Prop.OnOk != null) {
            Prop.OnOk();
        }

        if (Prop.OnOkWithReturnValue != null && !Prop.OnOkWithReturnValue()) {
            return;
        }

        Dismiss();
    }

    private void OnCancelClick() {
        if (Prop.OnCancel != null) {
            Prop.OnCancel();
        }

        if (Prop.OnCancelWithReturnValue != null && !Prop.OnCancelWithReturnValue()) {
            return;
        }

        Dismiss();
    }

    private void OnMiddleClick() {
        if (Prop.OnMiddle != null) {
            Prop.OnMiddle();
        }

        if (Prop.OnMiddleWithReturnValue != null && !Prop.OnMiddleWithReturnValue()) {
            return;
        }

        Dismiss();
    }

    protected override void OnOpen() {
        // With NONE the whole icon container is hidden and the child icons are left untouched;
        // otherwise exactly the matching child stays active.
        var useIcon = Prop.Icon != MessagePopupIcon.NONE;
        iconContainer.SetActive(useIcon);

        if (useIcon) {
            iconHeartZero.SetActive(Prop.Icon == MessagePopupIcon.HEART_ZERO);
            iconHeartFull.SetActive(Prop.Icon == MessagePopupIcon.HEART_FULL);
            iconJewelZero.SetActive(Prop.Icon == MessagePopupIcon.JEWEL_ZERO);
            iconJewelFull.SetActive(Prop.Icon == MessagePopupIcon.JEWEL_FULL);
            iconCubeLevel.SetActive(Prop.Icon == MessagePopupIcon.CUBE_LEVEL);
        }

        // Null OK and Cancel labels fall back to localized defaults; the middle label has no
        // default and is assigned as given, null included.
        var ok = Prop.Ok == null ? Locale.Text("common.ok_btn") : Prop.Ok;
        var cancel = Prop.Cancel == null ? Locale.Text("common.cancel_btn") : Prop.Cancel;
        var middle = Prop.Middle;

        okText.text = ok;
        cancelText.text = cancel;
        middleText.text = middle;
        SetOkButtonIcon(Prop.OkIcon);

        messageText.text = Prop.Message;
        messageText.alignment = (Prop.LeftAlign ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter);

        // Only null hides the title and its padding; an empty string still counts as a title.
        var useTitle = (Prop.Title != null);
        titleObj.SetActive(useTitle);
        titlePadding.SetActive(useTitle);

        if (useTitle) {
            titleText.text = Prop.Title;
        }

        // With Type NONE both style objects are hidden.
        positiveRepr.SetActive(Prop.Type == MessagePopupType.POSITIVE);
        negativeRepr.SetActive(Prop.Type == MessagePopupType.NEGATIVE);

        cancelButton.gameObject.SetActive(Prop.UseCancelButton);
        middleButton.gameObject.SetActive(Prop.UseMiddleButton);

        // The premium panel is hidden on every open and is reconsidered only once opening
        // completes.
        HidePremiumPanel();
    }

    protected override void OnOpenComplete() {
        // Panel is tested as a flag, so PREMIUM_PANEL can be combined with other panel bits in the
        // same value.
        var showPremium = FlagUtility.IsSet(Prop.Panel, MessagePopupPanel.PREMIUM_PANEL);

        if (showPremium) {
            premiumPanel.ShowIfAble();
        }
    }

    public void SetOkButtonIcon(Sprite iconSpr) {
        SetButtonIcon(okIcon, okText.rectTransform, iconSpr);
    }

    public void HidePremiumPanel() {
        premiumPanel.Hide();
    }

    /// <summary>
    /// Moves the label to x = 20 when an icon is shown and back to x = 0 without one, keeping y; a
    /// null sprite hides the icon image.
    /// </summary>
    private void SetButtonIcon(Image iconImg, RectTransform textTr, Sprite icon) {
        var textPos = textTr.anchoredPosition;
        var useIcon = (icon != null);

        if (useIcon) {
            textPos.x = 20.0f;
        } else {
            textPos.x = 0.0f;
        }

        iconImg.gameObject.SetActive(useIcon);
        iconImg.sprite = icon;
        textTr.anchoredPosition = textPos;
    }
}
