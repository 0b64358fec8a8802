using UnityEngine;

/// <summary>
/// コンポーネントアタッチしているカメラが非表示カメラの場合カメラ単位の環境光変更ができないため、
/// 強制的にオーバーライドを行うクラス
/// </summary>
[RequireComponent(typeof(Camera))]
public sealed class CameraAmbientOverride : MonoBehaviour
{
  /// <summary>
  /// コンポーネントアタッチしているカメラが非表示カメラの場合カメラ単位の環境光変更ができないためフラグによりオーバーライドを行う
  /// </summary>
  private bool ambientApplied_ = false;
  /// <summary>
  /// 環境光を強制的に上げる値
  /// </summary>
  public Color ambientColor = Color.white;
  /// <summary>
  /// Applied only while this camera renders; RenderSettings is global, so it is swapped in before
  /// render and restored after.
  /// </summary>
  public float ambientIntensity = 1f;

  /// <summary>
  /// レンダリング前に呼び出される
  /// </summary>
  public void OnPreRender()
  {
    // 環境光
    orgAmbientColor_ = RenderSettings.ambientLight;
    // The current values are saved first so that OnPostRender can put back whatever other cameras
    // expect.
    orgAmbientIntensity_ = RenderSettings.ambientIntensity;
    RenderSettings.ambientLight = ambientColor;
    RenderSettings.ambientIntensity = ambientIntensity;
    ambientApplied_ = true;
  }

  /// <summary>
  /// レンダリング後に呼び出される
  /// </summary>
  public void OnPostRender()
  {
    // Skips the restore when OnPreRender did not run for this frame, so that stale saved values
    // are never written back.
    if (!ambientApplied_) {
      return;
    }

    // 元の環境光に戻す
    RenderSettings.ambientLight = orgAmbientColor_;
    RenderSettings.ambientIntensity = orgAmbientIntensity_;

    ambientApplied_ = false;
  }

  /// <summary>
  /// レンダリング前の環境光
  /// </summary>
  private Color orgAmbientColor_;
  /// <summary>
  /// レンダリング前の環境光
  /// </summary>
  private float orgAmbientIntensity_;
}
