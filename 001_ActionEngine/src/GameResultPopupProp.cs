/*
 * Holds the settings for GameResultPopup as a fluent builder. Each setter stores one value and
 * returns the same instance, so a caller can chain title, level, clear state, mascot, tag, kind,
 * panel flags, result data, bonus cubes, an embedded FriendBeatenPopupProp and four click
 * callbacks in one expression. Setters are private from outside the class, so these methods are
 * the only way to fill it. Anything never set keeps its default of null, false or zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameResultPopupProp : PopupProp<GameResultPopupProp> {

  public string Title { get; private set; }
  public LevelId LevelId { get; private set; }
  public bool IsCleared { get; private set; }
  public string MascotId { get; private set; }
  public GameResultPopup.TagType TagType { get; private set; }
  public GameResultPopup.Kind Kind { get; private set; }
  public bool TrophyPanelVisible { get; private set; }
  public bool LeaderboardVisible { get; private set; }
  public bool DisableDismiss { get; private set; }
  public GameResultData ResultData { get; private set; }
  /// <summary>
  /// The setter applies no range check, so any int, including zero or negative, is passed through
  /// as given.
  /// </summary>
  public int BonusCubes { get; private set; }
  /// <summary>
  /// The four callbacks are stored as given with no null check here, so whoever invokes them must
  /// handle an unset one.
  /// </summary>
  public System.Action OnRetryClick { get; private set; }
  public System.Action OnGoNextClick { get; private set; }
  public System.Action OnShareClick { get; private set; }
  public System.Action OnCancelClick { get; private set; }
  /// <summary>
  /// Carries a prop for FriendBeatenPopup alongside the result data; it stays null unless
  /// SetFriendBeatenPopupProp is called.
  /// </summary>
  public FriendBeatenPopupProp FriendBeatenPopupProp { get; private set; }

  public GameResultPopupProp SetTitle ( string title ) {
    Title = title;
    return this;
  }

  public GameResultPopupProp SetLevelId (LevelId levelId) {
    LevelId = levelId;
    return this;
  }

  public GameResultPopupProp SetCleared (bool cleared) {
    IsCleared = cleared;
    return this;
  }

  public GameResultPopupProp SetMascotId (string mascotId) {
    MascotId = mascotId;
    return this;
  }

  public GameResultPopupProp SetTagType (GameResultPopup.TagType tagType) {
    TagType = tagType;
    return this;
  }

  public GameResultPopupProp SetKind (GameResultPopup.Kind kind) {
    Kind = kind;
    return this;
  }

  public GameResultPopupProp SetTrophyPanelVisible (bool visible) {
    TrophyPanelVisible = visible;
    return this;
  }

  public GameResultPopupProp SetLeaderboardVisible (bool visible) {
    LeaderboardVisible = visible;
    return this;
  }

  public GameResultPopupProp SetDisableDismiss (bool disableDismiss) {
    DisableDismiss = disableDismiss;
    return this;
  }

  public GameResultPopupProp SetResultData (GameResultData resultData) {
    ResultData = resultData;
    return this;
  }

  public GameResultPopupProp SetBonusCubes (int bonusCubes) {
    BonusCubes = bonusCubes;
    return this;
  }

  public GameResultPopupProp SetFriendBeatenPopupProp (FriendBeatenPopupProp friendBeatenPopupProp) {
    FriendBeatenPopupProp = friendBeatenPopupProp;
    return this;
  }

  public GameResultPopupProp SetOnRetryClick (System.Action onRetryClick) {
    OnRetryClick = onRetryClick;
    return this;
  }

  public GameResultPopupProp SetOnGoNextClick (System.Action onGoNextClick) {
    OnGoNextClick = onGoNextClick;
    return this;
  }

  public GameResultPopupProp SetOnShareClick (System.Action onShareClick) {
    OnShareClick = onShareClick;
    return this;
  }

  public GameResultPopupProp SetOnCancelClick (System.Action onCancelClick) {
    OnCancelClick = onCancelClick;
    return this;
  }

}
