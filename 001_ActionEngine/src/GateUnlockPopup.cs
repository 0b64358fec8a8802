/*
 * Shows a one-time summary when a gate lock or the whole gate opens. On open it draws every lock
 * from the given PlayerGateState and picks the status message. The Go button is enabled only when
 * the gate is fully unlocked, and it closes every popup. OK closes only this one. There is no
 * polling, so later state changes are not shown.
 */
using Puppy;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲート解放ポップアッププロパティ
/// </summary>
public class GateUnlockPopupProp : PopupProp<GateUnlockPopupProp>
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
    public GateUnlockPopupProp SetData(Puppy.WorldData.GateData data)
    {
        Data = data;
        return this;
    }

    /// <summary>
    /// ゲートの状態を設定
    /// </summary>
    public GateUnlockPopupProp SetState(PlayerGateState state)
    {
        State = state;
        return this;
    }
}

/// <summary>
/// ゲート解放ポップアップ
/// </summary>
public class GateUnlockPopup : Popup<GateUnlockPopup, GateUnlockPopupProp>
{
    [SerializeField] private GateLockDisplay[] lockDisplays;
    [SerializeField] private Text statusText;
    [SerializeField] private EvledorButton goButton;
    [SerializeField] private EvledorButton okButton;

    protected override void OnAwake()
    {
        goButton.SetClickHandler(OnGoClick);
        // OK closes only this popup, with the same Dismiss(false) call GatePopup uses.
        okButton.SetClickHandler(() => Dismiss(false));
    }

    protected override void OnOpen()
    {
        UpdateLockDisplays();
        UpdateButtons();

        // A fully unlocked gate gets the gate message. Otherwise the message assumes a single lock
        // has just opened.
        var textKey = Prop.State.IsUnlocked ?
            "gate_unlock_popup.gate_unlocked" : "gate_unlock_popup.locker_unlocked";
        statusText.text = Locale.Text(textKey);
    }

    private void OnGoClick()
    {
        // Closes every open popup, including this one and any GatePopup underneath.
        PopupSystem.Default.DismissAll();
    }

    private void UpdateLockDisplays()
    {
        // Index i of lockDisplays matches State.GetLockerProgress(i), the same mapping GatePopup
        // uses.
        for (var i = 0; i < lockDisplays.Length; i++)
        {
            var lockerProgress = Prop.State.GetLockerProgress(i);
            var lockerFriendId = Prop.State.GetLockerFriendId(i);
            lockDisplays[i].UpdateDisplay(lockerProgress, lockerFriendId);
        }
    }

    private void UpdateButtons()
    {
        goButton.interactable = Prop.State.IsUnlocked;
    }
}
