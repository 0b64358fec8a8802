/*
 * Builds the scene's sky background and keeps it sized to the camera. Start reads the active theme
 * from GameScene and puts its sky sprite on the renderer. It then empties the layer container,
 * fills it with one pooled parallax layer per theme sky layer, and last publishes itself as the
 * static instance. LateUpdate rescales the sky sprite every frame so it covers the camera's view
 * at the sky's depth.
 */
using UnityEngine;

public sealed class SkySystem : MonoBehaviour
{
    public SpriteRenderer skyRenderer;
    public ColorMultiplier skyColor;

    [SerializeField]
    private Transform layerContainer;


    public static SkySystem instance {
        get; private set;
    }


    private ThemePackage theme_;
    private Camera mainCam_;

    void Start()
    {
        theme_ = GameScene.instance.ActiveTheme;
        mainCam_ = Camera.main;

        skyRenderer.sprite = theme_.sky;

        ClearLayerContainer();
        CreateSkyLayers();

        // Set last, so SkySystem.instance stays null until the layers have been built.
        instance = this;
    }


    private void LateUpdate()
    {
        if (skyRenderer == null || mainCam_ == null) return;

        var worldToLocal = mainCam_.transform.worldToLocalMatrix;
        var skyBackZ = worldToLocal.MultiplyPoint3x4(skyRenderer.transform.position).z;

        var topRight = worldToLocal.MultiplyPoint3x4(mainCam_.ViewportToWorldPoint(
            new Vector3(1.0f, 1.0f, skyBackZ)));
        
        var bottomLeft = worldToLocal.MultiplyPoint3x4(mainCam_.ViewportToWorldPoint(
            new Vector3(0.0f, 0.0f, skyBackZ)));

        float width = topRight.x - bottomLeft.x + 0.1f;
        float height = topRight.y - bottomLeft.y + 0.1f;
        float size = skyRenderer.sprite.bounds.size.y;

        // Both axes divide by the sprite's height. Example: a 20.1 by 10.1 view, 0.1 margin
        // included, over a sprite 5 units tall gives a scale of (4.02, 2.02).
        skyRenderer.transform.localScale = new Vector3(width / size, height / size, 1.0f);
    }


    private void ClearLayerContainer()
    {
        // DestroyImmediate is needed here: Destroy defers removal to the end of the frame, so
        // childCount would not drop and the loop would not end.
        while (layerContainer.childCount > 0)
            DestroyImmediate(layerContainer.GetChild(0).gameObject);
    }


    private void CreateSkyLayers()
    {
        if (theme_ == null || theme_.skyLayers == null) return;

        for (var j = 0; j < theme_.skyLayers.Length; ++j)
        {
            var item = theme_.skyLayers[j];
            
            var go = ObjectPool.Default.GetObjectForType("SkyLayer", false, true);
            go.transform.SetParent(layerContainer, new Vector3(0, 0, j+1),
                Vector3.one, Quaternion.identity);
            var component = go.GetComponent<ParallaxBackground>();
            component.settings = item.parallaxBackground;

            var cloudPainters = go.GetComponentsInChildren<CloudPainter>(true);
            SetupCloudPainters(cloudPainters, item.cloudBrush);
        }
    }

    private void SetupCloudPainters(CloudPainter[] cloudPainters, CloudBrush brush)
    {
        for (int i = 0; i < cloudPainters.Length; ++i)
        {
            cloudPainters[i].brush = brush;
            // Clearing first means a pooled layer holds only the clouds painted with this theme's
            // brush.
            cloudPainters[i].ClearChildrens();
            cloudPainters[i].PaintClouds();
        }
    }
}
