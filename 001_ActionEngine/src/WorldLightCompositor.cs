using UnityEngine;

/// <summary>
/// カメラ位置によって合成したライトを適用するクラス。
/// エディタ上では、ワールドオブジェクトごとにライトの内容を確認可能。
/// </summary>
[ExecuteInEditMode]
public class WorldLightCompositor : MonoBehaviour
{
    [SerializeField]
    private float threshold = 0.9f;

    [SerializeField]
    private Light shadowLight;
    [SerializeField]
    private Light frontLight;

    private World3DScene scene_;
    private WorldScroller scroller_;
    private bool editorMode_ = false;

    [Range(1, 10)]
    public int debug_worldIndex = 1;

    private WorldObject2[] __worldObjs_;

    void OnEnable()
    {
#if UNITY_EDITOR
        editorMode_ = !Application.isPlaying;
#endif
    }

    void Start()
    {
        if (!editorMode_)
        {
            scene_ = World3DScene.Instance;

            scroller_ = scene_.Scroller;
            scroller_.OnWorldScroll += UpdateLights;

            UpdateLights();
        }
    }

    void UpdateLights()
    {
        float composeProgress = 0f;
        WorldObject2 mainWorldObj = null;
        WorldObject2 subWorldObj = null;

        if (editorMode_)
        {
            mainWorldObj = ListExtensions.GetValue<WorldObject2>(__worldObjs_, debug_worldIndex - 1, null);
            if (mainWorldObj == null)
            {
                return;
            }
        }
        else
        {
            int mainIndex = scroller_.CurrentWorldIndex;
            float normalizedPos = scroller_.NormalizedPos;

            if (normalizedPos > threshold)
            {
                composeProgress = Mathf.Clamp01((normalizedPos - threshold) / (1 - threshold));
            }

            mainWorldObj = scene_.GetWorldObject(mainIndex);
            subWorldObj = scene_.GetWorldObject(mainIndex + 1);
        }

        WorldLights mainLights = mainWorldObj.Lights;
        WorldLights subLights = (subWorldObj != null) ? subWorldObj.Lights : mainLights;

        ComposeLight(this.shadowLight, mainLights.shadow, subLights.shadow, composeProgress);
        ComposeLight(this.frontLight, mainLights.front, subLights.front, composeProgress);
        ComposeAmbientLight(mainLights.ambient, subLights.ambient, composeProgress);
        ComposeFog(mainLights.fog, subLights.fog, composeProgress);
    }

    private void ComposeLight(Light target, Light a, Light b, float p)
    {
        target.intensity = Mathf.Lerp(a.intensity, b.intensity, p);
        target.color = Color.Lerp(a.color, b.color, p);
        target.shadowStrength = Mathf.Lerp(a.shadowStrength, b.shadowStrength, p);
        target.transform.rotation = Quaternion.Lerp(a.transform.rotation, b.transform.rotation, p);
    }

    private void ComposeAmbientLight(Light a, Light b, float p)
    {
        RenderSettings.ambientLight = Color.Lerp(a.color, b.color, p);
        RenderSettings.ambientIntensity = Mathf.Lerp(a.intensity, b.intensity, p);
    }

    private void ComposeFog(Color a, Color b, float p)
    {
        RenderSettings.fogColor = Color.Lerp(a, b, p);
    }
}
