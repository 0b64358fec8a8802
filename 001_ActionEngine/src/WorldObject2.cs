/*
 * Drives one world segment of the map. Initialize optionally replaces placeholder children with
 * pooled level and gate objects and binds them to level data. It then clones every child renderer
 * material whose name contains "World" into a per-world copy, so the "_Gray" shader value can
 * differ from world to world. It also gathers halos and script runners whose names start with "@",
 * and it subscribes to the scroller so the world is active only while the camera is near it.
 * Setting Gray pushes the value into the cloned materials and the halo alpha, and it starts the
 * "@" animations once gray is 0.8 or less. OnDestroy unsubscribes and destroys the cloned
 * materials.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Backpack;

[System.Serializable]
public class WorldLights {
  public Light ambient;
  public Light shadow;
  public Light front;
  public Color fog = Color.white;
}

[DisallowMultipleComponent]
public class WorldObject2 : MonoBehaviour {
  //========================================================================

  [SerializeField]
  private float gray = 0;

  [SerializeField]
  private Transform levelsTr = null;
  [SerializeField]
  private Transform levelsWithGateTr = null;

  [SerializeField]
  private BridgeCloud bridgeCloud = null;

  /// <summary>
  /// Length of the world along z; EndPosition is the world's position plus this on z.
  /// </summary>
  [SerializeField]
  private float size = 100.0f;

  [SerializeField]
  private WorldLights lights = null;

  GameConfig gameConfig_;

  WorldDataManager worldDataManager_;
  PlayerGameService gameService_;
  
  /// <summary>
  /// 0 means the "_Gray" property ID has not been looked up yet; UpdateMaterial fills it on first
  /// use.
  /// </summary>
  int grayId_ = 0;

  /// <summary>
  /// Clones keyed by the source material's name, shared by every renderer in this world that uses a
  /// material of that name.
  /// </summary>
  Dictionary<string, Material> materials_ = new Dictionary<string, Material>();

  List<LevelObject2> levelObjs_ = new List<LevelObject2>();
  List<GateObject2> gateObjs_ = new List<GateObject2>();
  List<HaloObject> halos_ = new List<HaloObject>();

  /// <summary>
  /// Renderers whose materials were already swapped, so a second registration is ignored.
  /// </summary>
  HashSet<MeshRenderer> replacedRenderers_ = new HashSet<MeshRenderer>();

  List<ActionEngine.AEScriptRunner> animAEXRunners_ = new List<ActionEngine.AEScriptRunner>();

  //========================================================================
  //-----------------------------------------------------------------------
  public float Size {
    get { return size; }
  }

  //-----------------------------------------------------------------------
  public Vector3 EndPosition {
    get { return transform.position + new Vector3(0, 0, size); }
  }

  //-----------------------------------------------------------------------
  public WorldLights Lights {
    get { return lights; }
  }

  //-----------------------------------------------------------------------
  public int World { get; private set; }
  public int StartLevel { get; private set; }

  public void Initialize(int world, int? startLevel = null) {
    gameConfig_ = Locator.Resolve<GameConfig>();
    worldDataManager_ = Locator.Resolve<WorldDataManager>();
    gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

    World = world;

    // Without a start level, no level or gate objects are built, and GetLevelObject returns null
    // for every level.
    if (startLevel.HasValue) {
      StartLevel = startLevel.Value;
      UpdateLevelObjects();
    }
    // Runs after the level objects are built, so renderers of pooled objects now parented inside
    // this hierarchy also get cloned materials.
    ReplaceMaterials();
    FindHalos();
    FindAEXRunners();

    bridgeCloud.Initialize(this);

    // World3DScene.Instance and its Scroller must exist by the time Initialize runs; the direct
    // call below sets the active state before any scroll happens.
    World3DScene.Instance.Scroller.OnWorldScroll += this.UpdateActiveState;
    UpdateActiveState();
  }

  //-----------------------------------------------------------------------
  private void OnDestroy() {
    var scene = World3DScene.Instance;
    if (scene != null && scene.Scroller != null) {
      scene.Scroller.OnWorldScroll -= this.UpdateActiveState;
    }
    // The clones are created with DontSave and owned only by this world, so they are destroyed
    // here along with it.
    foreach (var d in materials_.Values) {
      if (d == null) {
        continue;
      }
      DestroyImmediate(d);
    }
  }

  //-----------------------------------------------------------------------
  // Update gameObject.active based on camera position.
  void UpdateActiveState() {
    var scroller = World3DScene.Instance.Scroller;
    int curWorld = scroller.CurrentWorldIndex;
    float normalized = scroller.NormalizedPos;

    bool active = false;
    // World 3, for example, is active when the current world is 3, or 2 with at least 60%
    // progress, or 4 with at most 30% progress. Being an event handler, this keeps running while
    // the object is inactive.
    if (curWorld == World) {
      active = true;
    }
    if (curWorld == World - 1 && normalized >= 0.6f) {
      active = true;
    }
    if (curWorld == World + 1 && normalized <= 0.3f) {
      active = true;
    }
    gameObject.SetActive(active);
  }

  //-------------------------------------------------------------------------
  void UpdateLevelObjects() {
    bool isPremium = Locator.Resolve<PremiumChecker>().IsPremiumVersion;

    // Placeholders are collected and destroyed after the loop, and the child count is read once
    // beforehand. Destroying them inside the loop would shift GetChild indices, and pooled objects
    // appended as new children must not be visited.
    var removals = ListPool<GameObject>.Get();
    var levelsGroup = SelectLevelGroup(isPremium);
    var count = levelsGroup.childCount;
    for (int i = 0; i < count; i++) {
      var child = levelsGroup.GetChild(i);
      Transform childActual = null;
      // Only children named "#level" or "#gate" are replaced by a pooled object at the same
      // position; other children stay as they are.
      if (child.name == "#level") {
        var go = ObjectPool.Default.GetObjectForType("LevelObject", false, true);
        levelObjs_.Add(go.GetComponent<LevelObject2>());
        childActual = go.transform;
      } else if (child.name == "#gate") {
        var go = ObjectPool.Default.GetObjectForType("GateObject", false, true);
        gateObjs_.Add(go.GetComponent<GateObject2>());
        childActual = go.transform;
      }
      if (childActual != null) {
        childActual.SetParent(levelsGroup);
        childActual.position = child.position;
        removals.Add(child.gameObject);
      }
    }
    for (int i = 0; i < removals.Count; i++) {
      DestroyImmediate(removals[i]);
    }

    // Level numbers follow child order from StartLevel, e.g. StartLevel 21 makes the third level
    // object level 23. A level without data is hidden, which GetLevelObject then treats as absent.
    for (int i = 0; i < levelObjs_.Count; i++) {
      int level = i + StartLevel;
      var levelObj = levelObjs_[i];
      var levelId = LevelId.WorldLevel(level);
      var levelData = worldDataManager_.GetLevelData(levelId);
      var levelState = gameService_.GetLevelState(levelId);
      if (levelData == null) {
        levelObj.gameObject.SetActive(false);
        continue;
      }
      levelObj.Initialize(levelData, levelState);
    }

    var gateData = worldDataManager_.GetAllGateDatas();
    // i walks the gate data and j the gate objects: data below StartLevel is skipped, and the loop
    // stops when gate objects run out. For example, StartLevel 21, gate data at 10, 30 and 45, and
    // one gate object binds that object to 30.
    for (int i = 0, j = 0; i < gateData.Count; i++) {
      var each = gateData[i];
      if (each.level < StartLevel) {
        continue;
      }
      if (gateObjs_.Count <= j) {
        break;
      }
      var gateObj = gateObjs_[j];
      var gateState = gameService_.GetGateState(LevelId.WorldLevel(each.level));
      gateObj.Initialize(each, gateState);
      j++;
    }

    ListPool<GameObject>.Release(removals);
  }

  //-------------------------------------------------------------------------
  Transform SelectLevelGroup(bool isPremium) {
    // A world without a gated layout always uses levelsTr and toggles nothing. Otherwise premium
    // shows levelsTr and hides the gated layout, and non-premium does the reverse.
    if (levelsWithGateTr == null) {
      return levelsTr;
    }

    levelsTr.gameObject.SetActive(isPremium);
    levelsWithGateTr.gameObject.SetActive(!isPremium);
    if (isPremium) {
      return levelsTr;
    }
    return levelsWithGateTr;
  }

  //-------------------------------------------------------------------------
  public Material GetReplacedMaterial(Material mat) {
    // The cache is keyed by name, so two different materials with the same name share one clone.
    // The "@" prefix lets AddReplacableRenderer recognize clones and skip them, and UpdateMaterial
    // gives a new clone the current gray.
    string name = mat.name;
    Material cachedMaterial = null;

    if (materials_.TryGetValue(name, out cachedMaterial)) {
      return cachedMaterial;
    }

    var newMaterial = new Material(mat);
    newMaterial.name = "@" + name;
    newMaterial.hideFlags = HideFlags.DontSave;
    materials_.Add(name, newMaterial);

    UpdateMaterial(newMaterial);
    return newMaterial;
  }

  //-----------------------------------------------------------------------
  void ReplaceMaterials() {
    var renderers = ListPool<MeshRenderer>.Get();
    GetComponentsInChildren<MeshRenderer>(true, renderers);
    for (int i = 0; i < renderers.Count; i++) {
      MeshRenderer renderer = renderers[i];
      AddReplacableRenderer(renderer);
    }
    ListPool<MeshRenderer>.Release(renderers);
  }

  //-------------------------------------------------------------------------
  public void AddReplacableRenderer(MeshRenderer rdr) {
    if (replacedRenderers_.Contains(rdr)) {
      return;
    }
    Material[] mats = rdr.sharedMaterials;
    for (int i = 0; i < mats.Length; i++) {
      Material mat = mats[i];
      // Only source materials named with "World" are swapped. The array is assigned back whole,
      // because Unity's sharedMaterials getter returns a copy.
      if (!mat.name.Contains("World")) {
        continue;
      }
      if (mat.name.StartsWith("@")) {
        continue;
      }
      mats[i] = GetReplacedMaterial(mat);
    }
    rdr.sharedMaterials = mats;
    replacedRenderers_.Add(rdr);
  }

  //-------------------------------------------------------------------------
  void FindHalos() {
    GetComponentsInChildren<HaloObject>(true, halos_);
  }

  //-------------------------------------------------------------------------
  void FindAEXRunners() {
    // Cleared first because the list is only ever refilled here.
    animAEXRunners_.Clear();
    var runners = GetComponentsInChildren<ActionEngine.AEScriptRunner>(true);
    foreach (var runner in runners) {
      if (!runner.name.StartsWith("@")) {
        continue;
      }

      animAEXRunners_.Add(runner);
    }
  }

  //-------------------------------------------------------------------------
  void EnsurePlayingAEX() {
    if (animAEXRunners_ == null || animAEXRunners_.Count <= 0) {
      return;
    }

    // The first runner stands in for all of them: if it is already playing, nothing is restarted.
    if (animAEXRunners_[0].IsPlaying()) {
      return;
    }

    for (int i = 0; i < animAEXRunners_.Count; ++i) {
      var each = animAEXRunners_[i];
      each.Play();
    }
  }

  //-------------------------------------------------------------------------
  public LevelObject2 GetLevelObject(int level) {
    // For example, StartLevel 21 and level 25 give index 4; out-of-range indices and hidden level
    // objects both return null.
    int index = level - StartLevel;
    if (index < 0 || index >= levelObjs_.Count) {
      return null;
    }
    var obj = levelObjs_[index];
    if (!obj.gameObject.activeSelf) {
      return null;
    }
    return obj;
  }

  //-------------------------------------------------------------------------
  public void RefreshLevelObjectsDisplay() {
    for (int i = 0; i < levelObjs_.Count; i++) {
      var levelObj = levelObjs_[i];
      if (!levelObj.gameObject.activeSelf) {
        continue;
      }
      levelObj.RefreshDisplay();
    }
  }

  // -------------------------------------------------------------------------
  public GateObject2 GetGateObject(int level) {
    for (int i = 0; i < gateObjs_.Count; i++) {
      var gateObj = gateObjs_[i];
      if (gateObj.Level == level) {
        return gateObj;
      }
    }
    return null;
  }

  //-------------------------------------------------------------------------
  public float Position {
    // The world's z coordinate, which WorldScroller offsets to get each world's scroll position.
    get { return transform.position.z; }
  }

  //=======================================================================
  public float Gray {
    get { return gray; }
    set {
      gray = value;
      ApplyMaterialProperties();
    }
  }

  //-------------------------------------------------------------------------
  public void ApplyMaterialProperties() {
    UpdateMaterials();
    UpdateHaloAlpha();
    // Animations start only once gray falls to 0.8 or below, and they are not stopped here when
    // gray rises again.
    if (gray <= 0.8f) {
      EnsurePlayingAEX();
    }
  }

  //-------------------------------------------------------------------------
  public void UpdateMaterials() {
    foreach (var mat in materials_.Values) {
      UpdateMaterial(mat);
    }
  }

  //-------------------------------------------------------------------------
  public void UpdateHaloAlpha() {
    var greySpread = GraySpreadController.Instance;
    var spreadValue = greySpread == null ? 0.0f : greySpread.graySpread;
    // For example, gray 0.2 with a spread of 0.3 gives alpha 0.5; the spread counts as 0 when no
    // controller exists, and the result is not clamped here.
    float alpha = 1.0f - (gray + spreadValue);

    for (int i = 0; i < halos_.Count; i++) {
      halos_[i].Alpha = alpha;
    }
  }

  void UpdateMaterial(Material replacedMaterial) {
    if (grayId_ == 0) {
      grayId_ = Shader.PropertyToID("_Gray");
    }

    replacedMaterial.SetFloat(grayId_, gray);
  }
}
