/*
 * Debug commands for the world map, plus three builders for animated action sequences. Most
 * commands resolve PlayerStateManager (or another manager) from Backpack.Locator, fetch a per-area
 * service through GetService, and change player state directly. Some then reload WorldMapScene so
 * the map shows the change. Others flip static flags that MakeOldVersion/RestoreVersion and
 * MakeAdFailed/RestoreAd later undo. Level clearing and automated best-path play-throughs run as
 * coroutines through Co, feeding scripted input and checking cookie scores. The three AEX classes
 * turn named objects from an IAEScriptContext into an ActionBase tree built with AE.Sequence,
 * AE.Parallel and AE.Delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppetizerPlugin;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using ActionEngine;
using SocialGaming;


public static class WorldMapDebugFunctions
{
    /// <summary>
    /// Holds the real apiVersion while MakeOldVersion is in effect. Null means nothing has been
    /// captured yet.
    /// </summary>
    static string preservedVersion_ = null;

    public static void ResetFeedback() {
        var ufm = Backpack.Locator.Resolve<UserFeedbackManager>();
        ufm.ResetState();
    }

    public static void FreeHeart() {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var heartService = ps.GetService<PlayerHeartService>();
        // GetFreeHeart returns a count, and the toast shows it so the tester sees how many hearts
        // were granted.
        int count = heartService.GetFreeHeart();
        Toast.instance.Enqueue("fillCount", count.ToString());
    }

    public static void ResetHeart() {
        // A heart time of zero minutes is used as the reset state.
        SetHeartTime(0);
    }

    public static void SetHeartTime(int minutes) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var heartService = ps.GetService<PlayerHeartService>();
        heartService.SetHeartTime(minutes);
    }

    public static void SetHeartRefillTime(int seconds) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var heartService = ps.GetService<PlayerHeartService>();
        heartService.SetHeartRefillTime(seconds);
    }

    public static void MakeOldVersion() {
        // The version is captured only on the first call. A second MakeOldVersion would otherwise
        // save "0.0.0" as the version to restore.
        if (preservedVersion_ == null) {
            preservedVersion_ = SocialGaming.GamingService.apiVersion;
        }
        SocialGaming.GamingService.apiVersion = "0.0.0";
    }

    public static void RestoreVersion() {
        // Without an earlier MakeOldVersion there is nothing to restore, so the current version is
        // left alone. The saved value is kept afterwards, so a later MakeOldVersion keeps the
        // first real version.
        if (preservedVersion_ == null) {
            return;
        }
        SocialGaming.GamingService.apiVersion = preservedVersion_;
    }

    public static void MakeAdFailed() {
        // The flag is read by RewardVideoHelper and stays set until RestoreAd clears it.
        RewardVideoHelper.makeAdFailed = true;
    }

    public static void RestoreAd() {
        RewardVideoHelper.makeAdFailed = false;
    }

    public static void RefundPremium() {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var flag = ps.GetService<PlayerFlagService>();
        // Both the saved purchase flag and the PremiumChecker state are cleared. The scene is then
        // reloaded so the map is rebuilt without premium.
        flag.BoughtPremium = false;

        var pc = Backpack.Locator.Resolve<PremiumChecker>();
        pc.DisablePremium();
        SceneLoader.Load("WorldMapScene");
    }

    public static void SetPlayAnyLevel(bool playAnyLevel)
    {
        // The config is changed in memory and the world map reloads so the new setting takes
        // effect.
        GameConfig.Default.playAnyLevel = playAnyLevel;
        SceneLoader.Load("WorldMapScene");
    }

    public static void Logout()
    {
        var gamingBridge = Backpack.Locator.Resolve<SocialGaming.IGamingBridge>();
        // Deauthorizing only runs when a session exists. Otherwise the call is a silent no-op.
        if (!gamingBridge.IsAuthorized()) {
            return;
        }
        gamingBridge.Deauthorize().WithSpinner().Run();
    }

    public static void SetGateTime(int seconds) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var gameService = ps.GetService<PlayerGameService>();
        var check = gameService.IsStayInGate();
        // A gate unlock time exists only while the player is stopped at a gate. Otherwise a toast
        // reports it and nothing changes.
        if (!check) {
            Toast.instance.Enqueue("SetGateTime", "No gate");
            return;
        }
        var level = gameService.GetStayLevel();
        // The stay level is wrapped with LevelId.WorldLevel, which is the id form
        // SetGateUnlockTime takes.
        gameService.SetGateUnlockTime(LevelId.WorldLevel(level), seconds);
    }

    public static void TestPush(int seconds) {
        var notification = new LocalNotificationCompat();
        // The fire time is absolute UTC. For example, seconds = 30 schedules the notification 30
        // seconds after the call.
        notification.fireDate_utc = DateTime.UtcNow.AddSeconds(seconds);
        notification.repeatInterval = LocalNotificationCompat.CalendarUnit.NoRepeat;
        notification.title = "Test Push";
        notification.text = "body";
        // Registration runs before scheduling, so the notification service is set up even if
        // nothing registered earlier.
        NotificationServicesCompat.Register();
        NotificationServicesCompat.ScheduleNotification(notification);
    }

    public static void OpenHiddenLevelPopup(string setId)
    {
        Popup<HiddenLevelPopup, HiddenLevelPopupProp>.Create().SetActiveSetId(setId).Open();
    }

    public static void CheckDailyLogin(int days) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var userService = ps.GetService<PlayerUserService>();
        userService.CheckDailyLogin(days);
    }

    public static void CompleteAchievements()
    {
        AchievementManager.Test_CompleteAll();
    }

    public static void CompleteAchievement(string id)
    {
        AchievementManager.Test_Complete(id);
    }

    public static void OpenAchievements() {
        Social.ShowAchievementsUI();
    }

    public static void GetFreeGift()
    {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var giftService = ps.GetService<PlayerGiftService>();
        giftService.GetFreeGift();
    }

    public static void ResetGift()
    {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var giftService = ps.GetService<PlayerGiftService>();
        giftService.__ResetGift();
    }

    public static void ShowCubeResult()
    {
        // Opens the cube result popup with fixed sample data: 100 cubes and levels 1 to 5.
        Popup<CubeLevelResultPopup, CubeLevelResultPopupProp>.Create()
            .SetCube(100)
            .SetLevels(new []{1,2,3,4,5})
            .Open();
    }

    public static void ConsumeJewel(int jewel)
    {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var iventoryService = ps.GetService<PlayerInventoryService>();
        iventoryService.ConsumeJewel(jewel);
    }

    public static void ConsumeHeart(int count)
    {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var heartService = ps.GetService<PlayerHeartService>();
        heartService.ConsumeHeart(count);
    }

    public static void GetCube(int cube) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var iventoryService = ps.GetService<PlayerInventoryService>();
        iventoryService.IncreaseCube(cube);
    }

    public static void ConsumeCube(int count) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var iventoryService = ps.GetService<PlayerInventoryService>();
        iventoryService.ConsumeItem("cube", count);
    }

    public static void ClearItems() {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var iventoryService = ps.GetService<PlayerInventoryService>();
        // Only these three item ids are touched. Other inventory items keep their counts.
        iventoryService.__ClearItem("jump");
        iventoryService.__ClearItem("vjump");
        iventoryService.__ClearItem("teleport");
    }

    public static void SetItems(int count) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var iventoryService = ps.GetService<PlayerInventoryService>();
        // All three items are set to the same count, matching the ids that ClearItems empties.
        iventoryService.__SetItem("jump", count);
        iventoryService.__SetItem("vjump", count);
        iventoryService.__SetItem("teleport", count);
    }

    public static void GetAlmostMascots() {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var iventoryService = ps.GetService<PlayerInventoryService>();
        var dm = Backpack.Locator.Resolve<DataManager>();
        var mascotProvider = dm.GetProvider<MascotDataProvider>();
        int mascotCount = mascotProvider.GetAllMascotCount();
        int addedCount = 0;
        // Grants mascots until exactly one stays unowned. Example: 10 mascots with 3 owned gives
        // 10 - 3 - 1 = 6, so the first six unowned mascots by index are added.
        int stopEnoughCount = Mathf.Max(0, mascotCount - iventoryService.GetOwnedMascotCount() - 1);
        for (int i = 0; i < mascotCount; i++) {
            var mascotData = mascotProvider.GetDataByIndex(i);
            // Owned mascots are skipped, so they neither get added again nor count toward
            // addedCount.
            var isOwned = iventoryService.GetMascotItem(mascotData.id);
            if (isOwned.Exists) {
                continue;
            }
            iventoryService.EnsureMascot(mascotData.id);
            addedCount++;
            if (addedCount >= stopEnoughCount) {
                break;
            }
        }
    }

    public static void ColorfulWorld() {
        var wm = World3DScene.Instance.WorldMap;
        var wobj = wm.WorldObjects;
        for (int i = 0; i < wobj.Count; i++) {
            // Gray 0 shows every world object in full colour. DarkWorld sets 1 on the same list.
            wobj[i].Gray = 0;
        }
    }

    public static void DarkWorld() {
        var wm = World3DScene.Instance.WorldMap;
        var wobj = wm.WorldObjects;
        for (int i = 0; i < wobj.Count; i++) {
            wobj[i].Gray = 1;
        }
    }

    public static void Reload() {
        SceneLoader.Reload();
    }

    public static void PlayerPin(int level) {
        var pp = World3DScene.Instance.playerPin;
        pp.PlayGoNextLevel(level);
    }

    public static void ClearLevel(int level) {
        // The three clear commands share __ClearLevel and differ only in the star and trophy
        // flags.
        Co.Run(__ClearLevel(level, false, false));
    }

    public static void StarClearLevel(int level) {
        Co.Run(__ClearLevel(level, true, false));
    }

    public static void PerfectClearLevel(int level) {
        Co.Run(__ClearLevel(level, true, true));
    }

    public static void Reset() {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        // The scene loads only after Clear finishes, so the map is rebuilt from the emptied state.
        // The spinner covers the wait.
        ps.Clear().Then(obj => {
            SceneLoader.Load("WorldMapScene");
                }).WithSpinner().Run();
    }

    public static void NextCubeGen(int seconds) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var gameService = ps.GetService<PlayerGameService>();
        // The time is taken in UTC, matching how other times in this code are set.
        var time = DateTime.UtcNow.AddSeconds(seconds).ToUniversalTime();
        gameService.GetGameState().cubeLevelNextGenTime = time;
        // MarkDirty flags the game state as changed after the field is written directly rather
        // than through a service call.
        gameService.GetGameState().MarkDirty();
    }

    public static void OpenLevel(int no) {
        World3DScene.Instance.Open(no);
    }

    static IEnumerator __ClearLevel(int level, bool allStar, bool allTrophy) {
        var ps = Backpack.Locator.Resolve<PlayerStateManager>();
        var gameService = ps.GetService<PlayerGameService>();
        // The double-underscore helper marks levels up to the given level as cleared, using the
        // star and trophy flags.
        gameService.__ClearLevels(level, allStar, allTrophy);
        Toast.instance.Enqueue("Clear level", level.ToString());
        // The half-second pause gives the toast time to show before the scene change.
        yield return new WaitForSeconds(0.5f);
        // GO_NEW_LEVEL with the cleared level loads the map positioned to advance from that level.
        SceneLoader.Load("WorldMapScene", new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, LevelId.WorldLevel(level)));
    }

    public static void AddPlaytime(int seconds) {

        // Playtime is added to the running "totalPlaytime" record, not replacing it.
        RecordManager.Incremental("totalPlaytime", seconds);
    }

    public static void SetRetention0(int seconds) {
        var gm = Backpack.Locator.Resolve<GameManager>();
        // Overrides the delay used by the first retention push notification. SetRetention1 does
        // the same for the second.
        gm.PushNotifications.retention0_seconds = seconds;
    }

    public static void SetRetention1(int seconds) {
        var gm = Backpack.Locator.Resolve<GameManager>();
        gm.PushNotifications.retention1_seconds = seconds;
    }

    public static void TestPlayBest(int levelNo) {
        Co.WithPermanent.Run(_TestPlayBest(levelNo));
    }

    public static void TestPlayBestAll() {
        // With no argument, the run starts at level 4.
        TestPlayBestAll(4);
    }

    public static void TestPlayBestAll(int levelNo) {
        Co.WithPermanent.Run(_TestPlayBestAll(levelNo));
    }

    static IEnumerator _TestPlayBestAll(int levelNo) {
        // Runs each level from levelNo to 80 in turn. Level 20 and multiples of 60 are skipped, so
        // from 4 that means levels 20 and 60.
        for(int lvNo = levelNo;lvNo <= 80;lvNo++) {
            if (lvNo == 20 || lvNo % 60 == 0) {
                // skip boss stage test due gamble effect is too slow for normal users
                continue;
            }
            // Yielding on the nested run makes each level finish before returning to the map.
            yield return Co.WithPermanent.Run(_TestPlayBest(lvNo));
            GameScene.instance.GoWorldMapFromMenu();
            // Waits until World3DScene.Instance is set before pausing and opening the next level.
            yield return Co.WithPermanent.WaitFor(() => World3DScene.Instance == null);
            yield return Co.WithPermanent.WaitForUnscaledSeconds(2);
        }
    }

    static IEnumerator _TestPlayBest(int levelNo) {
        // Progress is reported through SlackSender at the level, phase and case steps, so a long
        // run can be followed remotely.
        SlackSender.Send($"TestPlayBest - Start Level {levelNo}");
        OpenLevel(levelNo);
        yield return Co.WithPermanent.WaitForUnscaledSeconds(2); // wait map loaded
        // Scripts one tap at the normalized screen point (0.64, 0.14), measured from the
        // bottom-left and scaled to the screen: press at keyframe 20, release at keyframe 30.
        InputInterface.StartPlayInput(new List<VirtualInputKeyframe>() {
            VirtualInputKeyframe.Create(20, new VirtualInput().MouseMove(new Vector3(0.64f, 0.14f, 0)).SetNeedScaleForScreen(true).SetAnchorType(VirtualInput.AnchorType.LeftBottom).MouseDown(0)),
            VirtualInputKeyframe.Create(30, new VirtualInput().MouseMove(new Vector3(0.64f, 0.14f, 0)).SetNeedScaleForScreen(true).SetAnchorType(VirtualInput.AnchorType.LeftBottom).MouseUp(0)),
        });
        yield return Co.WithPermanent.WaitFor(() => GameScene.instance == null || GameScene.instance.State != GameState.STATE_PLAY); // wait play start
        yield return Co.WithPermanent.WaitForUnscaledSeconds(2);

        // Phase count is read once from MapSystem, after play has started.
        int phaseCount = GameScene.instance.MapSystem.Count;
        for (int pi = 0; pi < phaseCount; pi++) {
            // Blocks until the active map's index is pi, so each phase pass first waits
            // for its map.
            yield return Co.WithPermanent.WaitFor(() => {
                return GameScene.instance.MapSystem.IndexOf(GameScene.instance.MapSystem.ActiveMap) != pi;
            });
            yield return Co.WithPermanent.WaitForUnscaledSeconds(1);
            SlackSender.Send($"TestPlayBest - Start Phase {pi}/{phaseCount}");

            var activeMap = GameScene.instance.MapSystem.ActiveMap;
            // Each entry in the active map's path file is one case, and every case is replayed in
            // turn.
            int caseCount = activeMap.MapPackage.pathFile.GetDataCount();
            for (int ci = 0; ci < caseCount; ci++) {
                yield return Co.WithPermanent.WaitForUnscaledSeconds(1);
                SlackSender.Send($"TestPlayBest - Start Case {ci}/{caseCount}");

                // PlayBest(ci) plays the stored path for case ci.
                GameDebugFunctions.PlayBest(ci);
                // Returns once the scene is in play and paused.
                yield return Co.WithPermanent.WaitFor(() => GameScene.instance == null || GameScene.instance.State != GameState.STATE_PLAY || !GameScene.instance.IsPaused); // wait path end
                // The active map is read again after the path finishes, so the score check uses
                // the map that was actually played.
                activeMap = GameScene.instance.MapSystem.ActiveMap;
                int cs = activeMap.CookieFlatObjectManager.CurrentScore;
                int ts = activeMap.CookieFlatObjectManager.TotalScore;
                // Eating every cookie is the pass condition. Example: 48 of 50 eaten throws,
                // naming the level, phase and case. The exception ends the coroutine there.
                bool cookies_error = cs != ts;
                if (cookies_error) {
                    throw new Exception($"TestPlayBest Error - Cookies not all be eaten.({cs}/{ts}) On Level {levelNo} Phase {pi}/{phaseCount} Case {ci}/{caseCount}");
                }
                yield return Co.WithPermanent.WaitForUnscaledSeconds(1);
            }

            // The last phase needs no tap to the next phase, so the loop ends here.
            if (pi == phaseCount - 1) {
                break;
            }
            
            // The same press-and-release pattern as at level start, at (1.01, 0.29), to leave the
            // finished phase.
            InputInterface.StartPlayInput(new List<VirtualInputKeyframe>() {
                VirtualInputKeyframe.Create(20, new VirtualInput().MouseMove(new Vector3(1.01f, 0.29f, 0)).SetNeedScaleForScreen(true).SetAnchorType(VirtualInput.AnchorType.LeftBottom).MouseDown(0)),
                VirtualInputKeyframe.Create(30, new VirtualInput().MouseMove(new Vector3(1.01f, 0.29f, 0)).SetNeedScaleForScreen(true).SetAnchorType(VirtualInput.AnchorType.LeftBottom).MouseUp(0)),
            });
            // wait dissolve.
            yield return Co.WithPermanent.WaitFor(() => GameScene.instance == null || GameScene.instance.State != GameState.STATE_PLAY); // wait play start
            yield return Co.WithPermanent.WaitForUnscaledSeconds(3);
            // NextPhase is called after the 3-second wait, and the next pass then waits for the
            // map with index pi + 1.
            GameDebugFunctions.NextPhase();
        }

        // Stops the scripted input started at level start.
        InputInterface.StopPlayInput();
    }
}

public static class BuyMascotAEX {
    /// <summary>
    /// Builds the mascot reveal: the ball grows and shakes to a drum roll, then a cymbal and a
    /// white flash swap the ball for the mascot. The mascot's own script runs with "$is_new" set to
    /// true.
    /// </summary>
    public static ActionBase Create(IAEScriptContext ctx) {
        var ballPivot = ctx.GetGameObject("$ball_pivot");
        var ballPivotTr = ballPivot.transform;
        var newMark = ctx.GetGameObject("$new_mark");
        var mascot = ctx.GetGameObject("$mascot");
        var mascotName  = ctx.GetGameObject("$mascot_name");
        var mascotAEX = ctx.GetAEScript("$mascot_aex");

        // Shared by two closures: it is set when the parallel block starts and stopped 1.5 seconds
        // later. The stop relies on that assignment having run first.
        ISoundSource drumRollSrc = null;
        return AE.Sequence(
            AE.Script(() => {
                // Only the ball is visible at the start. The new mark and the mascot name are
                // hidden here, and this sequence does not show them again.
                ballPivot.SetActive(true);
                newMark.SetActive(false);
                mascot.SetActive(false);
                mascotName.SetActive(false);
            }),
            ballPivotTr.AEScale(1f, 0),
            ballPivotTr.AEScale(1.5f, 0.5f),
            AE.Delay(0.5f),
            AE.Parallel(
                AE.Script(()=> {
                    drumRollSrc = SoundPlayer.PlayAndGetSource("DrumRoll");
                }),
                ballPivotTr.AEShakePosition(new Vector3(0.12f, 0.12f), 50, 3).SetEasing(Easings.QuadOut),
                AE.Sequence(
                    AE.Delay(1.5f),
                    AE.Script(() => {
                        drumRollSrc.Stop();
                    }),
                    AE.Script(()=>SoundPlayer.Play("Cymbal")),
                    AE.Script(()=>WhiteBoard.instance.FadeIn(0.05f)),
                    AE.Delay(0.05f),
                    AE.Script(() => {
                        ballPivot.SetActive(false);
                        mascot.SetActive(true);
                    }),
                    AE.Parallel(
                        mascotAEX.Create(new Dictionary<string, object> { { "$is_new", true } }),
                        AE.Script(() => WhiteBoard.instance.FadeOut(0.1f))
                        )
                )
                )
            );
    }
}

public static class CharacterRevivalAEX {
    /// <summary>
    /// Moves the character to $target_pos while it is hidden, with dust and a sound at both ends,
    /// in about 0.6 seconds in total.
    /// </summary>
    public static ActionBase Create(IAEScriptContext ctx) {
        var targetPos = ctx.GetVector3("$target_pos");
        var chr = GameScene.instance.Character;
        // The start position is read when Create runs, not when the sequence plays.
        var startPos = chr.Position;
        // Set by the first step and released in the last. The character cannot move during the
        // whole sequence.
        LockInstance unmovable = null;
        return AE.Sequence(
            AE.Script(()=> unmovable = chr.MakeUnmovable()),
            AE.Script(()=>Particles.MakeDust(startPos)),
            AE.Script(() => SoundPlayer.Play("Pow")),
            AE.Delay(0.15f),
            AE.Script(() => chr.SetViewVisibility(false)),
            AE.Script(() => ViewCameraFocus.instance.AddToFocusTarget("target", targetPos)),
            AE.Delay(0.15f),
            AE.Script(() => SoundPlayer.Play("Pow")),
            AE.Script(() => Particles.MakeDust(targetPos)),
            AE.Delay(0.3f),
            AE.Script(() => ViewCameraFocus.instance.ClearFocusTargets()),
            AE.Script(() => {
                    // Position is set while the view is still hidden, then the view is shown in
                    // the idle animation state.
                    chr.Position = targetPos;
                    chr.SetViewVisibility(true);
                    chr.SetAnimState<CharacterIdleAnimState>();
                    unmovable.Release();
            }));
    }
}

public static class ClaimableIconAEX {
    /// <summary>
    /// Makes the target bounce and wiggle at random intervals to draw attention.
    /// </summary>
    public static ActionBase Create(IAEScriptContext ctx) {
        var target = ctx.GetTransform("$target");

        // Each Create call picks its own start delay (1 to 3.5 s) and gap between bounces (2.5 to
        // 3 s), so several icons built this way bounce out of step.
        float startDelay = UnityEngine.Random.Range(1f, 3.5f);
        float interval = UnityEngine.Random.Range(2.5f, 3f);
        return AE.Sequence(
            AE.Delay(startDelay),
            AE.Repeat(
                AE.Parallel(
                    AE.Sequence(
                        AE.Parallel(target.AEScale(1.1f,0.2f), target.AELocalMoveY(15, 0.2f)),
                        AE.Delay(1f),
                        AE.Parallel(target.AEScale(1f,0.3f),target.AELocalMoveY(0, 0.3f))
                    ),
                    AE.Sequence(
                        AE.Repeat(
                            target.AERotate(new Vector3(0, 0, 8), 0.05f).SetEasing(Easings.Linear).SetRelative(),
                            target.AERotate(new Vector3(0, 0, -16), 0.1f).SetEasing(Easings.Linear).SetRelative(),
                            target.AERotate(new Vector3(0, 0, 8), 0.05f).SetEasing(Easings.Linear).SetRelative()
                        ).SetLoops(6)
                    )
                ),
                AE.Delay(interval)
                ).SetLoops(-1)
            );
    }
}
