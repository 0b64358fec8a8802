/*
 * Builds the world map when Initialize is called: it resolves the world data, player game and
 * gaming bridge services from Locator, collects every WorldObject2 and BossObject child, sets each
 * world's gray level from whether it is playable and opened, and places the coming-soon marker
 * past the last playable world. Index i of the world list holds world i+1, and all the level, gate
 * and world lookups walk that list in order. Friends' progress markers are rebuilt whenever the
 * bridge's auth status changes, and OnDestroy removes that subscription.
 */
using UnityEngine;
using System.Collections.Generic;

using Backpack;
using SocialGaming;

public sealed class WorldMap : MonoBehaviour {
  //========================================================================
  public const int MAX_FRIENDS_PER_LEVEL = 3;

  [SerializeField]
  private Transform comingSoon = null;

  [SerializeField]
  private float comingSoonMargin = 15f;

  WorldDataManager worldDataManager_;
  PlayerGameService gameService_;
  IGamingBridge gamingBridge_;

  /// <summary>
  /// Filled in hierarchy order by InitializeWorldObjs. WorldObjects returns this same list rather
  /// than a copy, so callers see and can change it.
  /// </summary>
  readonly List<WorldObject2> worldObjs_ = new List<WorldObject2>();
  readonly List<BossObject> bossObjs_ = new List<BossObject>();
  /// <summary>
  /// Remembers which level objects got friends, so the next update clears only those before
  /// rebuilding.
  /// </summary>
  readonly HashSet<LevelObject2> levelObjectsWithFriends_ = new HashSet<LevelObject2>();

  //========================================================================
  //-----------------------------------------------------------------------
  public Transform ComingSoon { get; private set; }

  //-----------------------------------------------------------------------
  public List<WorldObject2> WorldObjects {
    get { return worldObjs_; }
  }

  //-----------------------------------------------------------------------
  public List<BossObject> BossObjects {
    get { return bossObjs_; }
  }

  //-----------------------------------------------------------------------
  public void Initialize() {
    worldDataManager_ = Locator.Resolve<WorldDataManager>();
    gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
    gamingBridge_ = Locator.Resolve<IGamingBridge>();

    InitializeWorldObjs();
    InitializeBossObjs();
    ComingSoon = comingSoon;
    SetupComingSoon();

    // Subscribed only after the world objects are initialized, because the handler looks up level
    // objects through them. The direct call then covers the auth state at start-up.
    gamingBridge_.OnAuthStatusChanged += UpdateFriendsProgresses;
    UpdateFriendsProgresses();
  }

  //-----------------------------------------------------------------------
  private void OnDestroy() {
    // Unsubscribes so the bridge no longer calls back into a destroyed map.
    gamingBridge_.OnAuthStatusChanged -= UpdateFriendsProgresses;
  }

  //-----------------------------------------------------------------------
  void UpdateFriendsProgresses() {
    // Old markers are cleared first, so a logout leaves none behind and a second authorization
    // does not add friends twice.
    foreach (var levelObj in levelObjectsWithFriends_) {
      levelObj.ClearFriends();
    }
    levelObjectsWithFriends_.Clear();

    if (!gamingBridge_.IsAuthorized()) {
      return;
    }

    gamingBridge_.GetProgresses().Then((List<ProgressInfo> progresses) => {
      // The progress result may arrive after this component was destroyed; Unity's overloaded ==
      // reports a destroyed object as null.
      if (this == null) {
        return;
      }
      int lastLevel = worldDataManager_.GetLastPlayableLevel();
      for (int i = 0; i < progresses.Count; i++) {
        var progress = progresses[i];
        // A friend beyond the last playable level is shown on that last level, e.g. last level 120
        // and friend at 150 gives 120.
        int level = Mathf.Min(lastLevel, progress.worldLevel);
        // GetLevelObject returns null for a level no world holds or a hidden level object, so that
        // friend is dropped.
        var levelObj = GetLevelObject(level);
        if (levelObj == null) {
          continue;
        }
        if (levelObj.GetFriendsCount() >= MAX_FRIENDS_PER_LEVEL) {
          continue;
        }
        levelObj.InsertFriend(progress.gameId);
        levelObjectsWithFriends_.Add(levelObj);
      }

      // After all inserts, each affected level puts the player's own pin, if it has one, at
      // position 0 of its pin stack, then lays the stack out again.
      foreach (var levelObj in levelObjectsWithFriends_) {
        var pin = levelObj.GetComponentInChildren<PlayerPin>();
        if (pin != null) {
          levelObj.InsertToPinStack(pin.transform, 0);
        }
        levelObj.RelayoutPinStack(false);
      }
    }).Run();
  }

  //-----------------------------------------------------------------------
  void InitializeWorldObjs() {
    // Passing the list makes Unity fill it in place; true includes inactive children, so worlds
    // that are switched off still get an index.
    GetComponentsInChildren<WorldObject2>(true, worldObjs_);
    for (int i = 0; i < worldObjs_.Count; i++) {
      int world = i + 1;
      // A world that is not playable gets no start level, so it builds no level objects, and it is
      // drawn fully gray.
      if (!worldDataManager_.IsPlayableWorld(world)) {
        worldObjs_[i].Initialize(world, null);
        worldObjs_[i].Gray = 1f;
      } else {
        var worldData = worldDataManager_.GetWorldData(world);
        // Missing world data gives -1 as the first level, and the open check then runs for that
        // value.
        int firstLevel = worldData == null ? -1 : worldData.FirstLevel;
        worldObjs_[i].Initialize(world, firstLevel);
        bool opened = gameService_.IsOpenOrCompleted(LevelId.WorldLevel(firstLevel));
        // Gray 0 when the first level is open or completed, otherwise 1; the Gray setter pushes
        // the value into the world's materials at once.
        worldObjs_[i].Gray = opened ? 0 : 1;
      }
    }
  }

  //-----------------------------------------------------------------------
  void InitializeBossObjs() {
    GetComponentsInChildren<BossObject>(true, bossObjs_);
    for (int i = 0; i < bossObjs_.Count; i++) {
      var bossObj = bossObjs_[i];
      bossObj.Initialize();
    }
  }

  //-----------------------------------------------------------------------
  void SetupComingSoon() {
    // The marker goes after the last playable world, e.g. an EndPosition z of 500 with the default
    // margin of 15 puts it at z 515.
    int lastWorld = worldDataManager_.GetLastPlayableWorld();
    var worldObj = GetWorldObject(lastWorld);
    // With no matching world object, the marker is hidden and left where it is.
    if (worldObj == null) {
      comingSoon.gameObject.SetActive(false);
      return;
    }

    float endZ = worldObj.EndPosition.z;
    Vector3 pos = comingSoon.position;
    pos.z = endZ + comingSoonMargin;
    comingSoon.position = pos;

    // Registering the marker's renderers with that world makes them share its gray materials;
    // ApplyMaterialProperties then pushes the current gray to them.
    var renderers = comingSoon.GetComponentsInChildren<MeshRenderer>();
    for (int i = 0; i < renderers.Length; i++) {
      worldObj.AddReplacableRenderer(renderers[i]);
    }
    worldObj.ApplyMaterialProperties();
  }

  //-----------------------------------------------------------------------
  public WorldObject2 FindWorldObjectByLevel(int startLevel) {
    // Matches only a world's exact first level. Worlds initialized without a start level keep
    // StartLevel 0.
    for (int i = 0; i < worldObjs_.Count; i++) {
      var worldObj = worldObjs_[i];
      if (worldObj.StartLevel == startLevel) {
        return worldObj;
      }
    }
    return null;
  }

  //-----------------------------------------------------------------------
  public WorldObject2 GetWorldObject(int world) {
    // The world number is 1-based, so world 1 reads index 0.
    return ListExtensions.GetValue<WorldObject2>(worldObjs_, world - 1, null);
  }

  //-----------------------------------------------------------------------
  public void RefreshLevelObjectsDisplay() {
    for (int i = 0; i < worldObjs_.Count; i++) {
      worldObjs_[i].RefreshLevelObjectsDisplay();
    }
  }

  //-----------------------------------------------------------------------
  public LevelObject2 GetLevelObject(int level) {
    // The first world that reports an active level object for this number wins.
    for (int i = 0; i < worldObjs_.Count; i++) {
      var levelObj = worldObjs_[i].GetLevelObject(level);
      if (levelObj != null) {
        return levelObj;
      }
    }
    return null;
  }

  //-----------------------------------------------------------------------
  public GateObject2 GetGateObject(int level) {
    // Same search as for levels, returning the first world's gate whose Level matches.
    for (int i = 0; i < worldObjs_.Count; i++) {
      var gateObj = worldObjs_[i].GetGateObject(level);
      if (gateObj != null) {
        return gateObj;
      }
    }
    return null;
  }
}
