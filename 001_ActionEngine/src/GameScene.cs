/*
 * Runs one level as a Unity scene: Awake resolves services, reads the scene payload, builds the
 * maps and initializes counters, the play-mode rule and sub-controllers. Start plays BGM and an
 * optional intro, then enters play state. Phases end through FinishPhase and then either advance
 * with NextPhase or close the game with FinishGame, which emits lifecycle events, builds result
 * data and logs. Retry, hint and exit paths load scenes with a cloned GameSceneParam that carries
 * cached map packages, a retry count and, for checkpoints, a saved state. Popup hooks pause
 * through Time.timeScale, and play time is recorded incrementally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ActionEngine;

/// <summary>
/// ゲーム用のシーン。
/// </summary>
public sealed class GameScene : LazySceneBehaviour<GameSceneParam> {
  //==================================
  // インターフェース
  //==================================
  /// <summary>
  /// ポーズ設定が開かれる直前に呼び出される関数ポインタ.
  /// 関数に登録すると任意の onPause 処理を登録できる.
  /// </summary>
  public event Action PauseMenuHook;


  //==================================
  // シリアライズフィールド
  //==================================
  #pragma warning disable 0169
  #pragma warning disable 0649
  [SerializeField] RotationController rotationController;
  [SerializeField] Camera staticUiCamera;
  [SerializeField] Camera gameCamera;
  /// <summary>
  /// ActiveTheme indexes this array with the world number clamped into range, so it needs at least
  /// one element; world 1 maps to index 0.
  /// </summary>
  [SerializeField] ThemePackage[] themes;
  #pragma warning restore 0649
  #pragma warning restore 0169

  [Header("Editable Parameters")]
  // テスト用のパラメータを手動で編集するとき用のパラメータ。
  // SceneParam 経由でシーンを呼び出した場合にはOverrideされるので、
  // 開発時に直接GameSceneを再生したときのみ利用可能。
  public PlayMode testPlayMode;
  public LevelId testLevelId;
  public int testWorld;
  public bool testHardMode;
  public bool testPlayHint;
  public bool testCubeLevel;
  public bool testTutorial;

  #pragma warning disable 0649
  /// <summary>
  /// ParseParameters warms this collection up only when it is not already warmed up.
  /// </summary>
  [SerializeField] ShaderVariantCollection shaderVariants;
  #pragma warning restore 0649


  //==================================
  // インターフェース
  //==================================
  public static GameScene instance;


  //==================================
  // プロパティ
  //==================================
  public RotationController RotationController {
    get { return rotationController; }
  }

  public BoundsTracker BoundsTracker {
    get { return boundsTracker_; }
  }

  public Camera StaticUiCamera {
    get { return staticUiCamera; }
  }

  public Camera GameCamera {
    get { return gameCamera; }
  }

  public PhaseResultTracker PhaseResultTracker {
    get { return phaseResultTracker_; }
  }

  public ChallengeRuleManager ChallengeRuleManager {
    get { return challengeRuleManager_; }
  }

  /// <summary>
  /// _NextPhase increments this only when the last recorded phase result is a success, and
  /// Initialize overwrites it from a saved state when one is passed in.
  /// </summary>
  public int PhaseIndex { get; private set; }  // 現在のフェーズの番号。0から始まり、フェーズが進んでいる毎に1増える。

  public List<MapPackage> LoadedMapPkgs {
    get { return loadedMapPkgs_; }
  }


  //==================================
  // public 関数
  //==================================
  public ViewType ViewType {
    get { return this.RotationController.ViewType; }
  }

  public Vector3 CenterPos {
    get { return BoundsTracker.CenterPos; }
  }

  /// <summary>
  /// The properties below are all set once, in ParseParameters, from the scene payload and player
  /// services.
  /// </summary>
  public GameSceneParam SceneParameters { get; private set; }
  public LevelParameters LevelParameters { get; private set; }
  public LevelKind LevelKind { get; private set; }
  public int MaxRetries { get; private set; }
  public int RetryCount { get; private set; }
  /// <summary>
  /// Clamped at zero so the count never goes negative: MaxRetries 3 and RetryCount 5 give 0, not
  /// -2, and tutorials with MaxRetries 0 always give 0.
  /// </summary>
  public int RemainingRetries { get { return Mathf.Max(0, MaxRetries - RetryCount); } }
  /// <summary>
  /// Computed before play starts, so it reflects whether the level was completed before this run.
  /// </summary>
  public bool IsFirstClear { get; private set; }
  /// <summary>
  /// A non-null custom mascot id on the level takes precedence over the player's active mascot.
  /// </summary>
  public string PlayingMascotId { get; private set; }
  /// <summary>
  /// World levels log their world number as text, and other levels log their id category.
  /// </summary>
  public string LevelLoggingCategory { get; private set; }

  /// <summary>
  /// Backs Listen, Unlisten, Emit and WaitFor; every game event in this class is routed through it.
  /// </summary>
  private EventInterfaceRegistry<IGameEvent> eventRegistry_ = new EventInterfaceRegistry<IGameEvent>();
  /// <summary>
  /// The helpers below are created by field initializers but only receive this scene through their
  /// Initialize calls in Initialize.
  /// </summary>
  private BoundsTracker boundsTracker_ = new BoundsTracker();
  private PhaseResultTracker phaseResultTracker_ = new PhaseResultTracker();
  private ChallengeRuleManager challengeRuleManager_ = new ChallengeRuleManager();
  private ActionCounterManager actionCounterManager_ = new ActionCounterManager();
  private DeadNodeWatch deadNodeWatch_ = new DeadNodeWatch();
  private PhaseControl phaseControl_ = new PhaseControl();
  /// <summary>
  /// Filled in SetupMapSystem and copied into every retry parameter by CreateParamForRetry, so a
  /// reloaded scene rebuilds from these packages instead of loading URIs again.
  /// </summary>
  private List<MapPackage> loadedMapPkgs_ = new List<MapPackage>(5);

  public ThemePackage ActiveTheme { get; private set; }
  public RuntimeMapSystem MapSystem { get { return this.mapSystem_; } }
  public Map ActiveMap { get { return this.mapSystem_.ActiveMap; } }
  public Character Character { get { return this.character_; } }
  public DragToRotationController DragController { get { return this.dragToRotationController_; } }
  public SkillControls SkillControls { get { return this.skillControls_; } }

  /// <summary>
  /// ParseParameters must run first because SetupMapSystem reads SceneParameters and mapSystem_,
  /// and Initialize needs the maps added to pick the active one.
  /// </summary>
  protected override void Awake() {
    ParseParameters();
    SetupMapSystem();
    Initialize();
    // Subscribing here lets unrecorded play time be added before the game manager saves persistent
    // state.
    gameManager_.OnBeforeSavePersistentStates += TryRecordPlayTime;
  }

  /// <summary>
  /// Each step is wrapped in its own try so that a failure in one still lets the unsubscribe from
  /// gameManager_ run.
  /// </summary>
  void OnDestroy() {
    // Popup の復帰処理が呼ばれるのに期待するので、こいつの前に呼ぶこと
    try { ClearPopupHook(); } catch (Exception) {}

    // アプリ終了まで行かずにシーン遷移した場合はここでプレイ時間を記録しないとダメ
    try { TryRecordPlayTime(); } catch (Exception) {}

    gameManager_.OnBeforeSavePersistentStates -= TryRecordPlayTime;
  }

  /// <summary>
  /// Resolves every service field and sets the static instance, then derives the level settings
  /// that the rest of the scene reads.
  /// </summary>
  void ParseParameters() {
    gameManager_ = Backpack.Locator.Resolve<GameManager>();
    playerStateManager_ = Backpack.Locator.Resolve<PlayerStateManager>();
    mapSystem_ = Backpack.Locator.Resolve<RuntimeMapSystem>();
    gameService_ = playerStateManager_.GetService<PlayerGameService>();
    heartService_ = playerStateManager_.GetService<PlayerHeartService>();
    playRuleProvider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<PlayRuleDataProvider>();
    premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();
    character_ = Backpack.Locator.Resolve<Character>();
    dragToRotationController_ = Backpack.Locator.Resolve<DragToRotationController>();
    skillControls_ = Backpack.Locator.Resolve<SkillControls>();
    fullScreenAdManager_ = Backpack.Locator.Resolve<FullScreenAdManager>();
    gameFullScreenAdTimer_ = Backpack.Locator.Resolve<GameFullScreenAdTimer>();
    instance = this;

    if (!shaderVariants.isWarmedUp) {
      // UIManager にてまとめて呼び出しているが、静的になダイアログからこっそり遷移させた場合などはここで呼び出さないとダメなので、あえてここでも呼んでおく。
      shaderVariants.WarmUp();
    }

    // Called before SetupMapSystem builds any map for this scene.
    ActorPhysics.ResetAll();

    SceneParameters = this.ScenePayload;
    LevelParameters = SceneParameters.levelParameters;
    var levelId = LevelParameters.levelId;
    var worldNumber = LevelParameters.world;
    var playerMascotService = playerStateManager_.GetService<PlayerMascotService>();

    LevelKind = LevelKindUtility.GetLevelKind(levelId, LevelParameters.playCubeLevel);
    // Tutorials get zero retries, which AskRetry treats as unlimited because it checks MaxRetries
    // <= 0.
    MaxRetries = LevelParameters.isTutorial ? 0 : playRuleProvider_.PlayRule.max_retries;
    RetryCount = SceneParameters.retryCount;
    IsFirstClear = !gameService_.IsCompleted(levelId);
    PlayingMascotId = LevelParameters.customMascotId != null ? LevelParameters.customMascotId : playerMascotService.ActiveMascotId;
    LevelLoggingCategory = levelId.IsWorldLevel ? worldNumber.ToString() : levelId.category;
    // Clamp keeps the index valid: with five themes, world 7 gives index 4 and world 0 gives index
    // 0.
    ActiveTheme = themes[Mathf.Clamp(worldNumber - 1, 0, themes.Length - 1)];
  }

  /// <summary>
  /// Picks one of three map sources, applies hard-mode and cube-level changes to the collected
  /// maps, then adds the built maps and keeps the built packages for retries.
  /// </summary>
  void SetupMapSystem() {
    var manupulation = new MapManipulation();
    bool isPlayingFromEditor = SceneParameters.isPlayingFromEditor;

    // デフォルトトランスフォームにて再配置させたかったため、このタイミングでマップ削除をしている。
    if (!isPlayingFromEditor) {
      mapSystem_.ClearMaps();
    }

    // main
    if (isPlayingFromEditor) {
      // マップエディタ経由の場合は、編集中のマップをそのまま使う。
      manupulation.AddMaps(Editor_GetEditedMaps());
    } else if (SceneParameters.cachedMapPkgs == null) {
      // A fresh start loads packages from the level's URIs; a retry arrives with cachedMapPkgs set
      // by CreateParamForRetry and takes the next branch instead.
      manupulation.AddMaps(LoadMapPackages(LevelParameters.mapPkgUris));
    } else {
      // キャッシュからMapパッケージを再ビルド、ここではキャッシュの取り出し口として利用される。
      manupulation.AddMaps(SceneParameters.cachedMapPkgs);
    }

    var isHardMode = LevelParameters.isHardMode;
    // False only for a hint run without a specific case: playHint with hintCaseNo -1 gives false,
    // hintCaseNo 2 gives true, and any non-hint run gives true.
    var willShowPlayableDisplay = !(SceneParameters.playHint && SceneParameters.hintCaseNo == -1);

    if (isHardMode && willShowPlayableDisplay) {
      manupulation.GenerateSmallCookies();
    }

    var shouldPlayCubeLevel = LevelParameters.playCubeLevel;
    if (shouldPlayCubeLevel) {
      // Runs after small-cookie generation, so on a hard-mode cube level the generated cookies are
      // also passed through the replacement.
      manupulation.ReplaceCookiesWithCubes();
    }

    mapSystem_.AddMaps(manupulation.Build());

    loadedMapPkgs_.Clear();
    loadedMapPkgs_.AddRange(manupulation.BuildPackages());

    // Same bounds and camera refresh as RefreshMap, run once the new maps are in place.
    BoundsTracker.Rebuild();
    ViewCamera.instance.RefreshNormalProjectionSize();
    ViewCamera.instance.SwitchProjectionSize(ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType(), 0.5f, true, Ease.OutBack);
  }

  /// <summary>
  /// Passing true includes inactive children, and each found map is set up with a package created
  /// from nulls and index 0.
  /// </summary>
  Map[] Editor_GetEditedMaps() {
    var maps = mapSystem_.GetComponentsInChildren<Map>(true);
    foreach (var map in maps) {
      map.Setup(MapPackage.Create(null, null, null), 0);
    }

    // すでにアタッチされているMapを渡すだけで良い。
    return maps;
  }

  /// <summary>
  /// Output keeps the order and length of the URI array; an empty array yields an empty result.
  /// </summary>
  MapPackage[] LoadMapPackages(MapPackageUri[] pkgUris) {
    var pkgs = new MapPackage[pkgUris.Length];
    for (int i = 0; i < pkgUris.Length; i++) {
      var mapPkgUri = pkgUris[i];
      MapPackage pkg = MapPackageLoader.LoadFromResource(mapPkgUri);
      pkgs[i] = pkg;
    }
    return pkgs;
  }

  public string GetLocalizedLevelTitle() {
    return LevelTitleUtility.GetLocalizedLevelTitle(LevelParameters.levelId);
  }

  public void Listen<T>(T listener) where T : IGameEvent {
    eventRegistry_.Register<T>(listener);
  }

  public void Unlisten<T>(T listener) where T : IGameEvent {
    eventRegistry_.Unregister<T>(listener);
  }

  public void Emit<T>(Action<T> handler) where T : IGameEvent {
    eventRegistry_.Emit<T>(handler);
  }

  public void WaitFor<T>(T listener) where T : IGameEvent {
    eventRegistry_.WaitFor<T>(listener);
  }

  /// <summary>
  /// Initialize calls this for four counter types up front, so later callers such as
  /// CreateGameResultDataBuilder and TryRecordPlayTime reach those same counters.
  /// </summary>
  public T FindOrCreateActionCounter<T>() where T : ActionCounterBase, new() {
    if (actionCounterManager_.Exists<T>()) {
      return actionCounterManager_.Find<T>();
    } else {
      return actionCounterManager_.Create<T>();
    }
  }

  public GameState State {
    get { return state_; }
  }

  public bool IsRotating {
    get { return rotationController.IsRotating; }
  }

  /// <summary>
  /// The index from IndexOf is passed straight to the index overload without a check.
  /// </summary>
  public void SetActiveMap(Map map, bool deactivatePreviousMap = true) {
    var index = mapSystem_.IndexOf(map);
    SetActiveMap(index, deactivatePreviousMap);
  }

  /// <summary>
  /// The map switch must happen first because RefreshCameraBounds and RefreshMap both read
  /// ActiveMap.
  /// </summary>
  public void SetActiveMap(int index, bool deactivatePreviousMap = true) {
    mapSystem_.SetActiveMap(index, deactivatePreviousMap);
    RefreshCameraBounds();
    RefreshMap();
  }

  /// <summary>
  /// Rebuilds the set of transforms whose extent drives the camera bounds for the active map.
  /// </summary>
  void RefreshCameraBounds() {
    // もう一回呼ぶと、既存のGameObjectにTransformを足していく形になるので、一旦リセットする。
    boundsTracker_.ClearTrackingObjects();

    Map activeMap = MapSystem.ActiveMap;
    List<MapObject> mapObjects = activeMap.AllObjects;
    for (int i = 0; i < mapObjects.Count; i++) {
      MapObject mapObj = mapObjects[i];
      // Only active, solid content counts: inactive objects, functional objects, flat deco and
      // function objects and group containers are all skipped.
      if (!mapObj.gameObject.activeInHierarchy) {
        continue;
      }
      if (mapObj is FunctionalObject) {
        continue;
      }

      if (mapObj is DecoFlatObject || mapObj is FunctionFlatObject) {
        continue;
      }

      if (mapObj is MapObjectGroupBase) {
        continue;
      }

      // Under test automation cookies are left out too, so the bounds do not depend on where
      // cookies sit.
      if (GameConfig.Default.boundsTrackerForTestAutomation) {
        // 自動テストの場合は、クッキーを対象から外す。
        if (mapObj is CookieFlatObject) {
          continue;
        }
      }

      boundsTracker_.AddTrackingTransform(mapObj.transform);
    }
  }

  /// <summary>
  /// Culls solid blocks for the current view type before rebuilding bounds, then resizes the camera
  /// projection to fit.
  /// </summary>
  public void RefreshMap() {
    ActiveMap.CullSolidBlocks(ViewType);

    BoundsTracker.Rebuild();
    ViewCamera.instance.RefreshNormalProjectionSize();
    ViewCamera.instance.SwitchProjectionSize(ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType(), 0.5f, true, Ease.OutBack);
  }

  public PlayModeRuleBase PlayModeRule {
    get { return playModeRule_; }
  }

  /// <summary>
  /// Every child rule whose mode differs is deactivated; if several match, the last one found is
  /// returned and all matching ones stay active.
  /// </summary>
  PlayModeRuleBase FindAndActivatePlayModeRule(PlayMode playMode) {
    var playRules = GetComponentsInChildren<PlayModeRuleBase>();
    PlayModeRuleBase playRule = null;
    foreach (var tmpPlayRule in playRules) {
      if (tmpPlayRule.GetModeEnum() == playMode) {
        playRule = tmpPlayRule;
      } else {
        tmpPlayRule.gameObject.SetActive(false);
      }
    }
    return playRule;
  }

  /// <summary>
  /// Order matters: counters are restored before StatusGroup, PhaseIndex is set before the map is
  /// activated, the character follows the active map, and saved phase results are restored only
  /// after the tracker is initialized.
  /// </summary>
  void Initialize() {
    // Only a fresh entry resets the ad timer, so time accumulates across retries toward the next
    // full-screen ad.
    if (!SceneParameters.isRetry) {
      gameFullScreenAdTimer_.ResetAdTimer();
    }

    this.gameManager_.SetBackDefaultAction(() => ShowPauseMenu());

    // プレイモードも含め、Restoreする可能性のある（セーブ状態から復帰する場合）もののうち、必要となるステータスをここまでに戻しておく。
    var savedState = SceneParameters.savedState;
    Dictionary<string, object> actionCounterState = null;
    if (savedState != null) {
      actionCounterState = savedState.actionCounterState;
    }
    actionCounterManager_.Initialize(this, actionCounterState);

    StatusGroup.Instance.Initialize(this);

    if (savedState != null) {
      PhaseIndex = savedState.savedPhaseIndex;
      SetActiveMap(savedState.activeMapIndex);
    } else {
      SetActiveMap(0);
    }
    character_.Initialize(this, PlayingMascotId);
    character_.GirlVisibility = false;

    var playMode = LevelParameters.mode;
    // A hint run overrides the level's mode with HINT_MODE.
    if (SceneParameters.playHint) {
      playMode = PlayMode.HINT_MODE;
    }
    playModeRule_ = FindAndActivatePlayModeRule(playMode);
    playModeRule_.Initialize(this, savedState);

    // Guarantees these four counters exist whether or not a saved state supplied them.
    FindOrCreateActionCounter<PlayTimeActionCounter>();
    FindOrCreateActionCounter<RotationPhaseActionCounter>();
    FindOrCreateActionCounter<StepPhaseActionCounter>();
    FindOrCreateActionCounter<OverallScoreActionCounter>();

    // From here on popups pause and resume the game through OnDialogOpen and OnDialogDismiss.
    InstallPopupHook();

    rotationController.Initialize(this);
    challengeRuleManager_.Initialize(this);
    phaseResultTracker_.Initialize(this);
    phaseControl_.Initialize(this);
    SkillControls.Initialize(this);
    deadNodeWatch_.Initialize(this);

    if (savedState != null) {
      phaseResultTracker_.RestoreState(savedState.savedPhaseResults);
    }
  }

  /// <summary>
  /// StartGame waits for the whole intro coroutine, so state stays at STATE_PREPARE_DIRECTING and
  /// rotation cannot start until the intro ends.
  /// </summary>
  protected override IEnumerator Start() {
    this.MarkAsSceneLoaded();

    // プレイヤーキャラクター可視化、BGM鳴らすまでの儀式
    {
      PlayBGM();
      ViewCameraFocus.instance.FocusNow();
    }

    yield return StartCoroutine(PlayIntro());
    StartGame();
  }

  void PlayBGM() {
    var bgmPath = PlayModeRule.GetDefaultBGM();
    // A rule with no default BGM path stops any music still playing.
    if (bgmPath == null) {
      BGMPlayer.instance.Stop();
    } else {
      BGMPlayer.instance.Play(bgmPath, -1f, true);
    }
  }

  IEnumerator PlayIntro() {
    // Retries always skip this because CreateParamForRetry sets disableIntro.
    if (GameConfig.Default.disableIntro || SceneParameters.disableIntro) {
      yield break;
    }

    // The character is held unmovable and the HUD hidden for the intro, and both are undone once
    // the rule's intro coroutine finishes.
    var lockInst = character_.MakeUnmovable();

    CharacterControlDisplay.Instance.Hide(false);
    StatusGroup.Instance.Hide(false);

    yield return StartCoroutine(playModeRule_.DoPlayIntro());

    lockInst.Release();

    CharacterControlDisplay.Instance.Show(true);
    StatusGroup.Instance.Show(true);
  }

  /// <summary>
  /// Enters play state, logs the start with each map's cookie layout, resumes play time, and then
  /// notifies the rule and listeners before opening the first phase.
  /// </summary>
  void StartGame() {
    state_ = GameState.STATE_PLAY;

    mapSystem_.MakeActiveMapPlayable();

    var cookieArr = new List<object>();
    for (var i = 0; i < MapSystem.Maps.Count; i++) {
      var map = MapSystem.Maps[i];
      // One entry per map, with null where a map has no path data, so entry indexes line up with
      // map indexes.
      cookieArr.Add(map.PathData == null ? null : map.PathData.GetCookiePositionAsSerializable());
    }

    var _param = GameLogUtility.Log_MakeLogInfoBase(this);
    _param.Add("cookie_arrangements", cookieArr);
    LogMediator.LogEvent("game", "start_game", _param);

    // Phase is null here because this marks the whole game's start; OnPhaseStart logs the
    // per-phase start right after.
    LogMediator.LogProgression(LogMediator.Progression.START, LevelLoggingCategory, LevelParameters.levelId.level, null, 0);

    ResumePlayTime();

    playModeRule_.OnGameStart();
    this.Emit<IGameLifecycleEvent>(x => x.OnGameStart());
    OnPhaseStart();
  }

  void InstallPopupHook() {
    PopupSystem.OnAnyPopupOpen += OnDialogOpen;
    PopupSystem.OnAnyPopupDismiss += OnDialogDismiss;
  }

  void ClearPopupHook() {
    PopupSystem.OnAnyPopupOpen -= OnDialogOpen;
    PopupSystem.OnAnyPopupDismiss -= OnDialogDismiss;
  }

  /// <summary>
  /// Only the first popup pauses: opening A makes the count 1 and pauses, opening B makes 2 and
  /// does nothing.
  /// </summary>
  void OnDialogOpen() {
    if (PopupSystem.Default.PopupCount == 1) {
      SoundPlayer.instance.StopAll();

      Pause();
    }
  }

  void OnDialogDismiss() {
    // Resumes only when the last popup closes: dismissing B leaves 1 and the game stays paused,
    // dismissing A leaves 0 and resumes.
    if (PopupSystem.Default.PopupCount == 0) {
      Resume();
    }
  }

  public void PausePlayTime() {
    this.Emit<IPlayTimeEvent>(x => x.OnPlayTimePause());
  }

  public void ResumePlayTime() {
    this.Emit<IPlayTimeEvent>(x => x.OnPlayTimeResume());
  }

  /// <summary>
  /// Rotation may start only while playing, when the character accepts rotate input and the view
  /// camera has no focus targets.
  /// </summary>
  public bool IsRotationStartable() {
    if (state_ != GameState.STATE_PLAY) {
      return false;
    }

    bool isRotateInputable = Character.IsRotateInputable;

    // キャラクターに注視中はNG
    bool isViewCameraFocusable = ViewCameraFocus.instance.TargetCount <= 0;

    return isRotateInputable && isViewCameraFocusable;
  }

  public bool IsPaused {
    get { return paused_; }
  }

  /// <summary>
  /// The guard keeps the saved scale from being overwritten with zero: with timeScale 1 the first
  /// call stores 1 and sets 0, a second call returns early, and Resume restores 1.
  /// </summary>
  public void Pause() {
    if (paused_) {
      return;
    }
    pause_timeScale_ = Time.timeScale;
    Time.timeScale = 0f;
    paused_ = true;
  }

  public void Resume() {
    if (!paused_) {
      return;
    }
    Time.timeScale = pause_timeScale_;
    paused_ = false;
  }

  /// <summary>
  /// Reacts only to going into the background; the menu opened here then pauses the game through
  /// the popup hook.
  /// </summary>
  void OnApplicationPause(bool pause) {
    if (!pause) {
      return;
    }

    if (PopupSystem.Default.IsOpenPopupExists()) {
      return; // すでにポップアップが出ている場合は、ポーズメニューを出す必要はない。
    }

    ShowPauseMenu();
  }

  /// <summary>
  /// A registered hook fully replaces the default menu, and tutorials open the menu with quit
  /// disabled.
  /// </summary>
  public void ShowPauseMenu() {
    if (this.PauseMenuHook != null) {
      this.PauseMenuHook();
      return;
    }

    Popup<GameMenuPopup, GameMenuPopupProp>
        .Create()
        .SetTitle(this.GetLocalizedLevelTitle())
        .SetDisableQuit(LevelParameters.isTutorial)
        .Open();
  }

  /// <summary>
  /// The phase is recorded before the game ends because FinishGame reads the last recorded phase
  /// result.
  /// </summary>
  public void FinishAsSuccessNow(GameResultData? customResultData = null) {
    FinishPhase(true);
    if (customResultData.HasValue) {
      FinishGame(customResultData.Value);
    } else {
      FinishGameAsSuccess();
    }
  }

  public void FinishAsFailureNow() {
    FinishPhase(false);
    FinishGameAsFailure();
  }

  /// <summary>
  /// Listeners hear the phase end before the result is recorded, and the score is cast to int for
  /// the progression log.
  /// </summary>
  public void FinishPhase(bool isSuccess) {
    this.Emit<IPhaseLifecycleEvent>(x => x.OnPhaseEnd(isSuccess));

    var result = this.PhaseResultTracker.RecordPhaseResult(isSuccess);
    GameLogUtility.LogPhaseResultEvent_Threaded(this, result, "end_phase");

    LogMediator.LogProgression(
        isSuccess ? LogMediator.Progression.COMPLETE : LogMediator.Progression.FAIL,
        LevelLoggingCategory,
        LevelParameters.levelId.level,
        PhaseIndex.ToString(),
        (int)result.overallScore);
  }

  public Coroutine NextPhase(Vector3 checkpointPos, PhaseControl.Direction directionType = PhaseControl.Direction.NORMAL) {
    return StartCoroutine(_NextPhase(checkpointPos, directionType));
  }

  /// <summary>
  /// Reads the last result before switching, so FinishPhase must have recorded one; PhaseIndex then
  /// grows only if that phase succeeded.
  /// </summary>
  IEnumerator _NextPhase(Vector3 checkpointPos, PhaseControl.Direction directionType) {
    var _1stPhaseResult = phaseResultTracker_.AllPhaseResults.Last();
    var nextMap = ActiveMap.Next;
    // The checkpoint position is converted to integer coordinates for the phase switch.
    yield return phaseControl_.SwitchPhase(new IntCoord(checkpointPos), nextMap, directionType);

    if (_1stPhaseResult.success) {
      PhaseIndex++;
    }

    InGamePlayLogger.Instance.Reset();
    OnPhaseStart();
  }

  void OnPhaseStart() {
    this.Emit<IPhaseLifecycleEvent>(x => x.OnPhaseStart());

    List<object> cookiePositions = null;
    // Cookie positions stay null when there is no active map or it has no path data.
    if (ActiveMap != null && ActiveMap.PathData != null) {
      cookiePositions = ActiveMap.PathData.GetCookiePositionAsSerializable();
    }
    var _param = GameLogUtility.Log_MakeLogInfoBase(this);
    _param.Add("phase_index", PhaseIndex);
    _param.Add("cookie_positions", cookiePositions);
    LogMediator.LogEvent("game", "start_phase", _param);
    LogMediator.LogProgression(LogMediator.Progression.START, LevelLoggingCategory, LevelParameters.levelId.level, PhaseIndex.ToString(), 0);
  }

  public void FinishGameAsSuccess() {
    FinishGame(CreateGameResultDataBuilder().BuildForSuccess());
  }

  public void FinishGameAsFailure() {
    FinishGame(CreateGameResultDataBuilder().BuildForFailure());
  }

  /// <summary>
  /// Both result builders share the level id, the overall score and play time counters, and the
  /// phase tracker.
  /// </summary>
  GameResultDataBuilder CreateGameResultDataBuilder() {
    return new GameResultDataBuilder(
        LevelParameters.levelId,
        FindOrCreateActionCounter<OverallScoreActionCounter>(),
        FindOrCreateActionCounter<PlayTimeActionCounter>(),
        PhaseResultTracker
    );
  }

  /// <summary>
  /// Sets STATE_OVER, which stops new rotations, and removes the popup hooks so result popups no
  /// longer pause or resume the game, before pausing play time and notifying listeners.
  /// </summary>
  void FinishGame(GameResultData resultData) {
    var phaseResult = phaseResultTracker_.AllPhaseResults.Last();

    state_ = GameState.STATE_OVER;

    ClearPopupHook();

    PausePlayTime();

    this.Emit<IGameLifecycleEvent>(x => x.OnGameFinish());

    var controller = new GameResultController(resultData);
    // Success is taken from the last phase result rather than from the passed data.
    controller.FinishGame(phaseResult.success);

    GameLogUtility.LogPhaseResultEvent_Threaded(this, phaseResult, "end_game", (kvs) => {
      kvs.Add("stars", resultData.stars);
      kvs.Add("score", resultData.overallScore);
    });

    LogMediator.LogProgression(
        phaseResult.success ? LogMediator.Progression.COMPLETE : LogMediator.Progression.FAIL,
        LevelLoggingCategory,
        LevelParameters.levelId.level,
        null,
        (int)phaseResult.overallScore);

    InGamePlayLogger.Instance.Reset();
  }

  /// <summary>
  /// F1 and F2 end the game at once through the normal finish paths, F3 toggles drag debug mode,
  /// and F5 passes 1000 to ConsumeTime.
  /// </summary>
  void OnCheatUpdate() {
    if (EvledorInput.GetKeyDown(KeyCode.F1)) {
      FinishAsSuccessNow();
    }
    if (EvledorInput.GetKeyDown(KeyCode.F2)) {
      FinishAsFailureNow();
    }

    if (EvledorInput.GetKeyDown(KeyCode.F3)) {
      var b = !dragToRotationController_.debugMode;
      dragToRotationController_.debugMode = b;
      Toast.instance.Enqueue("cheat", "DragToRotation debug mode: " + b);
    }

    if (EvledorInput.GetKeyDown(KeyCode.F5)) {
      GameDebugFunctions.ConsumeTime(1000);
    }
  }

  /// <summary>
  /// Cheat keys are read only when the config flag is on.
  /// </summary>
  void Update() {
    if (GameConfig.Default.showCheatButton) {
      OnCheatUpdate();
    }
  }

  public void Reload() {
    SceneLoader.Reload();
  }

  /// <summary>
  /// The hint scene gets a retry-style parameter, so the retry count grows by one and the intro is
  /// skipped; a checkpoint snapshot is attached only past the first phase when the rule allows it.
  /// </summary>
  public void LoadHintScene(int hintCaseNo = -1) {
    // 引数を受付できるようにする為ここでパラメタクラスを生成している
    var sceneParam = CreateParamForRetry();
    sceneParam.playHint = true;
    sceneParam.hintCaseNo = hintCaseNo;

    bool isCheckpointRestartable = PhaseIndex > 0 && PlayModeRule.IsCheckpointRestartable();
    if (isCheckpointRestartable) {
      sceneParam.savedState = CreateGameSceneSavedState();
    }

    SceneLoader.Load("GameScene", sceneParam);
  }

  public void ReturnToGameFromHint() {
    // ゲーム中からのヒント
    var param = SceneParameters.Clone();
    // ヒントケース指定を外して戻すと、ゲーム中ヒントが出てしまうので戻す
    param.playHint = false;
    // Clones the current parameters rather than building a retry parameter, so retry count and
    // saved state come back unchanged.
    param.hintCaseNo = -1;
    SceneLoader.Load("GameScene", param);
  }

  /// やり直しをどうするか聞く
  public void AskRetry() {
    // プレミアム登録されていたら常にやり直し出来る。
    bool canRetryFreely = MaxRetries <= 0 || premiumChecker_.IsPremiumVersion;

    // Checked in order: out of paid retries asks for a refill; a world's first level restarts from
    // the start with no choice; otherwise a checkpoint offer appears only past phase 0 when the
    // rule supports it.
    if (!canRetryFreely && RemainingRetries <= 0) {
      AskRefillRetryCount();
    } else if (LevelParameters.levelId.IsWorldLevel && LevelParameters.levelId.level == 1) {
      // ワールドの開始レベルの場合、やり直しの選択をさせずにスタート地点からだけやり直しする
      RetryFromStartpoint();
    } else {
      bool isCheckpointRestartable = PhaseIndex > 0 && PlayModeRule.IsCheckpointRestartable();
      if (isCheckpointRestartable) {
        AskRetryFromCheckpoint();
      } else {
        AskRetryFromStartpoint();
      }
    }
  }

  /// <summary>
  /// Aborts when the heart check fails; otherwise it clears the saved state and resets the retry
  /// count to zero for a full restart.
  /// </summary>
  public void RestartFromResult() {
    if (!GameStartHelper.CheckHeart()) {
      return;
    }

    _LogRestartGame("restart_from_result");

    var param = CreateParamForRetry();
    param.savedState = null;
    param.retryCount = 0;

    // スコア関係の状態もリセットしたいので、まるまる初期化する。
    GameStartHelper.RestartLevel(LevelParameters.levelId, param);
  }

  /// <summary>
  /// On OK, after a heart check, one heart is spent and RetryCount returns to zero so
  /// RemainingRetries equals MaxRetries again; the animation and the ad opt-out run only when a
  /// GameMenuPopup is open.
  /// </summary>
  void AskRefillRetryCount() {
    string message = Locale.Text("game.ask_refill_retry_count_msg");

    Popup<MessagePopup, MessagePopupProp>
        .Create()
        .SetMessage(message)
        .SetOnOk(() => {
          if (!GameStartHelper.CheckHeart()) {
            return;
          }
          heartService_.ConsumeHeart(1);
          RetryCount = 0;

          var popup = PopupSystem.Default.FindPopup<GameMenuPopup>();
          if (popup == null) {
            return;
          }
          TopCanvas.instance
              .PlayFlyingItem(
                  TopCanvas.instance.HeartIcon,
                  HeartBarController.instance.heartIcon,
                  popup.RetryButton, false)
              .Then(() => popup.UpdateRetryButtonText())
              .Run();

          shouldShowAdOnRetry_ = false;
        })
        .SetActiveBarOptions("heart_bar_without_buy")
        .WithCancelButton()
        .Open();
  }

  void AskRetryFromStartpoint() {
    Popup<RetryPopup_Paid, RetryPopupProp_Paid>
        .Create()
        .SetOnBeginning(() => RetryFromStartpoint())
        .Open();
  }

  void AskRetryFromCheckpoint() {
    Popup<RetryPopup_Paid, RetryPopupProp_Paid>
        .Create()
        .SetOnBeginning(() => RetryFromStartpoint())
        .SetOnCheckpoint(() => RetryFromCheckpoint())
        .Open();
  }

  /// <summary>
  /// Editor plays reload GameScene directly with the retry parameter, while normal plays go through
  /// GameStartHelper; the ad check follows the load request.
  /// </summary>
  public void RetryFromStartpoint() {
    var param = CreateParamForRetry();
    param.savedState = null;

    _LogRestartGame("retry_from_start");

    if (SceneParameters.isPlayingFromEditor) {
      SceneLoader.Load("GameScene", param);
    } else {
      GameStartHelper.RetryLevel(LevelParameters.levelId, param);
    }

    ShowAdOnRetry();
  }

  /// <summary>
  /// The snapshot is taken before the reload so the new scene resumes at the current phase, map,
  /// counters and play-mode state.
  /// </summary>
  public void RetryFromCheckpoint() {
    _LogRestartGame("retry_from_checkpoint");

    var param = CreateParamForRetry();
    param.savedState = CreateGameSceneSavedState();

    GameStartHelper.RetryLevel(LevelParameters.levelId, param);

    ShowAdOnRetry();
  }

  /// <summary>
  /// No ad after a refill in this scene, for premium players, or when the timer does not call for
  /// one; showing an ad resets the timer.
  /// </summary>
  void ShowAdOnRetry() {
    if (!shouldShowAdOnRetry_) {
      return;
    }

    if (premiumChecker_.IsPremiumVersion || !gameFullScreenAdTimer_.CheckShouldWatchAd()) {
      return;
    }

    fullScreenAdManager_.ShowAd();
    gameFullScreenAdTimer_.ResetAdTimer();
  }

  /// <summary>
  /// Every retry path passes cached packages and skips the intro; with RetryCount 2 and the default
  /// delta the new scene starts at 3.
  /// </summary>
  GameSceneParam CreateParamForRetry(int retryDelta = 1) {
    var param = SceneParameters.Clone();
    param.isRetry = true;
    param.disableIntro = true;
    param.cachedMapPkgs = loadedMapPkgs_.ToArray();
    param.retryCount = RetryCount + retryDelta;
    return param;
  }

  /// <summary>
  /// Captures exactly the state Initialize restores: phase index, active map index, counter state,
  /// phase results and play-mode state.
  /// </summary>
  GameSceneSavedState CreateGameSceneSavedState() {
    return new GameSceneSavedState {
      savedPhaseIndex = PhaseIndex,
      activeMapIndex = MapSystem.ActiveIndex,
      actionCounterState = actionCounterManager_.SaveState(),
      savedPhaseResults = phaseResultTracker_.SaveState(),
      savedPlayModeState = playModeRule_.SaveCurrentState(),
    };
  }

  void _LogRestartGame(string logAction) {
    // Builds a failure result for logging only, without recording it in the tracker as FinishPhase
    // does.
    var result = this.PhaseResultTracker.CreatePhaseResult(false);
    GameLogUtility.LogPhaseResultEvent_Threaded(this, result, logAction);

    InGamePlayLogger.Instance.Reset();
  }

  public void GoWorldMapFromMenu() {
    var result = this.PhaseResultTracker.CreatePhaseResult(false);
    GameLogUtility.LogPhaseResultEvent_Threaded(this, result, "quit_game");

    GoWorldMap();
  }

  public void GoWorldMapFromResult() {
    var _param = GameLogUtility.Log_MakeLogInfoBase(this);
    LogMediator.LogEvent("game", "go_world_map_from_result", _param);

    GoWorldMap();
  }

  /// <summary>
  /// Resets the in-game logger before returning to the world map with this level id.
  /// </summary>
  void GoWorldMap() {
    InGamePlayLogger.Instance.Reset();
    SceneLoader.Load(
        "WorldMapScene",
        new World3DSceneParam(World3DSceneParam.Type.NONE, LevelParameters.levelId));
  }


  //==================================
  // public 関数
  //==================================
  public void TryRecordPlayTime() {
    // Only the part not yet recorded is added: with a total of 120 and 90 already recorded it adds
    // 30 and stores 120, so a repeat call with the same total adds nothing.
    if (!shouldRecordPlayTime) {
      return;
    }

    var actionCounter = FindOrCreateActionCounter<PlayTimeActionCounter>();
    if (actionCounter == null) {
      return;
    }

    var totalTime = actionCounter.TotalTime;
    var playTimeToRecord = Mathf.Max(totalTime - recordedPlayTime_, 0f);

    if (playTimeToRecord <= 0f) {
      return;
    }

    RecordManager.Incremental("totalPlaytime", playTimeToRecord);
    recordedPlayTime_ += playTimeToRecord;
  }

  /// <summary>
  /// Public switch; when false, neither OnDestroy nor the save hook records play time.
  /// </summary>
  public bool shouldRecordPlayTime = true;


  //==================================
  // private
  //==================================
  GameState state_ = GameState.STATE_PREPARE_DIRECTING;
  /// <summary>
  /// Cleared only by the refill confirmation, after which ShowAdOnRetry never shows an ad in this
  /// scene.
  /// </summary>
  bool shouldShowAdOnRetry_ = true;

  PlayModeRuleBase playModeRule_;

  /// <summary>
  /// Together with pause_timeScale_, lets Pause and Resume run in any order and any number of times
  /// without losing the original time scale.
  /// </summary>
  bool paused_;
  public int testHintCaseNo = -1;
  float pause_timeScale_;

  float recordedPlayTime_ = 0f; // プレイ記録済みのプレイ時間（TryRecordPlayTime を呼んでも余剰はカウントされない）

  //==================================
  // Manager / Service (DI)
  //==================================
  GameManager gameManager_;
  /// <summary>
  /// The service fields below are filled in ParseParameters and stay null until Awake has run.
  /// </summary>
  RuntimeMapSystem mapSystem_;
  PlayerStateManager playerStateManager_;
  PlayerGameService gameService_;
  PlayerHeartService heartService_;
  PlayRuleDataProvider playRuleProvider_;
  PremiumChecker premiumChecker_;
  Character character_;
  DragToRotationController dragToRotationController_;
  SkillControls skillControls_;
  FullScreenAdManager fullScreenAdManager_;
  GameFullScreenAdTimer gameFullScreenAdTimer_;
}
