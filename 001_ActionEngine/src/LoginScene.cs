/*
 * Runs the startup flow: it waits for the scene loader, starts music, prepares player state,
 * reconciles local and cloud saves by the player's choice, and sets up achievements and the social
 * gaming service. It then enables the tap-to-play screen, which enters the tutorial or the world
 * map. Each step is a coroutine awaited in turn by MakeLogin, and services are resolved from
 * Backpack.Locator in Awake.
 */
using ActionEngine;
using RemoteLogger;
using SocialGaming;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityPromise;

public sealed class LoginSceneParam
{
}

public sealed class LoginScene : SceneBehaviour<LoginSceneParam>
{
  [SerializeField]
  private Text loadStatusText;
  [SerializeField]
  private EvledorButton touchScreen;
  [SerializeField]
  private AEScriptRunner tapToPlayAEX;
  [SerializeField]
  private ShaderVariantCollection shaderVariants;
  [SerializeField]
  private Image blackscreen;

  private GameConfig gameConfig_;
  private AchievementManager achievementManager_;
  private SocialGamingMediator socialGamingMediator_;
  private PlayerStateManager playerStateManager_;
  private PlayerGameService gameService_;
  private IGamingBridge gamingBridge_;

  void Awake()
  {
    gameConfig_ = Backpack.Locator.Resolve<GameConfig>();
    achievementManager_ = Backpack.Locator.Resolve<AchievementManager>();
    socialGamingMediator_ = Backpack.Locator.Resolve<SocialGamingMediator>();
    playerStateManager_ = Backpack.Locator.Resolve<PlayerStateManager>();
    gameService_ = playerStateManager_.GetService<PlayerGameService>();

    gamingBridge_ = Backpack.Locator.Resolve<IGamingBridge>();

    loadStatusText.text = Locale.Text("login_scene.loading");
    // Touch stays disabled until ActivateTapToPlay, so the game cannot be entered before login
    // finishes.
    touchScreen.interactable = false;
    touchScreen.SetClickHandler(OnTouchScreenClick);
    touchScreen.OnTouchDown.AddListener(OnTouchScreenDown);
    touchScreen.OnTouchUp.AddListener(OnTouchScreenUp);

    if (!shaderVariants.isWarmedUp) {
      shaderVariants.WarmUp();
    }

    // バックボタンにアプリの終了通知を登録
    var manager = Backpack.Locator.Resolve<GameManager>();
    // While this scene is shown, the back button asks whether to quit.
    manager.SetBackDefaultAction(manager.AskQuitProgram);
  }

  protected override IEnumerator Start()
  {
    var isFirstScene = SceneLoader.LastScene == null;
    // LastScene is null only when no load has happened yet, so the black-screen flash runs only at
    // app start.
    if (isFirstScene) {
      StartCoroutine(FixFlickering());
    }

    // Waits out the SceneLoader transition, which keeps reporting loading until its overlay is
    // hidden and its input delay has passed.
    while (SceneLoader.IsLoading) {
      yield return null;
    }

    BGMPlayer.instance.Play("StageSelection", -1f, loop: true);

    yield return new WaitForSeconds(.5f);

    StartCoroutine(MakeLogin());
  }

  IEnumerator FixFlickering()
  {
    blackscreen.gameObject.SetActive(true);
    yield return new WaitForSeconds(.1f);
    blackscreen.gameObject.SetActive(false);
  }

  /// <summary>
  /// Order matters: state must be prepared before CloudSync reads it, and achievements are set up
  /// after sync so they see the data the player chose.
  /// </summary>
  private IEnumerator MakeLogin()
  {
    // PrepareDataの完了を待機...
    yield return Promise.RunAsCoroutine(playerStateManager_.Prepare());
    // クラウドセーブと同期をとる
    yield return StartCoroutine(CloudSync());
    // 実績の初期化・データの反映
    InitializeAchievements();
    // ソーシャルゲーミングプラットフォームの初期化。状況によりローカルデータの書き換えが発生する可能性がある。
    yield return StartCoroutine(InitializeSocialGaming());
    // 画面タッチでゲームが始められる様にする
    ActivateTapToPlay();
  }

  private void ActivateTapToPlay()
  {
    loadStatusText.text = Locale.Text("login_scene.tap_to_play");
    touchScreen.interactable = true;
    tapToPlayAEX.Play();
  }

  private void OnTouchScreenClick()
  {
    EnterGame();
  }

  private void OnTouchScreenDown()
  {
    AE.Play(loadStatusText.transform.AEScale(1.1f, .25f));
  }

  private void OnTouchScreenUp()
  {
    AE.Play(loadStatusText.transform.AEScale(1f, .25f));
  }

  private IEnumerator CloudSync()
  {
    var syncManager = playerStateManager_.SyncManager;

    // PlayerStateSyncManagerで、クラウドセーブをする為の苦労話。
    // OpenAsync(復元)とSaveAsync(保存)は同じメソッドで動作する為、
    // 普通にOpenAsyncを呼び出すと端末状態のデータが保存されてしまう恐れがある。
    // そこで、一度データを復元した状態を分離して保持し、
    // 必要な時に(ApplyLoadedData呼び出し)それを確定させることで復元を実現している。

    // 認証プロセス
    yield return Promise.RunAsCoroutine(syncManager.TryAuthenticate());
    // Without authentication no cloud data is read, even if local data exists.
    if (!syncManager.IsAuthenticated()) {
      // 失敗。端末にデータが保存されていた場合でも、
      // クラウドセーブは認証が成功していない状態では復元が出来ない。
      yield break;
    }
    // クラウドからのロード
    yield return Promise.RunAsCoroutine(syncManager.LoadFromCloud().WithTimeout(5f));
    var cloudSyncData = syncManager.LoadedSyncData;
    if (cloudSyncData == null) {
      // クラウドにデータが無い場合はここで終了
      yield break;
    }

    // ローカルとクラウドにデータがあったため、
    // 同期が必要な状態になった。
    // ここからユーザーに選択を誘導する。

    var localState = playerStateManager_.RootState;
    // The cloud data is parsed into a fresh PlayerState only to show its summary next to the local
    // one.
    var cloudState = new PlayerState();
    cloudState.LoadOverwrite(cloudSyncData.StateSource);
    // Set only from the cloud confirmation's OK. Cancelling either confirmation leaves the choice
    // popup open, and OpenAndWait returns once Dismiss is called.
    var applyCloudData = false;

    var popupProp = Popup<CloudSavePopup, CloudSavePopupProp>.Create(PopupSystems.Overlay);
    yield return popupProp
      .SetCloudInfo(CreateCloudSaveInfo(cloudState))
      .SetLocalInfo(CreateCloudSaveInfo(localState))
      .SetOnCloudSelect(() => {
        // クラウドデータを適用
        Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
          .WithCancelButton()
          .SetTitle(Locale.Text("login_scene.confirm_title"))
          .SetMessage(Locale.Text("login_scene.confirm_apply_cloud_data"))
          .SetOnOk(() => {
            applyCloudData = true;
            popupProp.Dismiss();
          })
          .Open()
        ;
      })
      .SetOnLocalSelect(() => {
        // ローカルデータはそのまま
        Popup<MessagePopup, MessagePopupProp>.Create(PopupSystems.Overlay)
          .WithCancelButton()
          .SetTitle(Locale.Text("login_scene.confirm_title"))
          .SetMessage(Locale.Text("login_scene.confirm_apply_local_data"))
          .SetOnOk(() => {
            popupProp.Dismiss();
          })
          .Open()
        ;
      })
      .OpenAndWait();

    // A spinner is shown while applying; FinalizeLoad and SaveToCloud are started with Run and are
    // not yielded on.
    using (Spinner.Open(0)) {
      if (applyCloudData) {
        // 分離されたロードしたデータを確定させる。
        syncManager.ApplyLoadedData();
      }
      // OpenAsync(といっても復元しない場合のみだが)を呼出し、他のデータのマージ処理。
      syncManager.FinalizeLoad().Run();
      // 結果をクラウドに送信
      syncManager.SaveToCloud().Run();
    }

    // Uses a null popup system, unlike the overlay used above.
    yield return Popup<MessagePopup, MessagePopupProp>.Create((PopupSystem)null)
      .AsPositive()
      .SetMessage(Locale.Text("login_scene.apply_data_complete"))
      .OpenAndWait();
  }

  private static CloudSaveDisplayInfo CreateCloudSaveInfo(PlayerState state)
  {
    // clearedLevel is stayLevel minus one, floored at 0: stayLevel 5 shows 4, and stayLevel 0 or 1
    // shows 0.
    return new CloudSaveDisplayInfo() {
      date_utc = state.LastModifiedUtc,
      clearedLevel = Mathf.Max(0, state.game.stayLevel - 1),
      jewel = state.GetItem("jewel").safeCount.UnsafeValue,
    };
  }

  private IEnumerator InitializeSocialGaming()
  {
    // Skipped entirely when the feature flag is off.
    if (!gameConfig_.features.useSocialGaming) {
      yield break;
    }

    yield return Promise.RunAsCoroutine(socialGamingMediator_.Initialize());

    if (!gamingBridge_.IsAuthorized()) {
      yield break;
    }

    var shouldUpdate = false;
    // Only a server error of that type whose Reason is "NOT_COMPATIBLE_VERSION" sets shouldUpdate;
    // other failures leave it false, and the flow goes on to upload progress.
    yield return Promise.RunAsCoroutine(gamingBridge_.CheckHealth()
      .Catch(x => {
        if (x is PuppyRestServerError) {
          var means = (PuppyRestServerError)x;
          shouldUpdate = means.Reason == "NOT_COMPATIBLE_VERSION";
        }
      })
      .WithTimeout(3f));

    // On an incompatible version it deauthorizes, shows the app update message and skips the score
    // upload.
    if (shouldUpdate) {
      gamingBridge_.Deauthorize().Run();
      yield return UIHelper.CreateAppUpdateMessage().OpenAndWait();
      yield break;
    }

    yield return Promise.RunAsCoroutine(socialGamingMediator_.UpdateProgressAndScores());
  }

  private void InitializeAchievements()
  {
    achievementManager_.PrepareDataAndRegisterListeners();

    var syncManager = playerStateManager_.SyncManager;
    // Platform achievement sync needs the same authentication as cloud save.
    if (syncManager.IsAuthenticated()) {
      achievementManager_.SyncWithPlatform();
    }
  }

  private void EnterGame()
  {
    // Tutorial players go straight into the level they are on; everyone else goes to the world
    // map.
    if (gameService_.IsPlayingTutorial) {
      var level = gameService_.GetStayLevel();
      GameStartHelper.StartTutorialLevelDirectly(LevelId.WorldLevel(level));
    }
    else {
      SceneLoader.Load("WorldMapScene");
    }
  }
}
