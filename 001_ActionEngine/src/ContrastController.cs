/*
 * Turns the contrast value into a 256x1 grayscale lookup texture and publishes it as a global
 * shader texture, together with a global flag that shaders read to decide whether to apply it.
 * Awake creates the texture and property ids before OnEnable fills and binds them. Update rebuilds
 * the curve whenever contrast changes, so tweening the field from another script refreshes the
 * texture every frame. The last instance to wake becomes the static instance.
 */
using UnityEngine;

/// <summary>
/// コントラストを制御するクラス
/// </summary>
public class ContrastController : MonoBehaviour
{
  /// <summary>
  /// コントラストの指定値
  /// </summary>
  [Range(-50, +100)]
  public float contrast;

  /// <summary>
  /// インスタンスプロパティ
  /// </summary>
  public static ContrastController instance
  {
    get {
      return instance_;
    }
  }

  /// <summary>
  /// インスタンス
  /// </summary>
  private static ContrastController instance_;

  /// <summary>
  /// 前のコントラスト値のキャッシュ
  /// </summary>
  private float old_contrast_;

  /// <summary>
  /// コントラスト等をフィルターで当てはめるためにコントラストに合わせて指定したテクスチャ
  /// </summary>
  private Texture2D rgb_filtered_tex_;
  private int rgbFilterTexId_;
  private int applyId_;

  /// <summary>
  /// 初期化
  /// </summary>
  private void Awake()
  {
    instance_ = this;
    CheckResources();
  }

  /// <summary>
  /// 終了処理
  /// </summary>
  private void OnDestroy()
  {
    // テクスチャの破棄
    if (rgb_filtered_tex_ != null) {
      DestroyImmediate(rgb_filtered_tex_);
    }
  }

  /// <summary>
  /// リソースの初期化
  /// </summary>
  private void CheckResources()
  {
    // テクスチャ生成
    if (!rgb_filtered_tex_) {
      // One texel per input level 0..255, stored linear; clamp keeps lookups at the edges from
      // wrapping around.
      rgb_filtered_tex_ = new Texture2D(256, 1, TextureFormat.RGB24, false, true);
    }
    rgb_filtered_tex_.hideFlags = HideFlags.DontSave;
    rgb_filtered_tex_.wrapMode = TextureWrapMode.Clamp;
    rgbFilterTexId_ = Shader.PropertyToID("Contrast_RgbFilterTex");
    applyId_ = Shader.PropertyToID("Contrast_Apply");
  }

  /// <summary>
  /// 有効時初期化
  /// </summary>
  private void OnEnable()
  {
    UpdateParameters();

    // 全体に渡る情報のセット
    // ColorGradeフィルターで指定テクスチャ情報を得て,そのテクスチャからコントラストを取得する
    Shader.SetGlobalTexture(rgbFilterTexId_, rgb_filtered_tex_);
    Shader.SetGlobalFloat(applyId_, 1.0f);
  }

  /// <summary>
  /// 無効時初期化
  /// </summary>
  private void OnDisable()
  {
    // Unbinding the texture and zeroing the flag turns the effect off for every shader.
    Shader.SetGlobalTexture(rgbFilterTexId_, null);
    Shader.SetGlobalFloat(applyId_, 0.0f);
  }

  /// <summary>
  /// 指定したX座標のY値を求める
  /// </summary>
  /// <param name="curve">ベジェ曲線</param>
  /// <param name="x">X座標</param>
  /// <param name="t">ベジェ曲線Tパラメータ</param>
  /// <param name="delta">Deltaパラメータ</param>
  private float FindYFromCurve(BezierCurve curve, float x, ref float t, float delta)
  {
    // Steps t by delta until the curve's x is within 0.1 of the target; overshooting reverses the
    // direction and halves the step, otherwise the step is kept. t is passed by ref so the next
    // pixel's search resumes where this one stopped.
    t += delta;
    var pos = curve.calculatePoint(t);
    if (Mathf.Abs(pos.x - x) < 0.1f) {
      return pos.y;
    }

    if (pos.x < x) {
      if (delta > 0f) {
        return FindYFromCurve(curve, x, ref t, Mathf.Abs(delta));
      }
      else {
        return FindYFromCurve(curve, x, ref t, Mathf.Abs(delta) / 2f);
      }
    }
    else {
      if (delta < 0f) {
        return FindYFromCurve(curve, x, ref t, -Mathf.Abs(delta));
      }
      else {
        return FindYFromCurve(curve, x, ref t, -Mathf.Abs(delta) / 2f);
      }
    }
  }

  /// <summary>
  /// フィルターパラメータの切り替え
  /// </summary>
  public void UpdateParameters()
  {
    // コントラスト用ベジェ曲線を計算
    float grain = (((contrast + 50.0f) / 150.0f) * 60.0f) - 20.0f;

    // grain maps contrast -50..100 to -20..40. At contrast 0 grain is 0 and every control point
    // has x equal to y, so the curve is the identity; at 100 grain is 40, giving (168,88) and
    // (88,168), an S-curve that darkens shadows and lifts highlights.
    var bezierCurve = new BezierCurve(new Vector2(0.0f, 0.0f),
                                      new Vector2(128.0f + grain, 128.0f - grain),
                                      new Vector2(128.0f - grain, 128.0f + grain),
                                      new Vector2(255.0f, 255.0f));

    // ここでコントラストをY値で取得している.
    // 逆にY値からコントラストの値を探して塗っても良い
    var t = 0.0f;
    for (var i = 0; i < 256; i++) {
      float index = i;
      float value = 0f;
      // The two ends are pinned to 0 and 255 rather than searched.
      if (i == 0) {
        value = 0f;
      }
      else if (i == 255) {
        value = 255f;
      }
      else {
        value = FindYFromCurve(bezierCurve, index, ref t, 0.0039215686274509803921568627451f);
      }
      float color = value / 255f;
      if (color < 0.0f) {
        color = 0.0f;
      }
      else if (color > 1.0f) {
        color = 1.0f;
      }
      rgb_filtered_tex_.SetPixel(i, 0, new Color(color, color, color));
    }

    // テクスチャに反映
    rgb_filtered_tex_.Apply();
  }

  /// <summary>
  /// 更新
  /// </summary>
  public void Update()
  {
    if ((old_contrast_ != contrast) && (rgb_filtered_tex_ != null)) {
      UpdateParameters();
      old_contrast_ = contrast;
    }
  }
}
