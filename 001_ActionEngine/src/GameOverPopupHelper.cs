/*
 * Builds and opens the game-over popup for a refill. Localization keys and the store product are
 * derived from the refill id and retry count. The buy, ad, retry and cancel callbacks are wired to
 * purchasing, a reward video, retrying and cancelling.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public static class GameOverPopupHelper {

  public static void Show ( string refillId, int retryCount, Action onBuyComplete, Action onCancel, Action customRetry = null, bool enableBuy = true ) {
    // All four keys follow one pattern; an id "x" gives "game_over_popup.refill_x_desc".
    var message = "game_over_popup.refill_" + refillId + "_desc";
    var buyButtonText = "game_over_popup.refill_" + refillId + "_buy_btn";
    var buyButtonShortText = "game_over_popup.refill_" + refillId + "_buy_btn_short";
    var completeMsgId = "game_over_popup.refill_" + refillId + "_complete_msg";

    var gamePurchaseManager = Backpack.Locator.Resolve<GamePurchaseManager>();
    var gameProductId = GameProductIds.GetRefillProductId(refillId, retryCount);
    var refillProductData = gamePurchaseManager.GetProductData(gameProductId);
    var keyName = refillProductData.purchaseId;

    var iconType = GameOverPopup.IconType.ROTATION;

    // Only a product whose purchase id is "refill_boss" gets the boss icon; every other refill
    // shows the rotation icon.
    if (keyName == "refill_boss") {
      iconType = GameOverPopup.IconType.BOSS;
    }

    var prop = Popup<GameOverPopup, GameOverPopupProp>.Create();
    prop.SetMessage(Locale.Text(message)).SetPrice(refillProductData.price).SetIconType(iconType).SetContinueText(Locale.Text(buyButtonText)).SetContinueShortText(Locale.Text(buyButtonShortText));
    // A purchase or a granted reward shows the completion message first. Only when that message is
    // dismissed is the game-over popup closed and onBuyComplete called.
    prop.SetEnableBuy(enableBuy).SetOnBuy(() => {
      gamePurchaseManager.ExecutePurchaseWithoutAsk(gameProductId).Then(
          () => {
            ShowCompleteMessage(completeMsgId, () => {
              prop.Dismiss();
              onBuyComplete();
            });
          }).HandleErrorMessages().Run();
    }).SetOnAd(() => {
      RewardVideoHelper.OpenRewardVideo("game_over", (Reward reward) => {
          ShowCompleteMessage(completeMsgId, () => {
            prop.Dismiss();
            onBuyComplete();
          });
      });
    }).SetOnRetry(() => {
      if (customRetry != null) {
        customRetry();
      }
      else {
        GameScene.instance.AskRetry();
      }
    }).SetOnCancel(() => {
      prop.Dismiss();
      onCancel();
    }).Open();

    SoundPlayer.Play("Error");
  }

  private static void ShowCompleteMessage (string msgId, Action onComplete) {
    Popup<MessagePopup, MessagePopupProp>.Create().SetMessage(
        Locale.Text(msgId)).AsPositive().SetOnDismiss(onComplete).Open();

  }

}
