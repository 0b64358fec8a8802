/*
 * Drives the gate popup: it shows each lock's state, a countdown to the next lock, and buttons to
 * buy a key or ask friends for one. On open, every lock is drawn at once, which also records how
 * many are open. A coroutine then polls the game service every frame and animates only the locks
 * opened since the last poll, one at a time. When the gate becomes unlocked, the popup waits
 * briefly and closes itself. Each unlock animation reads shared eff* fields that must be set
 * before the animation is created.
 */
using System.Collections;
using System.Collections.Generic;
using SocialGaming;
using Puppy;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// ゲートポップアッププロパティ
/// </summary>
public sealed class GatePopupProp : PopupProp<GatePopupProp>
{
    /// <summary>
    /// ゲートデータ
    /// </summary>
    public Puppy.WorldData.GateData Data { get; private set; }

    /// <summary>
    /// ゲートの状態
    /// </summary>
    public PlayerGateState State { get; private set; }

    /// <summary>
    /// ゲートデータを設定
    /// </summary>
    public GatePopupProp SetData(Puppy.WorldData.GateData data)
    {
        Data = data;
        return this;
    }

    /// <summary>
    /// ゲートの状態を設定
    /// </summary>
    public GatePopupProp SetState(PlayerGateState state)
    {
        State = state;
        return this;
    }
}

/// <summary>
/// ゲート解放ポップアップ
/// </summary>
public sealed class GatePopup : Popup<GatePopup, GatePopupProp>
{
    /// <summary>
    /// Index i matches State.GetLockerProgress(i). The animated path indexes up to OpenLockerCount
    /// - 1, so the array must have at least that many entries.
    /// </summary>
    [SerializeField] private GateLockDisplay[] lockers;
    [SerializeField] private Text timeText;
    [SerializeField] private EvledorButton sendRequestButton;
    [SerializeField] private EvledorButton buyButton;
    [SerializeField] private GameObject buyJewelIcon;
    [SerializeField] private PremiumPanel premiumPanel;

    /// <summary>
    /// These three fields hold the lock, progress and friend id of the animation being built. The
    /// two ...ActionCreate handlers read them, including inside their delayed splash callbacks.
    /// </summary>
    [SerializeField, Header("for Effects")] public GateLockDisplay effLocker;
    public GateLockerProgress effProgress;
    public string effFriendId;
    [SerializeField, Header("Actions")] public ActionObject unlockByTimeAction;
    [SerializeField] public ActionObject unlockByJewelAction;

    private IGamingBridge gamingBridge_;
    private SocialGamingMediator socialGamingMediator_;
    private PlayerGameService gameService_;
    private GamePurchaseManager gamePurchaseManager_;

    /// <summary>
    /// UI描画のダーティチェックに使う値（最後に開放した鍵の数）
    /// </summary>
    private int lastLockerOpenCount_;

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void OnAwake()
    {
        gamingBridge_ = Backpack.Locator.Resolve<IGamingBridge>();
        var playerStateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        gameService_ = playerStateManager.GetService<PlayerGameService>();
        socialGamingMediator_ = Backpack.Locator.Resolve<SocialGamingMediator>();
        gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();

        buyButton.SetClickHandler(OnBuyClick);
        sendRequestButton.SetClickHandler(OnSendRequestClick);
    }

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "jewel_bar_option_default" };
    }

    protected override void OnOpen()
    {
        // Drawn without animation or dirty check, which also stores the current open count. Later
        // polls then animate only the locks opened after this point.
        UpdateDisplay(false, false);
        premiumPanel.Hide();
        // Starts the polling loop. It ends by dismissing the popup once the gate unlocks.
        StartCoroutine(DoUpdateGateStatus());
    }

    protected override void OnOpenComplete()
    {
        premiumPanel.ShowIfAble();
    }

    public void OnUnlockByTimeActionCreate(ActionObject obj)
    {
        var topCanvas = TopCanvas.instance;
        // The shared clock overlay starts at world x and y of 0, on the jewel overlay's z depth,
        // at normal scale.
        topCanvas.clock.transform.position =
            new Vector3(0, 0, topCanvas.jewel.transform.position.z);
        topCanvas.clock.transform.localScale = Vector3.one;
        // Moves the shared locker overlay onto the target lock while keeping its own depth.
        topCanvas.locker.transform.position = new Vector3(effLocker.transform.position.x, effLocker.transform.position.y, topCanvas.locker.transform.position.z);

        // When the splash fires, the floating clock and locker are hidden and the real lock is
        // shown in its final state. The real lock's new look is only applied at this moment.
        var splash = WhiteBoard.instance.makeSplashAction(() => {
            TopCanvas.instance.clock.SetActive(false);
            TopCanvas.instance.locker.SetActive(false);
            effLocker.getBackgroundImage().gameObject.SetActive(true);
            effLocker.UpdateDisplay(effProgress, effFriendId);
        }, null, 0.1f, 0.05f);

        obj.Set("clock", topCanvas.clock);
        obj.Set("locker", topCanvas.locker);
        obj.Set("dst_locker", effLocker.getBackgroundImage().gameObject);
        obj.Set("show_black", BlackBoard.instance.makeShowAction(0.3f, 0.4f));
        obj.Set("hide_black", BlackBoard.instance.makeHideAction(0.5f));
        obj.Set("splash", splash);

        // All four clock motion props point at the target lock's transform. The particles point at
        // the locker overlay instead.
        var refProp = effLocker.transform;
        obj.FindProp<TransformRefProp>("$clock_up_x").target = refProp;
        obj.FindProp<TransformRefProp>("$clock_up_y").target = refProp;
        obj.FindProp<TransformRefProp>("$clock_dst_x").target = refProp;
        obj.FindProp<TransformRefProp>("$clock_dst_y").target = refProp;

        obj.FindProp<TransformRefProp>("$particle_pos").target =
            topCanvas.locker.transform;
    }

    private void doActionUnlockByTime(GateLockDisplay dstLocker, GateLockerProgress progress, string friendId)
    {
        // Assigned before Create because OnUnlockByTimeActionCreate reads these fields to build
        // the action.
        this.effLocker = dstLocker;
        this.effProgress = progress;
        this.effFriendId = friendId;

        unlockByTimeAction.Create()
            .SetUnscaled(true)
            .Play();
    }

    public void OnUnlockByJewelActionCreate(ActionObject obj)
    {
        var topCanvas = TopCanvas.instance;
        // The jewel overlay starts at the buy button's jewel icon, at 0.8 scale, so it appears to
        // fly from the button to the lock.
        topCanvas.jewel.transform.position =
            new Vector3(buyJewelIcon.transform.position.x, buyJewelIcon.transform.position.y,
                topCanvas.jewel.transform.position.z);
        topCanvas.jewel.transform.localScale = Vector3.one * .8f;
        topCanvas.locker.transform.position = new Vector3(effLocker.transform.position.x, effLocker.transform.position.y, topCanvas.locker.transform.position.z);

        var splash = WhiteBoard.instance.makeSplashAction(() => {
            TopCanvas.instance.jewel.SetActive(false);
            TopCanvas.instance.locker.SetActive(false);
            effLocker.getBackgroundImage().gameObject.SetActive(true);
            effLocker.UpdateDisplay(effProgress, effFriendId);
        }, null, 0.1f, 0.05f);

        // Only the jewel variant registers "self". The time variant has no equivalent key.
        obj.Set("self", effLocker.gameObject);
        obj.Set("jewel", topCanvas.jewel);
        obj.Set("locker", topCanvas.locker);
        obj.Set("dst_locker", effLocker.getBackgroundImage().gameObject);
        obj.Set("show_black", BlackBoard.instance.makeShowAction(0.3f, 0.4f));
        obj.Set("hide_black", BlackBoard.instance.makeHideAction(0.5f));
        obj.Set("splash", splash);

        var refProp = effLocker.transform;
        obj.FindProp<TransformRefProp>("$jewel_up_x").target = refProp;
        obj.FindProp<TransformRefProp>("$jewel_up_y").target = refProp;
        obj.FindProp<TransformRefProp>("$jewel_dst_x").target = refProp;
        obj.FindProp<TransformRefProp>("$jewel_dst_y").target = refProp;

        obj.FindProp<TransformRefProp>("$particle_pos").target =
            topCanvas.locker.transform;
    }

    public void doActionUnlockByBuy(GateLockDisplay dstLocker, GateLockerProgress progress, string friendId)
    {
        // Same ordering rule as the time variant: OnUnlockByJewelActionCreate reads these fields.
        this.effLocker = dstLocker;
        this.effProgress = progress;
        this.effFriendId = friendId;
        unlockByJewelAction.Create()
            .SetUnscaled(true)
            .Play();
    }

    private void OnBuyClick()
    {
        // ゲートは解放済み
        if (Prop.State.IsUnlocked)
        {
            return;
        }

        gamePurchaseManager_.ExecutePurchaseWithoutAsk("gate_key")
            .Then(() =>
            {
                // After a successful purchase, the next lock of this gate's world level is opened
                // by jewel. The polling loop notices the new open count and plays the animation.
                gameService_.UnlockLockerByJewel(LevelId.WorldLevel(Prop.Data.level));
                // NOTE: DoUpdateGateStatusでUpdateするため再度呼ばない
            })
            .HandleErrorMessages()
            .Run();
    }

    private void OnSendRequestClick()
    {
        // CheckAuthorized(true) must pass before any request is sent.
        if (!socialGamingMediator_.CheckAuthorized(true))
        {
            return;
        }

        var data = Prop.Data;
        // Sends a key request for this gate's world level. The completion message appears only
        // when the result is true.
        gamingBridge_.SendKeyRequest(LevelId.WorldLevel(data.level).ToResourceIdentifier(), null)
            .Then(success =>
            {
                if (!success) return;
                UIHelper.OpenPositiveMessage("inbox_popup.send_key_req_complete", null);
            })
            .WithSpinner(0f)
            .HandleErrorMessages()
            .Run();
    }

    private void Update()
    {
    }

    /// <summary>
    /// 表示を更新する
    /// </summary>
    /// <param name="useTween">演出あり</param>
    /// <param name="dirtyCheck">ダーティチェックON</param>
    private Coroutine UpdateDisplay(bool useTween, bool dirtyCheck)
    {
        return StartCoroutine(DoUpdateDisplay(useTween, dirtyCheck));
    }

    private IEnumerator DoUpdateDisplay(bool useTween, bool dirtyCheck)
    {
        // The text and buttons update at once. The lock animations are yielded last, so callers
        // wait until they finish.
        UpdateTimeStatus();
        UpdateButtons();
        yield return StartCoroutine(DoUpdateLockers(useTween, dirtyCheck));
    }

    /// <summary>
    /// 鍵の開放状態を更新する
    /// </summary>
    /// <param name="useTween">演出あり</param>
    /// <param name="dirtyCheck">ダーティチェックON</param>
    private IEnumerator DoUpdateLockers(bool useTween, bool dirtyCheck)
    {
        // The previous count is copied before the field is overwritten, because the animated path
        // needs it as its start index.
        var lastOpenCount = lastLockerOpenCount_;
        var openCount = Prop.State.OpenLockerCount;

        // ダーティチェックON & 変更なし
        if (dirtyCheck && openCount == lastOpenCount)
        {
            yield break;
        }

        // Stored before any animation plays, so the next poll compares against the new count even
        // while animations are still running.
        lastLockerOpenCount_ = openCount;

        // 演出なし
        if (!useTween)
        {
            // The instant path redraws every lock, closed ones included.
            for (var i = 0; i < lockers.Length; i++)
            {
                var lockerProgress = Prop.State.GetLockerProgress(i);
                var lockerFriendId = Prop.State.GetLockerFriendId(i);
                lockers[i].UpdateDisplay(lockerProgress, lockerFriendId);
            }

            yield break;
        }
        // Example: last 1, now 3 gives i = 1 and 2, two animations with a 2.5 s wait after each
        // (about 5 s in all). If the count did not grow, the loop does not run.
        var startIndex = lastOpenCount;
        var endIndex = openCount - 1;

        for (var i = startIndex; i <= endIndex; i++)
        {
            var locker = lockers[i];
            var lockerProgress = Prop.State.GetLockerProgress(i);
            // Other progress values, such as SOCIAL, are drawn directly without an effect but
            // still wait out the gap below.
            switch (lockerProgress)
            {
                case GateLockerProgress.JEWEL:
                    // A null friend id is enough here, because GateLockDisplay reads the id only
                    // for SOCIAL.
                    doActionUnlockByBuy(locker, lockerProgress, null);
                    break;
                case GateLockerProgress.TIME:
                    doActionUnlockByTime(locker, lockerProgress, null);
                    break;
                default:
                    locker.UpdateDisplay(lockerProgress, Prop.State.GetLockerFriendId(i));
                    break;
            }

            //もし鍵が支払い＆時間切れ、どちらでも解放される場合は少し間を空ける
            yield return new WaitForSeconds(2.5f);
        }
    }

    /// <summary>
    /// 時間表示を更新する
    /// </summary>
    private void UpdateTimeStatus()
    {
        var state = Prop.State;

        // ゲートが解除済み
        if (state.IsUnlocked)
        {
            timeText.text = Locale.Text("gate_popup.gate_unlocked");
            return;
        }

        var openCount = state.OpenLockerCount;
        // The countdown is labelled with the number of the lock that opens next. For example, 1
        // open lock gives 2.
        var nextCount = openCount + 1;
        var unlockTime = state.unlockTime;

        // The next lock opens unlockTime seconds after the last opening. For example, last open at
        // 10:00 UTC with 3600 seconds gives 11:00 UTC.
        var displayTime =
            state.lastOpenTimeUtc.AddSeconds(unlockTime)
                .ToUniversalTime();
        // A moment already past gives a negative number of seconds here.
        float remainingTime = (float)(displayTime - PlayerStateManager.UtcNow).TotalSeconds;

        var str = DateTimeUtil.FormatTime(remainingTime);
        timeText.text = Locale.Format("gate_popup.remaining_time", nextCount, str);
    }

    /// <summary>
    /// ボタン表示を更新
    /// </summary>
    private void UpdateButtons()
    {
        // Both buttons stay enabled only while the gate is still locked.
        buyButton.interactable = !Prop.State.IsUnlocked;
        sendRequestButton.interactable = !Prop.State.IsUnlocked;
    }

    /// <summary>
    /// ゲート解除のプレイ
    /// </summary>
    private IEnumerator DoPlayUnlock()
    {
        // 待つ（適当です）
        yield return new WaitForSeconds(1f);

        // 閉じる
        Dismiss(false);
    }

    /// <summary>
    /// ゲート解除状態をチェックし続ける処理（表示中のみ有効）
    /// </summary>
    private IEnumerator DoUpdateGateStatus()
    {
        while (true)
        {
            // ゲート解除の更新
            gameService_.UpdateGateLockers();
            // Read before the display update, so the locks that finish the gate are still animated
            // before the closing sequence starts.
            var isUnlocked = Prop.State.IsUnlocked;

            // 表示更新
            yield return UpdateDisplay(useTween: true, dirtyCheck: true);

            // ゲートが解除された
            if (isUnlocked)
            {
                // Waits one second, then dismisses the popup. The break ends the polling loop.
                yield return StartCoroutine(DoPlayUnlock());
                break;
            }

            // Waits one frame before the next poll.
            yield return null;
        }
    }
}
