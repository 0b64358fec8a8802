/*
 * Output slot that a modifier writes into: mesh, shadow mesh, material, rotation and extra scale
 * for each side. Clear resets every field to its initial value, so one instance can be reused.
 */
using UnityEngine;

public sealed class PlatformModification
{
    public Mesh mesh;

    public Mesh shadowMesh;

    public Material material;

    public Quaternion rotation = Quaternion.identity;

    public float frontScaleAdd;

    public float backScaleAdd;

    public float leftScaleAdd;

    public float rightScaleAdd;

    public PlatformModification()
    {
    }

    public void Clear()
    {
        mesh = null;
        shadowMesh = null;
        material = null;
        rotation = Quaternion.identity;
        frontScaleAdd = 0.0f;
        backScaleAdd = 0.0f;
        leftScaleAdd = 0.0f;
        rightScaleAdd = 0.0f;
    }
}
