/*
 * Builds and places a direction indicator made of a head and a body that stretches to a given
 * length. Initialize must run before the other methods. It creates a dynamic mesh owned by this
 * component, sizes the indicator to 6 and hides both renderers. UpdateDirectionSize rebuilds the
 * body quad and moves the head only when the requested length changes. OnDestroy releases the
 * mesh.
 */
using DG.Tweening;
using UnityEngine;

public class Direction : MonoBehaviour
{
    [SerializeField] private Transform head;
    [SerializeField] private Transform body;

    [SerializeField] private ColorMultiplier headColor;
    [SerializeField] private ColorMultiplier bodyColor;

    [SerializeField] private Renderer headRdr;
    [SerializeField] private Renderer bodyRdr;

    MeshFilter bodyMeshFilter_;
    Mesh mesh_;

    #region Procedural Meshes

    /// <summary>
    /// A unit quad centred on the origin in the XY plane, shared by every body mesh that
    /// CreateBodyQuad builds.
    /// </summary>
    static readonly Vector3[] verts_ = new [] { v(-0.5f, 0.5f, 0), v(0.5f, 0.5f, 0), v(-0.5f, -0.5f, 0), v(0.5f, -0.5f, 0) };
    static Vector3 v(float x, float y, float z) { return new Vector3(x, y, z);}
    static Vector2 v(float x, float y) { return new Vector2(x, y); }

    static void CreateBodyQuad(Mesh mesh, float size)
    {
        mesh.Clear();
        mesh.vertices = verts_;
        // V runs from 0 to size, so the texture coordinate along the quad grows with the length
        // passed in instead of stopping at 1.
        mesh.uv = new[] { v(1, size), v(0, size), v(1, 0), v(0, 0) };
        mesh.normals = new[] { v(0, 0, -1), v(0, 0, -1), v(0, 0, -1), v(0, 0, -1) };
        // Two triangles, 0-1-2 and 1-3-2, cover the four corners.
        mesh.triangles = new [] { 0, 1, 2, 1, 3, 2 };
    }
    #endregion

    #region Initialize / Destroy

    public void Initialize()
    {
        bodyMeshFilter_ = body.GetComponent<MeshFilter>();
        mesh_ = new Mesh {hideFlags = HideFlags.DontSave};
        mesh_.MarkDynamic();

        UpdateDirectionSize(6.0f);

        SetVisibility(false);
    }

    void OnDestroy()
    {
        if (mesh_ != null) DestroyImmediate(mesh_);
    }
    #endregion

    public Color cHeadColor { get { return headColor.color; } set { headColor.color = value; } }
    public Color cBodyColor { get { return bodyColor.color; } set { bodyColor.color = value; } }

    public void SetBodyActive(bool visible)
    {
        bodyColor.gameObject.SetActive(visible);
    }

    public void SetVisibility(bool visible)
    {
        headRdr.enabled = visible;
        bodyRdr.enabled = visible;
    }

    public void SetPosition(Quaternion rotation, Vector3 position)
    {
        transform.rotation = rotation;
        transform.position = position;
    }

    /// <summary>
    /// Starts at -1 so that the first size requested, 6 from Initialize, is never equal to it and
    /// always triggers a rebuild.
    /// </summary>
    float oldSize = -1;

    public void UpdateDirectionSize(float size)
    {
        if (oldSize == size)
        {
            return;
        }

        oldSize = size;

        // The body is 2 units shorter than size, and the head sits beyond it. For size 6, the
        // quad's V reaches 4, the body scales to 4 on local Y, and the head moves to local z (6 -
        // 1.5) / 2 + 0.25 = 2.5.
        CreateBodyQuad(mesh_, size - 2.0f);
        bodyMeshFilter_.sharedMesh = mesh_;
        body.localScale = new Vector3(1,size-2,1);
        body.localPosition = new Vector3(0f, 0f, 0f);

        head.localPosition = new Vector3(0f, 0f, ((size - 1.5f) / 2) + 0.25f);
    }
}
