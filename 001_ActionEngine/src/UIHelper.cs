/*
 * Provides static shortcuts that build MessagePopups with localized text for errors, notices and
 * the app update prompt, and opens mail links that carry device details. Most error popups are
 * created on the Overlay popup system, while the no-ad, positive and negative messages use
 * Create's default system. Error text keys are built from a prefix plus a code or reason, so each
 * code or reason reaching here needs a matching locale entry.
 */
using System;
using UnityEngine;
using SocialGaming;

public static class UIHelper {
    public static void OpenNoAdMsg() {
        Popup<MessagePopup, MessagePopupProp>.Create()
            .AsNegative()
            .SetMessage(Locale.Text("common.no_available_ads"))
            .Open();
    }

    public static void OpenPositiveMessage(string msgId, Action onDismiss = null) {
        Popup<MessagePopup, MessagePopupProp>.Create()
            .AsPositive()
            .SetMessage(Locale.Text(msgId))
            .SetOnDismiss(onDismiss)
            .Open();
    }

    public static void OpenNegativeMessage(string msgId) {
        Popup<MessagePopup, MessagePopupProp>.Create()
            .AsNegative()
            .SetMessage(Locale.Text(msgId))
            .Open();
    }

    public static void OpenConnectionErrorMessage() {
        Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .AsNegative()
            .SetMessage(Locale.Text("error.connection_error"))
            .Open();
    }

    public static void OpenOpErrorMessage(int errCode) {
        // Code 10 gets its own popup with shop buttons instead of the generic op error text.
        if (errCode == 10) {
            OpenNotEnoughJewelMessage();

            return;
        }

        var p = Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .AsNegative();

        // Codes 51 and 11 only add an icon; every other code shows text alone. For example, code
        // 11 shows HEART_ZERO with the text for key "error.op_11".
        if (errCode == 51) {
            p.SetIcon(MessagePopupIcon.HEART_FULL);
        } else if (errCode == 11) {
            p.SetIcon(MessagePopupIcon.HEART_ZERO);
        }

        p.SetMessage(Locale.Text("error.op_" + errCode));

        p.Open();
    }

    public static void OpenSocialGamingErrorMessage(SocialGamingError err) {
        var p = Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .AsNegative();

        p.SetMessage(Locale.Text("error." + err.Reason));

        p.Open();
    }

    public static void OpenCustomErrorMesage(string msg) {
        var p = Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .AsNegative();

        p.SetMessage(msg);

        p.Open();
    }

    /// <summary>
    /// This reason opens the update prompt instead of a text popup.
    /// </summary>
    public static void OpenServerErrorMessage(PuppyRestServerError e) {
        if (e.Reason == "NOT_COMPATIBLE_VERSION") {
            CreateAppUpdateMessage().Open();
            return;
        }

        var msg = Locale.Text("error." + e.Reason);

        Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .AsNegative()
            .SetMessage(msg)
            .Open();
    }

    /// <summary>
    /// Returns the configured prop without opening it, so callers decide when to Open. OK opens the
    /// download link, and the dismiss callback deauthorizes the gaming bridge behind a spinner if
    /// it is authorized.
    /// </summary>
    public static MessagePopupProp CreateAppUpdateMessage() {
        return Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .AsPositive()
            .SetMessage(Locale.Text("error.NOT_COMPATIBLE_VERSION"))
            .WithCancelButton()
            .SetOnOk(delegate {
                Application.OpenURL(GameConfig.Default.GetAppDownloadLink());
            })
            .SetOnDismiss(delegate {
                var gamingBridge = Backpack.Locator.Resolve<IGamingBridge>();

                if (gamingBridge.IsAuthorized()) {
                    gamingBridge.Deauthorize()
                        .WithSpinner()
                        .Run();
                }
            });
    }

    /// <summary>
    /// Uses custom button labels and a restricted active-bar option, and OK sends the player to the
    /// jewel shop category. No positive or negative type is set, so neither style object shows.
    /// </summary>
    private static void OpenNotEnoughJewelMessage() {
        Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
            .SetIcon(MessagePopupIcon.JEWEL_ZERO)
            .WithCancelButton()
            .SetMessage(Locale.Text("common.lack_of_jewel_msg"))
            .SetActiveBarOptions(new string[]{"jewel_bar_without_buy"})
            .SetOk(Locale.Text("common.lack_of_jewel_yes_btn"))
            .SetCancel(Locale.Text("common.lack_of_jewel_no_btn"))
            .SetOnOk(delegate() {
                ShopPopupHelper.GoShop(ShopPopup.Category.JEWEL);
            })
            .Open();
    }

    public static void SendFeedbackMail() {
        var link = Locale.Text("common.feedback_mail_link");
        // The "${body}" placeholder in the localized link is replaced with the escaped body; a
        // link without the placeholder opens unchanged.
        link = link.Replace("${body}", GetMailBody());
        Application.OpenURL(link);
    }

    public static void SendSupportMail() {
        var link = Locale.Text("common.support_mail_link");
        link = link.Replace("${body}", GetMailBody());
        Application.OpenURL(link);
    }

    /// <summary>
    /// Authorized players get a template with two arguments, the device id and the game user id;
    /// everyone else gets one with the device id only.
    /// </summary>
    private static string GetMailBody() {
        var gamingBridge = Backpack.Locator.Resolve<IGamingBridge>();
        var body = string.Empty;

        if (gamingBridge.IsAuthorized()) {
            body = Locale.Format(
                "common.mail_body_with_facebook",
                new object[] { DeviceID.DeviceIdentifier, gamingBridge.GetUserGameId() });
        } else {
            body = Locale.Format(
                "common.mail_body",
                new object[] { DeviceID.DeviceIdentifier });
        }

        // Escaped because the body is inserted into a URL.
        return Uri.EscapeUriString(body);
    }
}
