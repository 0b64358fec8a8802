/*
 * Provides the in-game pause menu. GameMenuPopupProp supplies a title and a flag that locks
 * quitting, and GameMenuPopup wires resume, retry, quit, shop, sound and music controls to the
 * game scene and saved settings. While open it listens for premium updates to keep the retry label
 * current, subscribing in OnOpen and unsubscribing in OnDismiss so the handler does not outlive
 * the open popup.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class GameMenuPopupProp : PopupProp< GameMenuPopupProp > {

  public string Title { get; private set; }

  public bool DisableQuit { get; private set; }

  public GameMenuPopupProp SetTitle ( string title ) {
    Title = title;
    return this;
  }

  public GameMenuPopupProp SetDisableQuit ( bool disableQuit ) {
    DisableQuit = disableQuit;
    return this;
  }

}

public sealed class GameMenuPopup : Popup< GameMenuPopup, GameMenuPopupProp > {
  [SerializeField]
  private EvledorButton resumeButton;

  [SerializeField]
  private EvledorButton retryButton;

  [SerializeField]
  private Text retryText;

  [SerializeField]
  private EvledorButton quitButton;

  [SerializeField]
  private EvledorButton goMapButton;

  [SerializeField]
  private EvledorButton shopButton;

  [SerializeField]
  private EvledorToggle soundToggle;

  [SerializeField]
  private EvledorToggle bgmToggle;

  [SerializeField]
  private Text titleText;

  private PremiumChecker premiumChecker_;


  // MARK: - View

  public GameObject RetryButton {
    get {
      return retryButton.gameObject;
    }
  }

  // MARK: - Lifecycle

  protected override void OnAwake () {
    premiumChecker_ = Backpack.Locator.Resolve< PremiumChecker >();

    resumeButton.SetClickHandler( () => { Dismiss( false ); });

    retryButton.SetClickHandler( () => {
      GameScene.instance.AskRetry();
    });

    quitButton.SetClickHandler( () => {
      GameScene.instance.GoWorldMapFromMenu();
    });

    shopButton.SetClickHandler( () => {
      Popup< ShopPopup, ShopPopupProp >.Create().Open();
    });

    var preferencesManager = Backpack.Locator.Resolve< PreferencesManager >();

    var settingsPref = preferencesManager.GetPref< SettingsPref >();

    // Each toggle reads its state as 1 or 0 from the settings pref and flips it through the
    // matching Toggle method.
    soundToggle.SetToggleHandler(
        () => settingsPref.PlaySound ? 1 : 0,
        () => settingsPref.ToggleSound() );

    bgmToggle.SetToggleHandler(
        () => settingsPref.PlayBgm ? 1 : 0,
        () => settingsPref.ToggleBgm() );

    // The extra world-map button is shown only when the config's cheat-button flag is on.
    goMapButton.gameObject.SetActive( GameConfig.Default.showCheatButton );
    goMapButton.SetClickHandler( () => {
      GameScene.instance.GoWorldMapFromMenu();
    });
  }

  public override string[] GetActiveBarOptions () {
    // With quitting disabled the popup returns null instead of a bar option list.
    if ( Prop.DisableQuit ) {
      return null;
    }

    return new [] {
      "heart_bar_option_default",
    };
  }

  protected override void OnOpen () {
    titleText.text = Prop.Title;

    // DisableQuit also makes the shop and quit buttons non-interactive, while resume and retry
    // stay usable.
    shopButton.SetInteractable( !Prop.DisableQuit );
    quitButton.SetInteractable( !Prop.DisableQuit );

    premiumChecker_.OnPremiumUpdate += UpdateRetryButtonText;
    UpdateRetryButtonText();
  }

  protected override void OnDismiss () {
    premiumChecker_.OnPremiumUpdate -= UpdateRetryButtonText;
  }

  /// <summary>
  /// Premium players pass 0, 0, so the label takes the unlimited form. Otherwise the scene's counts
  /// are used, and nothing changes if no scene instance exists.
  /// </summary>
  public void UpdateRetryButtonText () {
    if ( premiumChecker_.IsPremiumVersion ) {
      SetRetryButtonText( 0, 0 );
      return;
    }

    var gameScene = GameScene.instance;

    if ( gameScene == null ) {
      return;
    }

    SetRetryButtonText( gameScene.RemainingRetries, gameScene.MaxRetries );
  }

  public void SetRetryButtonText ( int remainingRetries, int maxRetries ) {
    // A maximum of zero means no retry limit. For example, 2 remaining of 3 formats the limited
    // label with 2 and 3.
    var retryWithoutLimit = maxRetries == 0;
    if ( retryWithoutLimit ) {
      retryText.text = Locale.Text( "game_menu_popup.retry_btn" );
    }
    else {
      retryText.text = Locale.Format( "game_menu_popup.retry_btn_with_limit" , remainingRetries, maxRetries );
    }
  }
}
