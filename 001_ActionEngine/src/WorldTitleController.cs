/*
 * Shows the title of the world currently in view. While visible, each frame picks a world from the
 * scroller's position, unlock state and playability. When that choice changes, it kills the
 * running title animation and plays either the hide script or the show script with the localized
 * title.
 */
using UnityEngine;
using System.Collections.Generic;

using ActionEngine;
using Backpack;

public sealed class WorldTitleController : MonoBehaviour {
  [SerializeField]
  private WorldScroller scroller = null;
  [SerializeField]
  private GameObject titleGo = null;
  [SerializeField]
  private AEScriptRunner showAEX = null;
  [SerializeField]
  private AEScriptRunner hideAEX = null;

  WorldDataManager worldDataManager_;
  PlayerGameService gameService_;

  ActionInstance lastAction_;
  bool visible_ = true;
  /// <summary>
  /// -1, or any value of 0 or less, means no title is shown.
  /// </summary>
  int lastWorldIndex_ = -1;

  void Awake() {
    worldDataManager_ = Locator.Resolve<WorldDataManager>();
    gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
    titleGo.SetActive(false);
  }

  public void SetVisible(bool visible) {
    if (lastAction_ != null) {
      lastAction_.Complete();
      lastAction_ = null;
    }
    visible_ = visible;
    titleGo.SetActive(visible);
  }

  void Update() {
    if (!visible_) {
      return;
    }
    int worldIndex = ComputeVisibleWorldIndex();
    UpdateWorldTitle(worldIndex);
  }

  //-------------------------------------------------------------------------
  int ComputeVisibleWorldIndex() {
    int currentWorld = scroller.CurrentWorldIndex;

    float normPos = scroller.NormalizedPos;
    // At 0.9 or more the next world's title is used. Between 0.7 and 0.9 no title is shown, e.g.
    // 0.8 gives -1 and 0.95 gives the next world.
    if (normPos >= 0.9f) {
      currentWorld += 1;
    } else if (normPos > 0.7f) {
      return -1;
    }

    // Locked or unplayable worlds also give -1, which hides the title.
    var isUnlocked = gameService_.IsUnlockedWorld(currentWorld);
    if (!isUnlocked) {
      return -1;
    }

    if (!worldDataManager_.IsPlayableWorld(currentWorld)) {
      return -1;
    }
    return currentWorld;
  }

  //-----------------------------------------------------------------------
  public void UpdateWorldTitle(int worldIndex, bool dirtyCheck = true) {
    // Passing false replays the title even when the world has not changed.
    if (dirtyCheck && lastWorldIndex_ == worldIndex) {
      return;
    }
    lastWorldIndex_ = worldIndex;

    ShowWorldTitle(worldIndex);
  }

  //-----------------------------------------------------------------------
  public void ShowWorldTitle(int worldIndex) {
    // Kill last action anyway
    if (lastAction_ != null) {
      lastAction_.Kill();
    }

    if (worldIndex <= 0) {
      lastAction_ = hideAEX.Play();
      return;
    }

    // The key is built from the world number, e.g. world 3 reads "world_title.world_3", and the
    // text is passed to the show script as "$title_str".
    string title = Locale.Text("world_title.world_" + worldIndex);
    lastAction_ = AE.Play(showAEX.Create(new Dictionary<string, object> {
      {"$title_str", title}
    }));
  }
}
