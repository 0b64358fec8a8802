/*
 * Holds the settings for MessagePopup in builder style: every setter stores one value and returns
 * the same instance so calls chain. Unset strings and callbacks stay null, which MessagePopup
 * reads as use the default label, hide or skip. Type and Icon start as NONE, and the remaining
 * values start at their type defaults. WithCancelButton and WithMiddleButton can only switch
 * buttons on.
 */
using System;
using UnityEngine;

public sealed class MessagePopupProp : PopupProp<MessagePopupProp> {
    /// <summary>
    /// The new modifier hides an inherited Title, so code reading Title through the base type sees
    /// the base member rather than this one.
    /// </summary>
    public new string Title { get; private set; }
    public string Message { get; private set; }
    public bool UseCancelButton { get; private set; }
    public bool UseMiddleButton { get; private set; }
    public string Ok { get; private set; }
    public string Cancel { get; private set; }
    public string Middle { get; private set; }
    public bool LeftAlign { get; private set; }
    public string[] ActiveBarOptions { get; private set; }

    /// <summary>
    /// Plain callbacks always run on click; the matching Func&lt;bool&gt; slots below run
    /// afterwards and can veto dismissal by returning false.
    /// </summary>
    public Action OnOk { get; private set; }
    public Action OnCancel { get; private set; }
    public Action OnMiddle { get; private set; }

    public Func<bool> OnOkWithReturnValue { get; private set; }
    public Func<bool> OnCancelWithReturnValue { get; private set; }
    public Func<bool> OnMiddleWithReturnValue { get; private set; }

    public Sprite OkIcon { get; private set; }

    public MessagePopupType Type { get; private set; }
    public MessagePopupIcon Icon { get; private set; }
    /// <summary>
    /// Read as a flag set, so several panels can be requested in one value.
    /// </summary>
    public MessagePopupPanel Panel { get; private set; }

    public MessagePopupProp() {
        Type = MessagePopupType.NONE;
        Icon = MessagePopupIcon.NONE;
    }

    public MessagePopupProp SetTitle(string title) {
        Title = title;
        return this;
    }

    public MessagePopupProp SetMessage(string message) {
        Message = message;
        return this;
    }

    public MessagePopupProp SetOk(string ok) {
        Ok = ok;
        return this;
    }

    public MessagePopupProp SetCancel(string cancel) {
        Cancel = cancel;
        return this;
    }

    public MessagePopupProp SetMiddle(string middle) {
        Middle = middle;
        return this;
    }

    public MessagePopupProp SetLeftAlign(bool leftAlign) {
        LeftAlign = leftAlign;
        return this;
    }

    /// <summary>
    /// Because of params, calling with no arguments stores an empty array rather than null.
    /// </summary>
    public MessagePopupProp SetActiveBarOptions(params string[] options) {
        ActiveBarOptions = options;
        return this;
    }

    public MessagePopupProp SetOnOk(Action onOk) {
        OnOk = onOk;
        return this;
    }

    public MessagePopupProp SetOnCancel(Action onCancel) {
        OnCancel = onCancel;
        return this;
    }

    public MessagePopupProp SetOnMiddle(Action onMiddle) {
        OnMiddle = onMiddle;
        return this;
    }

    /// <summary>
    /// Overload resolution picks the slot by delegate type: a lambda that returns a bool lands
    /// here, while one with no return value goes to OnOk. The same applies to the cancel and middle
    /// pairs.
    /// </summary>
    public MessagePopupProp SetOnOk(Func<bool> onOkWithReturnValue) {
        OnOkWithReturnValue = onOkWithReturnValue;
        return this;
    }

    public MessagePopupProp SetOnCancel(Func<bool> onCancelWithReturnValue) {
        OnCancelWithReturnValue = onCancelWithReturnValue;
        return this;
    }

    public MessagePopupProp SetOnMiddle(Func<bool> onMiddleWithReturnValue) {
        OnMiddleWithReturnValue = onMiddleWithReturnValue;
        return this;
    }

    public MessagePopupProp SetOkIcon(Sprite okIcon) {
        OkIcon = okIcon;
        return this;
    }

    public MessagePopupProp AsPositive() {
        Type = MessagePopupType.POSITIVE;
        return this;
    }

    public MessagePopupProp AsNegative() {
        Type = MessagePopupType.NEGATIVE;
        return this;
    }

    public MessagePopupProp WithCancelButton() {
        UseCancelButton = true;
        return this;
    }

    public MessagePopupProp WithMiddleButton() {
        UseMiddleButton = true;
        return this;
    }

    public MessagePopupProp SetIcon(MessagePopupIcon icon) {
        Icon = icon;
        return this;
    }

    public MessagePopupProp SetPanel(MessagePopupPanel panel) {
        Panel = panel;
        return this;
    }
}
