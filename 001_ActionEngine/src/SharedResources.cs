using UnityEngine;

/// <summary>
/// Resources shared by the map objects: the billboard variant of each material that has one
/// (billboardMaterials[i] stands for sourceMaterials[i]).
/// </summary>
public sealed class SharedResources : MonoBehaviour
{
    [SerializeField]
    private Material[] sourceMaterials = new Material[0];
    [SerializeField]
    private Material[] billboardMaterials = new Material[0];

    private static SharedResources instance_;

    /// <summary>
    /// The scene's object, or a new one without billboard materials when the scene has none.
    /// </summary>
    public static SharedResources instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = FindObjectOfType<SharedResources>();
                if (instance_ == null)
                {
                    instance_ = new GameObject("SharedResources").AddComponent<SharedResources>();
                }
            }

            return instance_;
        }
    }

    /// <summary>
    /// The billboard variant of material, or null when it has none.
    /// </summary>
    public Material GetBillboardMaterial(Material material)
    {
        if (material == null)
        {
            return null;
        }

        var count = Mathf.Min(sourceMaterials.Length, billboardMaterials.Length);
        for (var i = 0; i < count; ++i)
        {
            if (sourceMaterials[i] == material)
            {
                return billboardMaterials[i];
            }
        }

        return null;
    }
}
