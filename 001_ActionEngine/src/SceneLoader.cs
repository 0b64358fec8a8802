/*
 * Runs scene changes through one persistent instance behind static members. Load notifies
 * OnLoadScene; the instance then shows a loading overlay with a random tip and a banner, saves
 * state, loads the scene asynchronously, optionally waits for NotifySceneLoaded, and hides the
 * overlay. workingParam_ is non-null for the whole transition; IsLoading reports this, and it
 * makes a second Load during the transition a no-op. The static params keep the current and
 * previous scene names and payloads.
 */
using DG.Tweening;
using RemoteLogger;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class SceneLoader : MonoBehaviour
{
  public static event Action<string> OnLoadScene;

  public static bool IsLoading
  {
    get {
      // False before any instance has woken.
      if (instance_ == null) { return false; }

      return instance_.workingParam_ != null;
    }
  }

  public static object CurrentPayload
  {
    get {
      if (currentParam_ == null) { return null; }

      return currentParam_.Payload;
    }
  }

  public static string CurrentScene
  {
    get {
      if (currentParam_ == null) { return null; }

      return currentParam_.SceneName;
    }
  }

  public static string LastScene
  {
    get {
      if (lastParam_ == null) { return null; }

      return lastParam_.SceneName;
    }
  }

  /// <summary>
  /// 再読み込み
  /// </summary>
  public static void Reload(object newPayload = null)
  {
    // Reloads the active scene, keeping the current payload unless a new one is given.
    var payload = newPayload != null ? newPayload : CurrentPayload;
    Load(SceneManager.GetActiveScene().name, payload);
  }

  /// <summary>
  /// 指定シーンをロードする
  /// </summary>
  public static void Load(string sceneName, object payload = null)
  {
    // The event fires even when the load is then ignored because another one is running.
    if (OnLoadScene != null) {
      OnLoadScene(sceneName);
    }
    instance_.LoadScene(sceneName, payload);
  }

  public static void NotifySceneLoaded()
  {
    instance_._NotifySceneLoaded();
  }

  void Awake()
  {
    gameManager_ = Backpack.Locator.Resolve<GameManager>();
    premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();
    bannerAdHelper_ = Backpack.Locator.Resolve<BannerAdHelper>();
    instance_ = this;
    pivot.SetActive(false);
  }

  void LoadScene(string sceneName, object param)
  {
    if (workingParam_ != null) { return; }

    var newParam = new LoadParam(sceneName, param);
    // The previous current entry becomes the last one; sceneLoaded_ is reset so only a
    // notification for this load ends the wait below.
    lastParam_ = currentParam_;
    workingParam_ = newParam;
    currentParam_ = newParam;
    sceneLoaded_ = false;

    StartCoroutine(DoLoadScene(newParam, () => {
      workingParam_ = null;
    }));
  }

  private IEnumerator DoLoadScene(LoadParam param, Action onComplete)
  {
    pivot.SetActive(true);

    var tip = tipProvider.PickTip();

    display.SetTipText(tip.text);
    display.SetTipIcon(tip.icon);
    ShowBanner();
    yield return display.Coroutine_Show();
    LogMediator.LogEvent("scene", "load", param.SceneName);

    // リスタートを視聴したときの処理
    gameManager_.SavePersistentStates(true);

    // Tweens are killed before loading and again right before activation.
    DOTween.KillAll();
    RemoteLogger.Logger.Instance.TrySubmitLogs();

    AsyncOperation loadOp = SceneManager.LoadSceneAsync(param.SceneName);
    // With activation held, progress stops at 0.9 until activation is allowed; the
    // allowSceneActivation check makes the activation block run once.
    loadOp.allowSceneActivation = false;
    while (true) {
      var readyToActivate = loadOp.progress >= 0.9f && !loadOp.allowSceneActivation;
      if (readyToActivate) {
        DOTween.KillAll();
        LogMediator.LogEvent("scene", "loaded", param.SceneName);
        loadOp.allowSceneActivation = true;
      }

      if (loadOp.isDone) { break; }

      yield return null;
    }

    var sceneObj = FindObjectOfType<SceneBehaviourBase>();
    // Lazy-finishable scenes keep the overlay up until they call NotifySceneLoaded.
    if (sceneObj != null && sceneObj.IsLazyFinishable()) {
      while (!sceneLoaded_) {
        yield return null;
      }
    }

    // リスタートを視聴したときの処理
    Time.timeScale = 1f;

    yield return null;

    HideBanner();
    yield return display.Coroutine_Hide();
    // An unscaled wait, so the input delay holds whatever the timescale is; pivot and
    // workingParam_ are cleared only after it.
    yield return Co.WithPermanent.WaitForUnscaledSeconds(inputDelayAfterLoad);

    pivot.SetActive(false);

    if (onComplete != null) {
      onComplete();
    }
  }

  public void _NotifySceneLoaded()
  {
    sceneLoaded_ = true;
  }

  class LoadParam
  {
    public LoadParam(string sceneName, object payload)
    {
      SceneName = sceneName;
      Payload = payload;
    }

    public string SceneName { get; private set; }
    public object Payload { get; private set; }
  }

  private void ShowBanner()
  {
    // Premium users get no banner.
    if (premiumChecker_.IsPremiumVersion) { return; }

    bannerAdHelper_.Show();
  }

  private void HideBanner()
  {
    if (premiumChecker_.IsPremiumVersion) { return; }

    bannerAdHelper_.Hide();
  }

  private static LoadParam lastParam_;
  private static LoadParam currentParam_ = null;
  private static SceneLoader instance_;

  [SerializeField]
  private GameObject pivot;
  [SerializeField]
  private float inputDelayAfterLoad = 0.2f;
  [SerializeField]
  private SceneLoaderDisplay display;

  private GameManager gameManager_;
  private PremiumChecker premiumChecker_;
  private BannerAdHelper bannerAdHelper_;
  private LoadParam workingParam_;
  private bool sceneLoaded_;

  [SerializeField]
  private TipProvider tipProvider;
}
