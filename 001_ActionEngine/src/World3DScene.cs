/*
 * Runs the 3D world map scene. World3DSceneParam records how the scene was entered: a move type
 * and the level just left. Awake resolves the services and sets up the map, the scroller and the
 * camera limit. Start places the pin at the stay level and fills a queue of blocking coroutines.
 * EnqueueSequences builds one WorldSequenceBase from the payload and prepares it first. It then
 * queues one-time announcements guarded by player flags, an optional premium popup, the sequence's
 * animation and its UI command. ProcessBlockingSequences runs the queue forever, one item at a
 * time. Each item waits for open popups and runs with map input blocked. DoWatchUnlockableGate can
 * add a gate-unlock item later.
 */
using UnityEngine;
using System.Collections;
using ActionEngine;
using System.Collections.Generic;

public class World3DSceneParam
{
    public enum Type
    {
        /// <summary>
        /// With a world level, NONE shows the base level without moving the pin. NONE or a null
        /// payload is also the only case where EnqueueHijackableSequences checks the special-level
        /// reward.
        /// </summary>
        NONE,
        /// <summary>
        /// For a world level this leads to WorldGoNextLevelSequence or WorldGoNextGateSequence,
        /// depending on how far the stay level has moved.
        /// </summary>
        GO_NEW_LEVEL,
        GO_NEXT_CLEARED_LEVEL, // ステージから戻るときに、現状の挙動と同等の画面遷移
    }

    public Type type;
    public LevelId baseLevelId;

    public World3DSceneParam(Type type, LevelId baseLevelId)
    {
        this.type = type;
        this.baseLevelId = baseLevelId;
    }
}

public sealed class World3DScene : SceneBehaviour<World3DSceneParam>
{
    [Header("WorldMap")]
    [SerializeField]
    private WorldMap worldMap;

    public PlayerPin playerPin;

    [SerializeField]
    [Header("Camera / Scroll")]
    private Camera mainCamera;

    [SerializeField]
    private WorldScroller scroller;
    [SerializeField]
    private float cameraScrollerMargin = 50f;

    [SerializeField]
    [Header("Actions")]
    private AEScriptRunner worldIntroAEX;
    [SerializeField]
    private AEScriptRunner hardModeUnlockedAEX;
    [SerializeField]
    private AEScriptRunner cubeLevelUnlockedAEX;
    [SerializeField]
    private AEScriptRunner worldTransitionAEX;

    [SerializeField]
    ShaderVariantCollection shaderVariants;

    [SerializeField]
    [Header("Buttons")]
    private EvledorButton inboxButton;
    [SerializeField]
    private EvledorButton recordButton;

    // =========================================================================
    public static World3DScene Instance { get; private set; }

    public WorldMap WorldMap
    {
        get { return this.worldMap; }
    }

    public Camera MainCamera
    {
        get { return this.mainCamera; }
    }

    public WorldScroller Scroller
    {
        get { return this.scroller; }
    }

    // =========================================================================

    GameManager gameManager_;
    /// <summary>
    /// All of these are assigned in Awake. Start and every queued sequence assume Awake has already
    /// run.
    /// </summary>
    FullScreenAdManager fullScreenAdManager_;
    WorldDataManager worldDataManager_;
    PlayerStateManager playerStateManager_;
    DataManager dataManager_;
    PremiumChecker premiumChecker_;
    PlayRuleDataProvider playRuleProvider_;
    PlayerUserService userService_;
    PlayerFlagService flagService_;
    PlayerGameService gameService_;

    // =========================================================================
    // Initializing

    public override bool IsLazyFinishable()
    {
        return true;
    }

    protected override void Awake()
    {
        this.gameManager_ = Backpack.Locator.Resolve<GameManager>();
        this.fullScreenAdManager_ = Backpack.Locator.Resolve<FullScreenAdManager>();
        this.worldDataManager_ = Backpack.Locator.Resolve<WorldDataManager>();
        this.playerStateManager_ = Backpack.Locator.Resolve<PlayerStateManager>();
        this.dataManager_ = Backpack.Locator.Resolve<DataManager>();
        this.premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();
        // The provider and the three services come from managers resolved just above, so
        // dataManager_ and playerStateManager_ must be assigned first.
        this.playRuleProvider_ = this.dataManager_.GetProvider<PlayRuleDataProvider>();
        this.userService_ = this.playerStateManager_.GetService<PlayerUserService>();
        this.flagService_ = this.playerStateManager_.GetService<PlayerFlagService>();
        this.gameService_ = this.playerStateManager_.GetService<PlayerGameService>();

        // Set in Awake so that other components reading World3DScene.Instance in their own Start,
        // such as the light compositor, find the scene ready.
        World3DScene.Instance = this;

        this.inboxButton.SetClickHandler(() => Popup<InboxPopup, DefaultPopupProp>.Create().Open());
        this.recordButton.SetClickHandler(() => Popup<RecordPopup, RecordPopupProp>.Create().Open());

        // Warm-up is skipped when the collection already reports itself warmed up.
        if (!this.shaderVariants.isWarmedUp)
        {
            this.shaderVariants.WarmUp();
        }

        RenderSettings.fog = true;

        this.worldMap.Initialize();
        // The scroller takes the map's world object list, so worldMap.Initialize must run before
        // it.
        this.scroller.Initialize(this.worldMap.WorldObjects);

        InitializeCamera();
    }

    private void InitializeCamera ()
    {
        // Looks up the world object of the last playable world. If none is found, the camera limit
        // is left unchanged.
        WorldObject2 lastWorldObj = this.worldMap.GetWorldObject(worldDataManager_.GetLastPlayableWorld());
        if (lastWorldObj == null)
        {
            return;
        }

        CameraScroller cameraScroller = mainCamera.GetComponent<CameraScroller>();
        float maxPos = lastWorldObj.EndPosition.z + cameraScrollerMargin;
        cameraScroller.MaxPosition = maxPos;
    }

    /// <summary>
    /// Start yields nothing. The work it starts keeps running in the queue and watcher coroutines
    /// after Start returns.
    /// </summary>
    protected override IEnumerator Start()
    {
        BGMPlayer.instance.Play("StageSelection");

        BarGroup.Instance.PushActiveBars(this, BarGroupFavorite.SHOW_ALL, false);

        AchievementManager.Check<WorldClearAAction>();
        AchievementManager.Check<WorldStarClearAAction>();
        AchievementManager.Check<WorldPerfectClearAAction>();
        AchievementManager.Check<IncrementalRecordAAction>();
        AchievementManager.Check<CollectStarAAction>();

        this.gameManager_.SetBackDefaultAction(this.gameManager_.AskQuitProgram);

        this.userService_.CheckDailyLogin();

        this.gameService_.UpdateCubeLevels();

        // Sets the default pin and scroll position. The sequence prepared next in EnqueueSequences
        // may move both again, for example to the previous level.
        MovePlayerPinToStayLevel();

        EnqueueSequences();
        // Started only after EnqueueSequences has filled the queue, so the first items run in the
        // order they were added.
        StartCoroutine(ProcessBlockingSequences());

        // The unlock watcher runs only when the player is standing at a gate.
        if (this.gameService_.IsStayInGate())
        {
            StartCoroutine(DoWatchUnlockableGate());
        }

        // Called before any queued sequence has played.
        SceneLoader.NotifySceneLoaded();
        yield break;
    }

    private void MovePlayerPinToStayLevel()
    {
        int stayLevel = this.gameService_.GetStayLevel();

        // The pin never goes past the last playable level. For example, stay level 41 with last
        // playable 40 puts the pin on level 40.
        int pinLevel = Mathf.Min(stayLevel, this.worldDataManager_.GetLastPlayableLevel());

        if (this.gameService_.IsStayInGate())
        {
            GateObject2 gateObj = this.worldMap.GetGateObject(pinLevel);
            // If the gate or level object is missing, the scroller and the pin keep their current
            // position.
            if (gateObj == null)
            {
                return;
            }

            this.scroller.CenterTo(gateObj.transform.position);
            this.playerPin.MoveToGateObject(gateObj);
        }
        else
        {
            LevelObject2 levObj = this.worldMap.GetLevelObject(pinLevel);
            if (levObj == null)
            {
                return;
            }

            this.scroller.CenterTo(levObj.transform.position);
            this.playerPin.MoveToLevelObject(levObj);
        }
    }

    private void ShowFullScreenAdIfPossible ()
    {
        // 前のシーンがゲームシーンでない場合は表示しない。
        bool launchBySceneTransition = SceneLoader.LastScene != "GameScene";
        if (launchBySceneTransition)
        {
            return;
        }

        // チュートリアルだけのうちは表示しないように。
        int tutorialDoneLevel = this.playRuleProvider_.PlayRule.last_tutorial_level + 1;
        // Example: last_tutorial_level 3 gives 4. Stay levels 4 and below get no ad, and level 5
        // and above do.
        if (gameService_.GetStayLevel() <= tutorialDoneLevel)
        {
            return;
        }

        this.fullScreenAdManager_.ShowAd();
    }

    private void EnqueueSequences ()
    {
        // この判定用のオブジェクトを一番最初に作成しておくように（この次に作成されるオブジェクトで条件が変わってしまうため）。
        var sequence = CreateSequence();
        // Prepare runs OnPrepare, which can close level or gate objects and move the pin and
        // scroller before anything is queued.
        sequence.Prepare(this);

        // Both calls are made separately so neither one's flag checks are skipped. Each returns
        // whether it added something to the queue.
        bool hijackAnnouncementSequences = EnqueueNonHijackableSequences();
        bool hijackCallSequence = EnqueueHijackableSequences();

        bool doSpecial = hijackAnnouncementSequences || hijackCallSequence;
        // In the premium version neither the upgrade popup nor the ad is shown.
        if (!this.premiumChecker_.IsPremiumVersion)
        {
            // The upgrade popup is offered only when no announcement was queued. Otherwise the ad
            // path runs; the ad is shown right away, not queued, and may itself decide to skip.
            if (!doSpecial && PremiumUpgradePopupHelper.ShouldOpenPremiumUpgrade())
            {
                EnqueueBlockingSequence(PremiumUpgradePopupHelper.Open());
            }
            else
            {
                ShowFullScreenAdIfPossible();
            }
        }

        // If any hijackable item was queued, the sequence's pin animation is dropped. Its UI
        // command is still queued last.
        if (!hijackCallSequence)
        {
            EnqueueBlockingSequence(sequence.PlaySequence());
        }

        EnqueueBlockingSequence(sequence.InvokeUICommand());
    }

    private bool EnqueueNonHijackableSequences ()
    {
        // Detects additions by comparing the queue size before and after.
        int sizeBefore = this.blockingSequences_.Count;

        // ワールドマップ初見時。
        int stayLevel = this.gameService_.GetStayLevel();
        PlayRuleDataProvider rule = this.dataManager_.GetProvider<PlayRuleDataProvider>();
        int msgTargetLevel = rule.PlayRule.last_tutorial_level + 1;
        // Plays once, on the level right after the tutorial. The flag is set when the item is
        // queued, not when it finishes playing.
        bool worldIntro = (stayLevel == msgTargetLevel) && !this.flagService_.WorldIntroHasPlayed;
        if (worldIntro)
        {
            this.flagService_.WorldIntroHasPlayed = true;
            EnqueueBlockingSequence(ActionToSequence(this.worldIntroAEX.Create()));
        }

        // ハードモード解放時。
        int msgTargetLevel2 = rule.PlayRule.first_hard_mode_level;
        // Same pattern as the intro, keyed to first_hard_mode_level and its own flag.
        bool hardModeUnlocked = (stayLevel == msgTargetLevel2) && !this.flagService_.HardModeUnlockedHasPlayed;
        if (hardModeUnlocked)
        {
            this.flagService_.HardModeUnlockedHasPlayed = true;
            EnqueueBlockingSequence(ActionToSequence(this.hardModeUnlockedAEX.Create()));
        }

        bool added = (this.blockingSequences_.Count != sizeBefore);
        return added;
    }

    private bool EnqueueHijackableSequences ()
    {
        int sizeBefore = this.blockingSequences_.Count;
        int stayLevel = this.gameService_.GetStayLevel();
        PlayRuleDataProvider rule = this.dataManager_.GetProvider<PlayRuleDataProvider>();

        // キューブ解放テキスト
        bool cubeMsgNeeded = (stayLevel == rule.PlayRule.cube_level.start_level) && !flagService_.CubeLevelUnlockedHasPlayed;
        if (cubeMsgNeeded)
        {
            flagService_.CubeLevelUnlockedHasPlayed = true;
            EnqueueBlockingSequence(ActionToSequence(this.cubeLevelUnlockedAEX.Create()));
        }

        // 特殊レベル達成報酬
        bool specialLevelRewarded = ScenePayload == null || ScenePayload.type == World3DSceneParam.Type.NONE;
        if (specialLevelRewarded && SpecialLevelHelper.CheckSpecialLevelReward())
        {
            EnqueueBlockingSequence(SpecialLevelHelper.GiveSpecialLevelReward());
        }

        // ボス出現演出。
        List<BossObject> bossObjs = this.worldMap.BossObjects;
        // Plays the appear action of the first boss at the stay level whose level is above
        // LastBossAppearLevel. For example, with a recorded 10, a boss at 20 and stay level 20,
        // the action plays and 20 is recorded. At most one boss is handled.
        for (int i = 0; i < bossObjs.Count; i++)
        {
            BossObject bossObj = bossObjs[i];
            if (bossObj.Level != stayLevel)
            {
                continue;
            }

            if (this.flagService_.LastBossAppearLevel >= bossObj.Level)
            {
                continue;
            }

            this.flagService_.LastBossAppearLevel = bossObj.Level;
            EnqueueBlockingSequence(ActionToSequence(bossObj.AppearAEX.Create()));
            break;
        }

        // 倒したほうは一回だけ。
        for (int i = 0; i < bossObjs.Count; i++)
        {
            BossObject bossObj = bossObjs[i];
            // The defeat action belongs to the boss one level below the stay level; for example,
            // stay level 21 matches a boss at 20. It is guarded by its own recorded level and runs
            // at most once.
            if (bossObj.Level != (stayLevel - 1))
            {
                continue;
            }
            if (this.flagService_.LastBossDieLevel >= bossObj.Level)
            {
                continue;
            }
            this.flagService_.LastBossDieLevel = bossObj.Level;
            EnqueueBlockingSequence(ActionToSequence(bossObj.DieAEX.Create()));
            break;
        }

        // ステージ遷移。
        List<WorldObject2> worlds = this.worldMap.WorldObjects;
        // Queues the transition for the world whose start level equals the stay level, but only
        // when its world number is above LastAppearWorld. The number is passed as "$world".
        for (int i = 0; i < worlds.Count; i++)
        {
            WorldObject2 worldObj = worlds[i];

            // 次のステージかどうか。
            if (worldObj.StartLevel != stayLevel)
            {
                continue;
            }
            if (this.flagService_.LastAppearWorld >= worldObj.World)
            {
                continue;
            }

            flagService_.LastAppearWorld = worldObj.World;

            EnqueueBlockingSequence(ActionToSequence(this.worldTransitionAEX.Create(new Dictionary<string, object>() {
                { "$world", worldObj.World }
            })));

            break;
        }

        // 最後まで行ったかどうかは、クリア済みのところまで（それ以上は開かずのレベル）。
        bool noNextLevelYet = (stayLevel > this.worldDataManager_.GetLastPlayableLevel());
        bool allClearCongratsNotShownYet = stayLevel > this.flagService_.LastAllClearCongratsLevel;
        if (noNextLevelYet && allClearCongratsNotShownYet)
        {
            EnqueueBlockingSequence(ShowAllClearCongrats());
            this.flagService_.LastAllClearCongratsLevel = stayLevel;
        }

        bool added = (this.blockingSequences_.Count != sizeBefore);
        return added;
    }

    /// <summary>
    /// Wraps a scripted action as an IEnumerator so it can sit in the blocking queue.
    /// </summary>
    private IEnumerator ActionToSequence(ActionBase action)
    {
        yield return AE.Play(action)
            .WaitForCompletion();
    }

    /// <summary>
    /// Opens the popup, starts the confetti particles and ends at once without waiting for
    /// dismissal. The next queued item waits for the popup through ProcessBlockingSequences, and
    /// the particles stop in the dismiss callback.
    /// </summary>
    private IEnumerator ShowAllClearCongrats()
    {
        Popup<MessagePopup, MessagePopupProp>
            .Create()
            .SetTitle(Locale.Text("worldmap_scene.game_end_title"))
            .SetMessage(Locale.Text("worldmap_scene.game_end_msg"))
            .AsPositive()
            .SetOnDismiss(() => {
                ObjectPoolParticleUtility.StopParticles("ColorPaperEffect2");
            })
            .Open()
            ;
        ObjectPoolParticleUtility.PlayParticleSystem("ColorPaperEffect2", TopCanvas.instance.PaperEffectPosition);

        yield break;
    }

    private WorldSequenceBase CreateSequence()
    {
        // No payload, or a level that is neither a world level nor a hidden level, gives a
        // sequence whose stages all do nothing.
        if (ScenePayload == null)
        {
            return new WorldNullSequence();
        }

        LevelId baseLevelId = ScenePayload.baseLevelId;
        World3DSceneParam.Type moveType = ScenePayload.type;

        if (baseLevelId.IsWorldLevel)
        {
            return CreateSequenceForWorldLevel(baseLevelId, moveType);
        }
        else if (baseLevelId.IsHiddenLevel)
        {
            return CreateSequenceForHiddenLevel(baseLevelId, moveType);
        }

        return new WorldNullSequence();
    }

    private WorldSequenceBase CreateSequenceForWorldLevel(LevelId baseLevelId, World3DSceneParam.Type moveType)
    {
        int baseLevel = baseLevelId.level;

        if (moveType == World3DSceneParam.Type.NONE)
        {
            return new WorldGotoLevelSequence(baseLevel, false);
        }
        else if (moveType == World3DSceneParam.Type.GO_NEW_LEVEL)
        {
            int stayLevel = gameService_.GetStayLevel();
            int nextLevel = baseLevel + 1;

            // Example: base 5 and stay 5 give next 6, which is above the stay level, so the pin
            // goes to 6. Base 5 and stay 6, or base 3 and stay 10, go to the stay level instead,
            // as a gate move when the player stands at a gate.
            if (nextLevel > stayLevel)
            {
                return new WorldGoNextLevelSequence(nextLevel);
            }
            else
            {
                if (gameService_.IsStayInGate())
                {
                    return new WorldGoNextGateSequence(stayLevel); 
                }
                else
                {
                    return new WorldGoNextLevelSequence(stayLevel);
                }
            }
        }
        else if (moveType == World3DSceneParam.Type.GO_NEXT_CLEARED_LEVEL)
        {
            // Centers on the level just left, then scrolls to the one after it and offers it.
            return new WorldGotoLevelSequence(baseLevel, true);
        }

        return new WorldNullSequence();
    }

    private WorldSequenceBase CreateSequenceForHiddenLevel(LevelId baseLevelId, World3DSceneParam.Type moveType)
    {
        // Either move type opens the next hidden level. NONE only reopens the set's popup.
        if (moveType == World3DSceneParam.Type.GO_NEW_LEVEL || moveType == World3DSceneParam.Type.GO_NEXT_CLEARED_LEVEL)
        {
            return new WorldGoNextHiddenLevelSequence(baseLevelId);
        }
        else
        {
            return new WorldOpenNextHiddenLevelSequence(baseLevelId);
        }
    }

    public WorldObject2 GetWorldObject(int world)
    {
        return this.WorldMap.GetWorldObject(world);
    }

    public LevelObject2 GetLevelObject(int level)
    {
        return this.WorldMap.GetLevelObject(level);
    }

    public GateObject2 GetGateObject(int level)
    {
        return this.WorldMap.GetGateObject(level);
    }

    // =================================================================================
    // ブロッキングシーケンスを1つずつ順番に実行する機構

    private readonly Queue<IEnumerator> blockingSequences_ = new Queue<IEnumerator>();

    /// <summary>
    /// Public so that other code can add items. DoWatchUnlockableGate uses it after Start has
    /// returned.
    /// </summary>
    public void EnqueueBlockingSequence (IEnumerator command)
    {
        blockingSequences_.Enqueue(command);
    }

    /// <summary>
    /// Never ends. Items added while another is running are picked up by the inner loop, and an
    /// empty queue is polled once per frame.
    /// </summary>
    private IEnumerator ProcessBlockingSequences ()
    {
        while (true)
        {
            while (blockingSequences_.Count > 0)
            {
                var sequence = blockingSequences_.Dequeue();

                // 開いているポップアップが全部消えるまで待つ。
                if (PopupSystem.Default.IsOpenPopupExists())
                {
                    yield return PopupSystem.Default.WaitForPopups();
                }

                // Waits for the item to finish completely before the next one is dequeued, so
                // items never overlap.
                yield return StartCoroutine(ExecuteBlockingSequence(sequence));
            }

            yield return null;
        }
    }

    private IEnumerator ExecuteBlockingSequence(IEnumerator command)
    {
        // 演出の実行中は画面をタップ等できなくする。
        // （開いたポップアップが次のポップアップを暗黙に閉じる現象を防ぐ）
        var blockCoroutine = StartCoroutine(BlockForegroundInput());
        yield return null; // 入力不可の状態を一フレーム待って確定させておく

        yield return StartCoroutine(command);
        // After stopping the blocker, input is forced back on. Otherwise the blocker's last
        // setting, disabled when no popup was open, would stay in place.
        blockCoroutine.StopCoroutineSafely(this);
        SingletonBehaviour<EvledorInputManager>.instance.SetEnabled(true);
    }

    private IEnumerator BlockForegroundInput ()
    {
        while (true)
        {
            bool popupExists = PopupSystem.Default.IsOpenPopupExists();
            // Input stays enabled only while a popup is open, so the popup can be tapped while the
            // map beneath it cannot.
            SingletonBehaviour<EvledorInputManager>.instance.SetEnabled(popupExists);
            yield return null;
        }
    }

    // =========================================================================

    /// <summary>
    /// 指定したレベルの扉を開く。
    /// </summary>
    /// <param name="level">レベル</param>
    public void Open(int level)
    {
        LevelObject2 levObj = GetLevelObject(level);
        GateObject2 gateObj = GetGateObject(level);

        // ゲートが無い場合や、まだ解除していないゲートの場合、レベルオブジェクト側の開きアニメーションを再生
        if (gateObj == null || gateObj.State.progress != GateProgress.OPENED)
        {
            levObj.Open();
            return;
        }

        // Only a gate whose progress is OPENED plays its own open animation.
        gateObj.Open();
    }

    // =========================================================================

    private IEnumerator DoWatchUnlockableGate ()
    {
        int stayLevel = this.gameService_.GetStayLevel();
        // The state object is fetched once. Its IsUnlocked is read again each frame after
        // UpdateGateLockers.
        PlayerGateState gateState = this.gameService_.GetGateState(LevelId.WorldLevel(stayLevel));

        while (true)
        {
            this.gameService_.UpdateGateLockers();

            // ゲーム画面から戻ってきた直後など、他のシーンシークエンスからのポップアップが開いていたら
            // ゲート解除の演出は次のフレーム以降に延期するように
            if (PopupSystem.Default.IsOpenPopupExists())
            {
                yield return null;
                continue;
            }

            if (gateState.IsUnlocked)
            {
                // Queues the unlock presentation once and ends the watcher.
                EnqueueBlockingSequence(DoPlayUnlockingGate(stayLevel));
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Plays fanfare, waits until the message popup is dismissed, scrolls to the gate, plays its
    /// open action and moves the pin. It then opens the game start popup without waiting for it.
    /// </summary>
    private IEnumerator DoPlayUnlockingGate(int level)
    {
        GateObject2 prevGateObj = GetGateObject(level);

        SoundPlayer.Play("Fanfare");
        SoundPlayer.Play("Claps");

        yield return Popup<MessagePopup, MessagePopupProp>.Create()
            .AsPositive()
            .SetMessage(Locale.Text("etc.area_unlock_complete"))
            .OpenAndWait();

        yield return Scroller.ScrollCenterTo(prevGateObj.transform.position);
        yield return prevGateObj.PlayOpenAction();

        yield return playerPin.PlayGoNextLevel(level);

        Popup<GameStartPopup, GameStartPopupProp>
            .Create()
            .SetLevelId(LevelId.WorldLevel(level))
            .Open()
            ;
    }
}
