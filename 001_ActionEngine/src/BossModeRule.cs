/*
 * Runs a boss stage in which the player and the boss each start with MAX_HEALTH points. Touching a
 * map's gold checkpoint costs the boss a point, and letting the map timer reach zero costs the
 * player a point. OnInitialize spawns and paints the boss, creates the counters, subscribes to
 * checkpoint and rotation events and places the boss beside the tracked bounds. Each hit or
 * timeout sets switchingPhase_ and moves to the next map through SwitchPhase, whose completion
 * callback clears the flag; a health reaching zero plays the die or game-over cinematic instead.
 * Maps lost on timeout are kept in availableMaps_, saved with the state and appended again when
 * the player revives.
 */
using UnityEngine;
using DG.Tweening;
using ActionEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The class is registered through GameContext.Listen for both interfaces, so checkpoint touches
/// reach OnCheckpointTouched; the three rotation callbacks at the end are empty.
/// </summary>
public sealed class BossModeRule : PlayModeRuleBase, ICheckpointEvent, IRotationEvent {
    // 체력
    public const int MAX_HEALTH = 3;
    
    // 외부에서 설정해야 할 변수들
    [SerializeField]
    GameObject focusTarget; // 카메라가 추척하는 대상

    // 멤버 변수
    Boss boss_;
    /// <summary>
    /// Half of the larger horizontal side of the boss TrackingBox plus 0.5, e.g. size (4,6,2) gives
    /// half (2,3,1) and max(2,1)+0.5 = 2.5. ActivateBoss uses it to push the boss outside the
    /// bounds minimum, and the hit cinematics use it to lift the target point.
    /// </summary>
    float bossBoundSize_;
    /// <summary>
    /// Half the TrackingBox height (3 in the example above); added on top of the lifted boss
    /// position to get the head point the character jumps to.
    /// </summary>
    float bossHalfHeight_;
    
    /// <summary>
    /// Kept so OnUninitialize can destroy what was painted on the boss.
    /// </summary>
    PlatformPainter painter_;

    BossScoreActionCounter bossScoreCounter_;
    BossTimeActionCounter bossTimeCounter_;
    OverallScoreActionCounter overallScoreCounter_;

    /// <summary>
    /// Names of maps lost to a timeout; RevivePlayer shuffles, reloads and appends them, then
    /// empties the list.
    /// </summary>
    readonly List<string> availableMaps_ = new List<string>();

    /// <summary>
    /// Lets only one hit, timeout or revive run a phase switch at a time. SwitchPhase's onComplete
    /// clears it, so it stays set after a win, a loss or a missing next map, and later triggers are
    /// ignored.
    /// </summary>
    bool switchingPhase_;

    // -------------------------------------------------------------------------
    // Mode rule callbacks
    // -------------------------------------------------------------------------

    public override PlayMode GetModeEnum() {
        return PlayMode.BOSS_MODE;
    }

    /// <summary>
    /// Order matters: the boss must exist before ActivateBoss at the end reads bossBoundSize_, and
    /// the counters must exist before OnTimeUpdate and the event handlers can run.
    /// </summary>
    public override void OnInitialize() {
        base.OnInitialize();

        Character.GirlVisibility = true;

        // setup boss
        var boss_object = ObjectPool.Default.GetObjectForType("Boss", false, true);
        boss_ = boss_object.GetComponent<Boss>();
        boss_.SetupModel(GameContext.LevelParameters.world);
        // TrackingBox.size is a full extent, so it is halved here before computing the bound and
        // the half height.
        var boss_size = boss_object.GetComponent<TrackingBox>().size * 0.5f;
        bossBoundSize_ = Mathf.Max(boss_size.x, boss_size.z) + 0.5f;
        bossHalfHeight_ = boss_size.y;

        // paint boss
        var boss_platform_object_list = new List<PlatformObject>();
        // The true argument also collects inactive children, so hidden parts of the boss are
        // painted too.
        boss_object.GetComponentsInChildren(true, boss_platform_object_list);

        var painter_options = new PlatformPainterOptions {
            world = GameContext.LevelParameters.world
        };

        painter_ = PlatformPainterBuilder
            .Default()
            .Build();
        // The world option is set before the objects and before Paint, so the boss is painted in
        // the current world's style.
        painter_.SetOptions(painter_options);
        painter_.SetObjects(boss_platform_object_list);
        painter_.Paint();

        // Counters
        bossScoreCounter_ = GameContext.FindOrCreateActionCounter<BossScoreActionCounter>();
        bossTimeCounter_ = GameContext.FindOrCreateActionCounter<BossTimeActionCounter>();
        overallScoreCounter_ = GameContext.FindOrCreateActionCounter<OverallScoreActionCounter>();

        // Init Counters
        bossScoreCounter_.AddBossHealth(MAX_HEALTH);
        bossScoreCounter_.AddPlayerHealth(MAX_HEALTH);

        // The countdown starts from the active map's limit. OnTimeUpdate is removed in OnGameEnd
        // and registered again in OnGameRevive.
        bossTimeCounter_.Reset(ActiveMap.limitData.secondsLimit);
        bossTimeCounter_.Listen(0, OnTimeUpdate);

        // Show Statuses
        StatusGroup.Instance.Activate<ScoreStatus>();
        StatusGroup.Instance.Activate<BossStatus>();
        
        // listen events
        GameContext.Listen<ICheckpointEvent>(this);
        GameContext.Listen<IRotationEvent>(this);

        // checkpoint
        CheckpointFlatObject.Current.Activate();

        // hint button
        FindObjectOfType<HintButton>().gameObject.SetActive(false);

        // active map data
        ActivateCheckpoint(ActiveMap);

        // No tween at start: the boss is placed at once and the camera size is refreshed in
        // OnBossMoved.
        ActivateBoss(false);
    }

    public override bool IsCheckpointRestartable() {
        return false;
    }

    /// <summary>
    /// States of any other type are ignored. Saved map names are appended, not assigned, so names
    /// already in availableMaps_ stay.
    /// </summary>
    protected override void OnRestoreExtraState(PlayModeExtraStateBase state) {
        var base_state = state as BossModeState;
        if (base_state == null) return;

        bossScoreCounter_.Reset(base_state.bossHealth, base_state.playerHealth);

        if (base_state.availableMaps != null) {
            availableMaps_.AddRange(base_state.availableMaps);
        }

    }

    /// <summary>
    /// Health is read from the counter rather than cached, so the values written are the ones
    /// current when saving.
    /// </summary>
    protected override PlayModeExtraStateBase OnSaveExtraState() {
        var state = new BossModeState {
            bossHealth = bossScoreCounter_.BossHealth,
            playerHealth = bossScoreCounter_.PlayerHealth,
            availableMaps = availableMaps_
        };
        
        return state;
    }


    /// <summary>
    /// Each map adds its weighted cookie, rotation, step and time values, with big cookies counted
    /// twice. In hard mode the best path replaces the big-cookie-only path, and maps without
    /// PathData add nothing but still count in the divisor. The sum is averaged per map and
    /// tripled, e.g. two maps worth 20 and 40 give 30, then 90.
    /// </summary>
    protected override float ComputeBestPathTotalScore(bool isHardMode) {
        var maps = GameContext.MapSystem.Maps;
        var score = 0.0f;

        for (int i = 0; i < maps.Count; ++i) {
            var path = maps[i].MapPackage.pathFile.BigCookieOnlyPathInfo;
            if (isHardMode) {
                var pathData = maps[i].PathData;
                // A skipped map still counts in maps.Count, so it lowers the average.
                if (pathData == null) continue;

                path = pathData.BestPathInfo;
            }

            score += CookieScore * path.bigCookieCount * 2;
            score += CookieScore * path.smallCookieCount;
            score += RotationScore * path.bestRotation;
            score += StepScore * path.bestStep;
            score += TimeScore * path.bestTime;
        }

        // 각 스테이지 점수 평준화(보스 스테이지는 여러 스테이지 연결 가능)
        score = score / maps.Count;

        // 100점을 만점으로 만들기 위함...
        score *= 3;

        return score;
    }

    /// <summary>
    /// Only the rotation, step and time terms are summed. The result is negated, averaged and
    /// tripled, e.g. sums of 10 and 20 give -15, then -45.
    /// </summary>
    protected override float ComputeBestPathTotalCost(bool isHardMode) {
        var maps = GameContext.MapSystem.Maps;
        var cost = 0.0f;

        for (int i = 0; i < maps.Count; ++i) {
            var path = maps[i].MapPackage.pathFile.BigCookieOnlyPathInfo;
            if (isHardMode) {
                var pathData = maps[i].PathData;
                if (pathData == null) continue;

                path = pathData.BestPathInfo;
            }

            cost += RotationScore * path.bestRotation;
            cost += StepScore * path.bestStep;
            cost += TimeScore * path.bestTime;
        }

        cost = -cost / maps.Count;

        // 100점을 만점으로 만들기 위함...
        cost *= 3;

        return cost;
    }

    public override void OnUninitialize() {
        base.OnUninitialize();

        // Frees what the painter built during OnInitialize.
        painter_.Destroy();
    }

    // -------------------------------------------------------------------------

    void OnGameEnd() {
        // Freezes play time and removes the timeout callback, so a finished game can no longer
        // trigger OnBossAttack.
        GameContext.PausePlayTime();

        bossTimeCounter_.Unlisten(0, OnTimeUpdate);
    }

    void OnGameRevive() {
        // Undoes OnGameEnd so the timer counts down again and can trigger attacks.
        GameContext.ResumePlayTime();

        bossTimeCounter_.Listen(0, OnTimeUpdate);
    }

    void OnTimeUpdate() {
        var remaining_time = bossTimeCounter_.RemainingTime;
        // Any positive remaining time is ignored; only zero or below counts as a timeout.
        if (remaining_time > 0) return;

        OnBossAttack();
    }

    /// <summary>
    /// Runs on a timeout: the player loses a point, a fifth of bestWayTotalScore is subtracted, and
    /// the current map is stored for a later revive. Then either the game-over sequence starts, or
    /// the boss attack cinematic plays and the phase moves on unsuccessfully after a 4.5 second
    /// wait.
    /// </summary>
    void OnBossAttack() {
        if (switchingPhase_) return;
        switchingPhase_ = true;

        // Health is lowered before the check below, so a player at 1 reaches 0 and loses.
        bossScoreCounter_.AddPlayerHealth(-1);
        // set the score penalty
        overallScoreCounter_.AddScore(-ScoreData.bestWayTotalScore / 5.0f);

        // Handlers are notified before the cinematic starts, while the timed-out map is still
        // active.
        GameContext.Emit<IGameTimeoutEvent>(handler => handler.OnGameTimeout());
        
        // failed, so add current map to resurrect list
        availableMaps_.Add(GameContext.ActiveMap.name);

        // When the action calls the splash, it hides the current checkpoint object, since the
        // player failed to reach it.
        ActionConverter splash = WhiteBoard.instance.makeSplashAction(
            () => {
                CheckpointFlatObject.Current.gameObject.SetActive(false);
            },
            null,
            0.1f,
            0.05f);

        // Hit pose tilts the view 30 degrees about z toward the facing side, e.g. dir 1 and euler
        // (0,0,0) give (0,0,30). The normal pose is captured now so "end" can restore it.
        float dir = this.Character.FlipDirection;
        Vector3 chr_hit_rot = this.Character.ViewParent.eulerAngles + Vector3.forward * 30 * dir;
        Vector3 chr_nrm_rot = this.Character.ViewParent.eulerAngles;
        
        if (bossScoreCounter_.PlayerHealth <= 0) {
            OnPlayerLose();
        } else {
            // SwitchPhase runs this callback only after the character is grounded, then waits 4.5
            // seconds before changing the map.
            SwitchPhase(() => {
                ActionConverter.load(
                    ActionManager.instance.GetJson("action_boss_tree_attack"),
                    new Dictionary<string, object> {
                        {"start", (System.Action)(() => {
                            // The camera target is set to the centre of the boss TrackingBox, not
                            // its pivot.
                            focusTarget.transform.position = boss_.transform.position + boss_.GetComponent<TrackingBox>().origin;
                            StatusGroup.Instance.Hide();
                            CharacterControlDisplay.Instance.Hide();
                        })},
                        {"self", boss_.Animator.gameObject},
                        {"$chr", Character.ViewParent.gameObject},
                        {"$chr_pos", Character.Position},
                        {"$chr_hit_rot", chr_hit_rot},
                        {"$sky_color", SkySystem.instance.skyColor.gameObject},
                        {"$focus_target", focusTarget},
                        {"$normal_prj_size", ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType()},
                        {"$animator", boss_.Animator}, // animator specified explicitly
                        {"splash", splash},
                        {"end", (System.Action)(() => {
                            Character.ViewParent.eulerAngles = chr_nrm_rot;
                            // The character may be on a different side of the boss after the hit,
                            // so the boss is turned again for the current view.
                            SetBossRotation(GameContext.ViewType);
                            StatusGroup.Instance.Show();
                            CharacterControlDisplay.Instance.Show();
                        })}
                    }).Play();
            }, 4.5f, false, delegate {
                // Runs once the new phase is active, so the next timeout or checkpoint is accepted
                // again.
                switchingPhase_ = false;
            });
        }
    }

    public override void OnGameStart() {
        EnsurePlayBGM("Boss");
        // Reads the view from GameScene.instance, not GameContext, to face the boss for the
        // starting view.
        SetBossRotation(GameScene.instance.ViewType);
    }

    void EnsurePlayBGM(string bgmName) {
        // Restarting the same track is skipped, so calling this again after the intro or a skip
        // does not cut the music.
        if (BGMPlayer.instance.PlayingBGMName == bgmName) return;
        
        BGMPlayer.instance.Play(bgmName, -1, true);
    }

    public override string GetDefaultBGM() {
        // No default track; OnGameStart starts the boss music through EnsurePlayBGM.
        return null;
    }

    public void OnViewTypeChanged(ViewType viewType, bool changed) {
        // Calls that report no actual view change leave the boss as it is.
        if (!changed) return;
        SetBossRotation(viewType);
    }
    
    /// <summary>
    /// Plays the boss entrance. The "start" callback takes a movement lock and starts the warning
    /// sound; onEnd releases the lock and sets finished. onEnd therefore relies on "start" having
    /// run first, since lockInst is null until then.
    /// </summary>
    public override IEnumerator DoPlayIntro() {
        bool finished = false;
        LockInstance lockInst = null;
        var onEnd = new System.Action(
            () => {
                lockInst.Release();
                finished = true;
            });
        ActionConverter action = null;
        ISoundSource warning_src = null;

        // Skipping can cut the action anywhere, so every change the intro may have made is undone
        // here before onEnd runs.
        var onSkip = new System.Action(
            () => {
                // Stop warning sound
                if (warning_src != null) warning_src.Stop();
                
                // Stop timer
                action.Kill();
                
                // Recover boss models state
                boss_.Animator.gameObject.SetActive(true);

                // Recover view camera state
                ViewCameraFocus.instance.isCenterFocusing = false;
                // Clears the focus targets set by the intro so the camera returns to its normal
                // framing.
                ViewCameraFocus.instance.ClearFocusTargets();
                // Resets the zoom to the normal size for the current view.
                ViewCamera.instance.projectionSize = ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType();

                // Hide message
                InGameDescText.Instance.Hide();
                
                // The BGM was stopped in "start", so it is started again here.
                EnsurePlayBGM("Boss");

                onEnd();
            });

        // action is assigned before Play so onSkip can Kill it.
        action = ActionConverter.load(
            ActionManager.instance.GetJson("action_boss_tree_appear"),
            new Dictionary<string, object> {
                {"self", boss_.Animator.gameObject},
                {"$boss_name", Locale.Text("boss.world_" + GameContext.LevelParameters.world + "_name")},
                {"skip_effect_action", BossWarning.Instance.makeSkipEffectAction(false)},
                {"$focus_target", focusTarget},
                {"$old_prj_size", ViewCamera.instance.projectionSize},
                {"$animator", boss_.Animator}, // animator specified explicitly
                {"start", (System.Action)(() => {
                    focusTarget.transform.position = boss_.transform.position + boss_.GetComponent<TrackingBox>().origin;
                    // Blocks character movement until onEnd releases the lock.
                    lockInst = Character.MakeUnmovable();
                    
                    BGMPlayer.instance.Stop();
                    
                    warning_src = SoundPlayer.PlayAndGetSource("Warning", -1);
                })},
                {"stopWarning", (System.Action)(() => {
                    // Called by the action to stop the warning early; onSkip also stops it in case
                    // this never ran.
                    warning_src.Stop();
                })},
                {"end", onEnd},
                {"onSkip", onSkip}
            });
        
        action.Play();

        // Control is handed to Co.WaitFor with a condition that turns false once onEnd sets
        // finished.
        yield return Co.WaitFor(() => !finished);
    }

    /// <summary>
    /// The view is read again when the cinematic starts, so the boss is turned at the end for the
    /// view in effect at that moment.
    /// </summary>
    void _PlayAttackAction() {
        var viewType = GameScene.instance.ViewType;

        _PlayAttackDefeatAction_content(
            "action_boss_tree_hit",
            () => {
                viewType = GameScene.instance.ViewType;
                focusTarget.transform.position = boss_.transform.position + boss_.GetComponent<TrackingBox>().origin;
                StatusGroup.Instance.Hide();
                CharacterControlDisplay.Instance.Hide();
            },
            () => {
                // Undoes the MakeOverlay done when the hit cinematic is set up.
                Character.RestoreOverlay();
                SetBossRotation(viewType);
                StatusGroup.Instance.Show();
                CharacterControlDisplay.Instance.Show();
            });
    }

    /// <summary>
    /// The phase and game timer end before the die cinematic, and the success result is reported
    /// only in its end callback.
    /// </summary>
    void OnPlayerWin() {
        _PlayAttackDefeatAction_content(
            "action_boss_tree_die",
            () => {
                GameContext.FinishPhase(true);
                // Stops the timer callback so a timeout cannot fire during the cinematic.
                OnGameEnd();
                
                focusTarget.transform.position = boss_.transform.position + boss_.GetComponent<TrackingBox>().origin;
                StatusGroup.Instance.Hide();
                CharacterControlDisplay.Instance.Hide();
            },
            () => {
                Character.RestoreOverlay();
                GameContext.FinishGameAsSuccess();
            });
    }

    void OnPlayerLose() {
        // Wrapped so drag and character control stay locked while the game-over sequence plays.
        StartDirectionCoroutine(_PlayGameOver());
    }

    /// <summary>
    /// Captures the view and poses first, ends the phase as failed and stops the timer, waits until
    /// the character lands, then plays the attack with the boss facing straight at the view (alpha
    /// 0). Its end callback opens the game-over popup.
    /// </summary>
    IEnumerator _PlayGameOver() {
        var viewType = GameScene.instance.ViewType;

        var splash =
            WhiteBoard.instance.makeSplashAction(() => {
                CheckpointFlatObject.Current.gameObject.SetActive(false);
            }, null, 0.1f, 0.05f);

        float dir = this.Character.FlipDirection;
        Vector3 chr_hit_rot = Character.ViewParent.eulerAngles + Vector3.forward * 30 * dir;
        Vector3 chr_nrm_rot = Character.ViewParent.eulerAngles;

        GameContext.FinishPhase(false);
        OnGameEnd();
        yield return StartCoroutine(
            WaitForCharacterGrounded());

        ActionConverter.load(
            ActionManager.instance.GetJson("action_boss_tree_attack"),
            new Dictionary<string, object> {
                {"start", (System.Action)(() => {
                    focusTarget.transform.position = boss_.transform.position + boss_.GetComponent<TrackingBox>().origin;
                    StatusGroup.Instance.Hide();
                    CharacterControlDisplay.Instance.Hide();
                })},
                {"self", boss_.Animator.gameObject},
                {"$chr", Character.ViewParent.gameObject},
                {"$chr_pos", Character.Position},
                {"$chr_hit_rot", chr_hit_rot},
                {"$sky_color", SkySystem.instance.skyColor.gameObject},
                {"$focus_target", focusTarget},
                {"$normal_prj_size", ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType()},
                {"$animator", boss_.Animator}, // animator specified explicitly
                {"$rot", ComputeBossRotation(viewType, 0)},
                {"splash", splash},
                {"end", (System.Action)(() => {
                    Character.ViewParent.eulerAngles = chr_nrm_rot;
                    StatusGroup.Instance.Show();
                    CharacterControlDisplay.Instance.Show();
                    ShowGameOver();
                })},
            }).Play();
    }

    /// <summary>
    /// Shared setup for the hit and die cinematics. Given boss head (0,8,0) and character (10,2,4),
    /// the jump point is the midpoint (5,5,2) with y raised to max(8,2)+5 = 13; in a FRONT view
    /// both z values become 4, so the jump stays in the view plane.
    /// </summary>
    void _PlayAttackDefeatAction_content(string action_name, System.Action on_start, System.Action on_end) {

        var splash = WhiteBoard.instance.makeSplashAction(null, null, 0.1f, 0.05f);
        
        // compute parameters
        var boss_pos = boss_.transform.position + Vector3.up * bossBoundSize_;

        var current_cp = CheckpointFlatObject.Current;
        var viewType = GameScene.instance.ViewType;      

        // The current checkpoint plays its attack aimed at the raised boss position.
        current_cp.PlayAttackAction(boss_pos, null);

        // set character to be bigger than normal
        Character.MakeOverlay();

        var char_view_normal_scale = Character.View.localScale;
        // The "bigger" scale is five times the normal one; both are passed so the action can grow
        // and shrink the character.
        var char_view_bigger_scale = Character.View.localScale * 5f;

        var boss_head_pos = boss_pos + Vector3.up * bossHalfHeight_;

        var char_viewparent_pos = Character.ViewParent.position;
        var jump_pos = (boss_head_pos + char_viewparent_pos) / 2;
        // The arc peak sits 5 units above the higher of the two points; "$jump_pos_y_ret" is 3
        // below it.
        jump_pos.y = Mathf.Max(boss_head_pos.y, char_viewparent_pos.y) + 5f;
        // same z cordinate if one is in the FRONT/BACK view
        switch (viewType) {
            // In front and back views depth is z, so it is copied from the character; in side
            // views depth is x.
            case ViewType.FRONT:
            case ViewType.BACK:
                boss_head_pos.z = char_viewparent_pos.z;
                jump_pos.z = char_viewparent_pos.z;
                break;
            case ViewType.RIGHT:
            case ViewType.LEFT:
                boss_head_pos.x = char_viewparent_pos.x;
                jump_pos.x = char_viewparent_pos.x;
                break;
        }

        var boss_head_pos_viewfixed = WorldPositionUtil.GetViewPos(boss_.transform.position, viewType);
        var boss_head_view_fixed_x = boss_head_pos_viewfixed.x;
        var chr_pos_viewfixed = WorldPositionUtil.GetViewPos(Character.WorldPosition, viewType);
        // +1 when the boss is right of the character in view space, otherwise -1 (equal x gives
        // +1). seeBoss flips toward that side and notSeeBoss away from it.
        var char_boss_dir = boss_head_view_fixed_x - chr_pos_viewfixed.x < 0 ? -1.0f : 1.0f;

        // disable viewparent pulling for distance
        Character.enableViewParentPulling = false;

        ActionConverter.load(
            ActionManager.instance.GetJson(action_name),
            new Dictionary<string, object> {
                {"start", on_start},
                {"self", boss_.Animator.gameObject}, // boss animator
                {"splash", splash}, // text object
                {"$boss", boss_.gameObject},
                {"$char_view", Character.View.gameObject},
                {"$char_viewparent", Character.ViewParent.gameObject},
                {"$boss_head_pos_x", boss_head_pos.x},
                {"$boss_head_pos_y", boss_head_pos.y},
                {"$boss_head_pos_z", boss_head_pos.z},
                {"$char_viewparent_pos_x", char_viewparent_pos.x},
                {"$char_viewparent_pos_y", char_viewparent_pos.y},
                {"$char_viewparent_pos_z", char_viewparent_pos.z},
                {"$jump_pos_x", jump_pos.x},
                {"$jump_pos_y", jump_pos.y},
                {"$jump_pos_z", jump_pos.z},
                {"$jump_pos_y_ret", jump_pos.y - 3.0f},
                {"$char_view_normal_scale", char_view_normal_scale},
                {"$char_view_bigger_scale", char_view_bigger_scale},
                {"$boss_pos", boss_pos},
                {"$focus_target", focusTarget},
                {"$normal_prj_size", ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType()},
                {"$animator", boss_.Animator}, // animator specified explicitly
                {"seeBoss", (System.Action)(() => Character.FlipCharacterBy(char_boss_dir))}, // make character focus the boss
                {"notSeeBoss", (System.Action)(() => Character.FlipCharacterBy(-char_boss_dir))}, // make character turn away from the boss
                {"changePhase", (System.Action)(() => {
                    // Puts the view back on the character and turns pulling on again, which was
                    // disabled above.
                    Character.ViewParent.localPosition = Vector3.zero;
                    Character.enableViewParentPulling = true;
                })}, // back
                {"end", on_end},
            }).Play();
    }


    public void OnCheckpointTouched(CheckpointFlatObject checkpoint) {
        // Handled in a coroutine because it waits until the character can step.
        StartCoroutine(RunCheckpointAction());
    }

    IEnumerator RunCheckpointAction() {
        // The flag is checked only after the wait, so a touch during another switch is dropped.
        while (!Character.IsSteppable) {
            yield return null;
        }

        if (switchingPhase_) yield break;
        switchingPhase_ = true;

        bossScoreCounter_.AddBossHealth(-1);

        WhiteBoard.instance.makeSplashAction(null, null, 0.1f, 0.05f);

        // At zero the boss dies; otherwise the hit cinematic plays and the phase moves on
        // successfully after a 6 second wait.
        if (bossScoreCounter_.BossHealth <= 0) {
            OnPlayerWin();
        } else {
            SwitchPhase(
            () => {
                _PlayAttackAction();
            }, 6.0f, true, delegate {
                    switchingPhase_ = false;
                });
        }
    }

    /// <summary>
    /// Shows a spinner, loads every stored map in shuffled order, generates small cookies on them
    /// and appends the built maps to the map system. It then empties the list, gives the player one
    /// point back, runs a zero-wait unsuccessful phase switch and restarts the timer.
    /// </summary>
    void RevivePlayer() {
        var spinner = Popup<Spinner, DefaultPopupProp>.Create()
            .Open();
        
        // Shuffle available maps
        availableMaps_.Shuffle();

        // connect to ActiveMap: hard to express with MapSystem.AppendPackageAtBack
        var manipulation = new MapManipulation();

        for (int i = 0; i < availableMaps_.Count; ++i) {
            var uri = MapPackageUri.CreateDefault(availableMaps_[i]);
            var map_package = MapPackageLoader.LoadFromResource(uri);
            manipulation.AddMaps(new[] { map_package });
        }

        manipulation.GenerateSmallCookies();
        
        GameContext.MapSystem.AddMaps(manipulation.Build());

        availableMaps_.Clear();

        spinner.Dismiss();

        // Set before switching, so timeouts and checkpoints are ignored until onComplete clears
        // it.
        switchingPhase_ = true;
        bossScoreCounter_.AddPlayerHealth(+1);
        SwitchPhase(
            () => {}, 0.0f, false, () => switchingPhase_ = false);

        OnGameRevive();
    }

    void SwitchPhase(System.Action preSwitchPhase, float pre_switch_wait, bool isSuccess, System.Action onComplete) {
        // Runs inside the direction wrapper, so drag and character control are locked for the
        // whole switch.
        StartDirectionCoroutine(_SwitchPhase(preSwitchPhase, pre_switch_wait, isSuccess, onComplete));
    }

    /// <summary>
    /// With no next map the game is lost and onComplete never runs. Otherwise it ends the phase,
    /// resets the timer to the next map's limit and pauses time. After the character lands it runs
    /// the caller's step, activates the next checkpoint and waits. Finally it plays the change
    /// animation, advances the phase, resumes time, moves the boss and calls onComplete.
    /// </summary>
    IEnumerator _SwitchPhase(System.Action preSwitchPhase, float pre_switch_wait, bool isSuccess, System.Action onComplete) {
        var nextMap = GameContext.ActiveMap.Next;

        if (nextMap == null) {
            OnPlayerLose();
            yield break;
        }

        GameContext.FinishPhase(isSuccess);

        // reset boss time counter
        bossTimeCounter_.Reset(nextMap.limitData.secondsLimit);

        GameContext.PausePlayTime();
        
        yield return StartCoroutine(
            WaitForCharacterGrounded());
        
        preSwitchPhase();

        // The next map's checkpoint is activated before the phase advances, so it is live when the
        // player arrives.
        ActivateCheckpoint(ActiveMap.Next);
      
        // wait
        yield return new WaitForSeconds(pre_switch_wait);

        // change phase animation
        Character.SetAnimState<CharacterChangePhaseAnimState>();

        // switch the phase
        yield return GameContext.NextPhase(Character.Position);

        GameContext.ResumePlayTime();
        
        // The tracked bounds change with the new map, so the boss is moved to the new corner with
        // a tween.
        ActivateBoss(true);

        onComplete();
    }

    void ShowGameOver() {
        // The continue count is passed as retryCount. Buying revives through RevivePlayer,
        // cancelling fails the game, and the custom retry restarts from the startpoint.
        var continueCount = IncreaseAndGetContinueCount();

        GameOverPopupHelper.Show(
            refillId: "boss",
            retryCount: continueCount,
            onBuyComplete: RevivePlayer,
            onCancel: () => GameContext.FinishGameAsFailure(),
            customRetry: () => GameContext.RetryFromStartpoint());
    }
    
    /// <summary>
    /// An active drag is ended at the current view's angle, then this waits until the rotation
    /// controller stops rotating.
    /// </summary>
    IEnumerator CancelDraggingAndFinishRotation() {
        // if dragging, make it canceled and trigger finishing the rotation
        if (GameContext.DragController.IsDragging) {
            var oldAngle = ViewTypeUtil.GetAngleFrom(GameContext.ViewType);
            GameContext.DragController.EndDrag(oldAngle);
        }

        // wait until finishing rotating
        while (GameContext.RotationController.IsRotating) {
            yield return null;
        }
    }

    IEnumerator WaitForCharacterGrounded() {
        // Wait for one frame, because the result of the IsXXX method may persist for one frame
        yield return null;

        // Standing on a fan counts as landed, so the loop also ends there.
        while (!Character.IsActorOnFan && !Character.IsActorGrounded) {
            yield return null;
        }
    }

    void StartDirectionCoroutine(IEnumerator enumerator) {
        StartCoroutine(_StartDirectionCoroutine(enumerator));
    }

    /// <summary>
    /// Acquires the drag and control locks, finishes any rotation, stops the character, then runs
    /// the given coroutine. The locks are released only after that coroutine completes.
    /// </summary>
    IEnumerator _StartDirectionCoroutine(IEnumerator enumerator) {
        var dragLock = GameContext.DragController.ControlLock.Acquire();
        var controlLock = Character.MakeMoveAndRotateUncontrollable();

        yield return StartCoroutine(
            CancelDraggingAndFinishRotation());

        Character.Stop();

        yield return StartCoroutine(enumerator);

        dragLock.Release();
        controlLock.Release();
    }

    void ActivateCheckpoint(Map map) {
        // Null is ignored, which covers ActiveMap.Next on the last map.
        if (map == null) return;

        CheckpointFlatObject cp = map.Checkpoint;
        cp.SetButterflyColor(Butterfly.ResourceType.GOLD);
        cp.Activate();
    }

    /// <summary>
    /// The boss is placed at the bounds minimum, pushed out by bossBoundSize_ on x and z, e.g. min
    /// (-5,0,-3) with bound 2.5 gives (-7.5,0,-5.5). With tween it moves over 0.5 seconds before
    /// OnBossMoved runs.
    /// </summary>
    void ActivateBoss(bool tween) {
        // place boss on a place
        var boundsTracker = GameContext.BoundsTracker;
        var boundsMin = boundsTracker.Min;
        var bossLevitatingPos = new Vector3(boundsMin.x - bossBoundSize_, boundsMin.y, boundsMin.z - bossBoundSize_);

        if (tween) {
            boss_.transform.DOMove(bossLevitatingPos, 0.5f)
                .OnComplete(OnBossMoved);
        } else {
            boss_.transform.position = bossLevitatingPos;
            OnBossMoved();
        }
    }

    void OnBossMoved() {
        var boundsTracker = GameContext.BoundsTracker;
        // The boss box joins the tracked bounds and the camera size is recomputed, so the boss
        // stays in frame.
        boundsTracker.AddTrackingBox(boss_.GetComponent<TrackingBox>());
        boundsTracker.Rebuild();
        ViewCamera.instance.RefreshNormalProjectionSize();
        ViewCamera.instance.SwitchProjectionSize(ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType(),
            0.5f, true, Ease.OutBack);
    }

    /// <summary>
    /// Targets the view's base angle plus 180 plus alpha about y, and flips alpha's sign depending
    /// on which side of the boss the character stands in that view. The change is wrapped into
    /// -180..180 so the turn takes the short way, e.g. target 350 with current 10 gives delta 340,
    /// then -20, so the result y is -10.
    /// </summary>
    public Vector3 ComputeBossRotation(ViewType viewType, float alpha) {
        var char_pos = Character.transform.position;
        var boss_pos = boss_.transform.position;

        // && binds tighter than ||, so each line is one view-and-side case.
        if (viewType == ViewType.FRONT && char_pos.x > boss_pos.x ||
            viewType == ViewType.BACK && char_pos.x < boss_pos.x ||
            viewType == ViewType.LEFT && char_pos.z > boss_pos.z ||
            viewType == ViewType.RIGHT && char_pos.z < boss_pos.z) {
            alpha = -alpha;
        }

        var boss_rot_angle = ViewTypeUtil.GetQAngleFrom(viewType).eulerAngles + Vector3.up * (180 + alpha);
        float delta = boss_rot_angle.y - boss_.Animator.transform.rotation.eulerAngles.y;

        // normalize
        delta -= 360 * Mathf.Floor(delta / 360);
        if (delta > 180)
            delta -= 360;
        else if (delta < -180)
            delta += 360;

        boss_rot_angle.y = boss_.Animator.transform.rotation.eulerAngles.y + delta;

        return boss_rot_angle;
    }
    
    /// <summary>
    /// Turns the boss 30 degrees off the view axis, sign chosen by ComputeBossRotation.
    /// </summary>
    void SetBossRotation(ViewType viewType) {
        // NOTE: we may not necessarily place boss on its sight
        _rotateBoss(ComputeBossRotation(viewType, 30.0f));
    }

    void _rotateBoss(Vector3 angle) {
        // Turning is played as an action, so it is animated rather than set directly.
        ActionConverter.load(
            ActionManager.instance.GetJson("action_boss_tree_rotate"),
            new Dictionary<string, object> {
                {"self", boss_.Animator.gameObject}, // Animator
                {"$animator", boss_.Animator}, // Animator
                {"$dst_rot", angle}
            }).Play();
    }

    /// <summary>
    /// The three rotation callbacks are empty.
    /// </summary>
    public void OnRotationStart() {
    }

    public void OnRotationEnd(Vector3 angle) {
    }

    public void OnObstacleFound() {
    }
}
