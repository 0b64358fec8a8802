/*
 * Displays one mascot by copying its mesh and its local position, rotation and scale from the
 * mascot resource onto the model.
 */
using UnityEngine;

public sealed class SetMascotItem : MonoBehaviour
{
    [SerializeField] Transform pivot;
    [SerializeField] Transform modelTr;
    [SerializeField] MeshFilter modelMf;

    public void ChangeMascot(string mascotId)
    {
        // The provider is resolved on every call rather than cached.
        var mascotProvider = Backpack.Locator.Resolve<DataManager>().GetProvider<MascotDataProvider>();
        var mascotRes = mascotProvider.GetResource(mascotId);
        modelMf.sharedMesh = mascotRes.displayMesh;
        modelTr.localPosition = mascotRes.position;
        modelTr.localEulerAngles = mascotRes.rotation;
        modelTr.localScale = mascotRes.scale;
    }
}
