/*
 * Freezes the game view behind popups. When the first popup opens, it renders every
 * MainCamera-tagged camera once into a half-resolution texture, blurs it, disables those cameras
 * and shows the blurred image through outCamera. When no popup remains, it swaps back. It follows
 * PopupSystem's static open and dismiss events from Start until OnDestroy, and a system holding
 * nothing but a spinner does not count as open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ポップアップ時のベースのクラス
/// </summary>
public sealed class PopupBackground : MonoBehaviour
{
  [SerializeField]
  private List<Camera> targetCams_ = new List<Camera>(5);
  [SerializeField]
  private Camera outCamera;
  [SerializeField]
  private MeshRenderer outRenderer;
  [SerializeField]
  private Material blurMaterial;

  /// <summary>
  /// キャッシュ
  /// </summary>
  private RenderTexture renderTexture_;
  private Material outMaterial_;

  /// <summary>
  /// 初期化
  /// </summary>
  void Start()
  {
    targetCams_.Clear();
    foreach (var cam in Camera.allCameras) {
      if (cam.CompareTag("MainCamera")) {
        targetCams_.Add(cam);
      }
    }
    // Sorted by ascending depth, so cameras render in their normal compositing order and the last
    // one has the highest depth.
    targetCams_.Sort((a, b) => {
      return a.depth.CompareTo(b.depth);
    });

    // RenderTexture
    renderTexture_ = new RenderTexture(Screen.width / 2, Screen.height / 2, 24, RenderTextureFormat.ARGB32);
    // Half the screen size, e.g. 1920x1080 gives 960x540; DontSave keeps it out of scene saving,
    // so OnDestroy releases it explicitly.
    renderTexture_.hideFlags = HideFlags.DontSave;
    renderTexture_.Create();

    // Preprocess
    var tempTexture = GetTemporaryRenderTexture(renderTexture_);
    RenderTexture.ReleaseTemporary(tempTexture);

    // out
    outMaterial_ = new Material(outRenderer.sharedMaterial);
    outMaterial_.mainTexture = renderTexture_;
    outMaterial_.hideFlags = HideFlags.DontSave;
    outRenderer.sharedMaterial = outMaterial_;
    var outTransform = outRenderer.transform;
    // Width equals height times the camera aspect; e.g. height 10 at aspect 16/9 gives about 17.8.
    outTransform.SetScaleX(outTransform.localScale.y * outCamera.aspect);

    PopupSystem.OnAnyPopupOpen += OnAnyPopupOpen;
    PopupSystem.OnAnyPopupDismiss += OnAnyPopupDismiss;

    // 初面非表示
    Deactivate();
  }

  /// <summary>
  /// 終了処理
  /// </summary>
  void OnDestroy()
  {
    // RenderTexture
    if (renderTexture_ != null) {
      renderTexture_.Release();
      DestroyImmediate(renderTexture_);
      renderTexture_ = null;
    }

    // out
    if (outMaterial_ != null) {
      DestroyImmediate(outMaterial_);
      outMaterial_ = null;
    }

    PopupSystem.OnAnyPopupOpen -= OnAnyPopupOpen;
    PopupSystem.OnAnyPopupDismiss -= OnAnyPopupDismiss;
  }

  private void OnAnyPopupOpen()
  {
    // Only the first open captures; later opens while the background is shown keep the existing
    // image.
    if (!IsActivated()) {
      if (IsAnyPopupOpened()) {
        Activate();
      }
    }
  }

  private void OnAnyPopupDismiss()
  {
    if (IsAnyPopupOpened()) {
      return;
    }

    if (IsActivated()) {
      Deactivate();
    }
  }

  private bool IsAnyPopupOpened()
  {
    var systems = PopupSystem.Instances;

    // 1件もない場合はfalse
    for (var i = 0; i < systems.Count; i++) {
      var system = systems[i];
      var top = system.TopPopup;

      // スピンナーのみの場合は無視してこのシステムはnoneとする
      if (system.PopupCount == 1 && top is Spinner) {
        continue;
      }

      if (0 < system.PopupCount) {
        return true;
      }
    }

    return false;
  }

  private bool IsActivated()
  {
    return outCamera.enabled;
  }

  private void Activate()
  {
    if (targetCams_.Count <= 0) {
      return;
    }

    CanvasUpdateRegistry.preventUpdate = true;

    // All cameras draw into the same texture in depth order, each over the previous one, then
    // return to their own target and stop rendering live.
    for (var i = 0; i < targetCams_.Count; i++) {
      var targetCam = targetCams_[i];
      var orgRT = targetCam.targetTexture;
      targetCam.targetTexture = renderTexture_;
      targetCam.Render();
      targetCam.targetTexture = orgRT;
      targetCam.enabled = false;
    }

    CanvasUpdateRegistry.preventUpdate = false;

    FastBlur(renderTexture_);

    // outCamera takes the highest depth of the cameras it replaces.
    outCamera.depth = targetCams_.Last().depth;
    outCamera.enabled = true;
  }

  private void Deactivate()
  {
    if (targetCams_.Count <= 0) {
      return;
    }

    outCamera.enabled = false;
    for (var i = 0; i < targetCams_.Count; i++) {
      targetCams_[i].enabled = true;
    }
  }

  private void FastBlur(RenderTexture srcTex)
  {
    // Blit changes the active render texture, so it is restored in finally; errors are logged, not
    // rethrown.
    var orgRT = RenderTexture.active;
    try {
      var smallTex = GetTemporaryRenderTexture(srcTex);

      // Horizontal
      Graphics.Blit(srcTex, smallTex, blurMaterial, 0);

      // Vertical
      Graphics.Blit(smallTex, srcTex, blurMaterial, 1);

      RenderTexture.ReleaseTemporary(smallTex);
    }
    catch (Exception ex) {
      Debug.LogException(ex);
    }
    finally {
      RenderTexture.active = orgRT;
    }
  }

  private static RenderTexture GetTemporaryRenderTexture(RenderTexture srcTex)
  {
    return RenderTexture.GetTemporary(srcTex.width, srcTex.height, 0, RenderTextureFormat.ARGB32);
  }
}
