/*
 * Defines the game-over popup that offers ways to continue. GameOverPopupProp gathers a message,
 * button texts, a price, an icon choice and four callbacks. GameOverPopup shows these and routes
 * each button click to the matching callback, doing nothing when that callback is null. The popup
 * reports itself as not dismissable, so closing it is left to those callbacks. The ad button
 * appears only when the config is not premium, and the buy row and jewel bar appear only when
 * buying is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Fluent builder whose setters each store one value and return the same instance; a callback left
/// unset stays null, and its button then does nothing.
/// </summary>
public sealed class GameOverPopupProp : PopupProp< GameOverPopupProp > {

  public GameOverPopup.IconType IconType { get; private set; }

  public string Message { get; private set; }

  public string ContinueText { get; private set; }

  public string ContinueShortText { get; private set; }

  public int Price { get; private set; }

  public bool EnableBuy { get; private set; }

  public Action OnBuy { get; private set; }

  public Action OnAd { get; private set; }

  public Action OnRetry { get; private set; }

  public Action OnCancel { get; private set; }


  public GameOverPopupProp SetIconType ( GameOverPopup.IconType iconType ) {
    IconType = iconType;
    return this;
  }

  public GameOverPopupProp SetMessage ( string message ) {
    Message = message;
    return this;
  }

  public GameOverPopupProp SetContinueText ( string continueText ) {
    ContinueText = continueText;
    return this;
  }

  public GameOverPopupProp SetContinueShortText ( string continueShortText ) {
    ContinueShortText = continueShortText;
    return this;
  }

  public GameOverPopupProp SetPrice ( int price ) {
    Price = price;
    return this;
  }

  public GameOverPopupProp SetEnableBuy ( bool enableBuy ) {
    EnableBuy = enableBuy;
    return this;
  }

  public GameOverPopupProp SetOnBuy ( Action onBuy ) {
    OnBuy = onBuy;
    return this;
  }

  public GameOverPopupProp SetOnAd ( Action onAd ) {
    OnAd = onAd;
    return this;
  }

  public GameOverPopupProp SetOnRetry ( Action onRetry ) {
    OnRetry = onRetry;
    return this;
  }

  public GameOverPopupProp SetOnCancel ( Action onCancel ) {
    OnCancel = onCancel;
    return this;
  }

}

public sealed class GameOverPopup : Popup< GameOverPopup, GameOverPopupProp > {

  //MARK: - IconType

  public enum IconType {
    ROTATION = 0,
    STEP,
    BOSS
  }


  //MARK: - View

  [SerializeField] private Text messageText;
  [SerializeField] private Text buyButtonText;
  [SerializeField] private Text adButtonText;
  [SerializeField] private Text priceText;
  [SerializeField] private GameObject buyButtons;
  [SerializeField] private EvledorButton buyButton;
  [SerializeField] private EvledorButton adButton;
  [SerializeField] private EvledorButton retryButton;
  [SerializeField] private EvledorButton cancelButton;
  [SerializeField] private Text okText;

  [Header("Icons")]
  [SerializeField] private GameObject rotationIcon;
  [SerializeField] private GameObject bossIcon;


  //MARK: - Parent Method

  private GameConfig gameConfig_;

  protected override void OnAwake () {
    gameConfig_ = Backpack.Locator.Resolve<GameConfig>();

    buyButton.SetClickHandler(OnBuyClick);
    retryButton.SetClickHandler(OnRetryClick);
    cancelButton.SetClickHandler(OnCancelClick);
    adButton.SetClickHandler(OnAdClick);
  }

  /// <summary>
  /// When buying is disabled this returns null in place of the jewel bar option list.
  /// </summary>
  public override string[] GetActiveBarOptions () {
    if (!Prop.EnableBuy) {
      return null;
    }
    return new[]{
      "jewel_bar_option_default",
    };
  }


  //MARK: - Action

  public override bool IsDismissable () {
    return false;
  }

  private void OnBuyClick () {
    if (Prop.OnBuy != null) {
      Prop.OnBuy();
    }
  }

  private void OnAdClick () {
    if (Prop.OnAd != null) {
      Prop.OnAd();
    }
  }

  private void OnRetryClick () {
    if (Prop.OnRetry != null) {
      Prop.OnRetry();
    }
  }

  private void OnCancelClick () {
    if (Prop.OnCancel != null) {
      Prop.OnCancel();
    }
  }


  //MARK: - View

  protected override void OnOpen () {
    messageText.text = Prop.Message;
    priceText.text = Prop.Price.ToString();
    buyButtons.SetActive(Prop.EnableBuy);

    // The premium flag comes from the config resolved in OnAwake. When the ad button is shown, buy
    // and ad share the row and both use the short continue text; with the ad button hidden, the
    // buy button gets the full text.
    var showAdButton = !gameConfig_.features.isPremium;
    adButton.gameObject.SetActive(showAdButton);

    buyButtonText.text = showAdButton ? Prop.ContinueShortText : Prop.ContinueText;
    adButtonText.text = showAdButton ? Prop.ContinueShortText : Prop.ContinueText;

    UpdateIconVisible(Prop.IconType);
  }

  /// <summary>
  /// Each icon is set active or inactive explicitly, so changing the type never leaves the previous
  /// icon showing.
  /// </summary>
  private void UpdateIconVisible (IconType iconType) {
    rotationIcon.SetActive(iconType == IconType.ROTATION);
    bossIcon.SetActive(iconType == IconType.BOSS);
  }

}
