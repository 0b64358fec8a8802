/*
 * Shows an upgrade panel only when the app is not the premium version, playing its script runner
 * on fixed update while visible. Hide kills the runner before deactivating the panel, and the
 * upgrade button opens the premium upgrade popup.
 */
using UnityEngine;
using ActionEngine;

public sealed class PremiumPanel : MonoBehaviour {
    [SerializeField]
    private AEScriptRunner panelAEX;
    [SerializeField]
    private EvledorButton upgradeButton;

    private PremiumChecker premiumChecker_;

    private void Awake() {
        premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();

        upgradeButton.SetClickHandler(OnUpgradeClick);
    }

    private void OnUpgradeClick() {
        Popup<PremiumUpgradePopup, DefaultPopupProp>.Create()
            .Open();
    }

    public void ShowIfAble() {
        if (premiumChecker_.IsPremiumVersion) {
            Hide();
            return;
        }

        Show();
    }

    public void Hide() {
        panelAEX.Kill();
        gameObject.SetActive(false);
    }

    private void Show() {
        gameObject.SetActive(true);
        panelAEX.Play(UpdateType.FIXED);
    }
}
