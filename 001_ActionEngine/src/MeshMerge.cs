/*
 * Bakes the static child meshes into one mesh on this object's own MeshFilter, with one submesh
 * per distinct material. Child meshes are grouped by their renderer's shared material and combined
 * per material. Those results are then combined without merging, so submesh i lines up with
 * material i in the array set on this renderer. Merged children have their renderers disabled, and
 * Test runs the merge.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshMerge : TestBehaviour
{
    public void MergeChildrens()
    {
        List<Material> materials = new List<Material>();
        List<List<CombineInstance>> combineLists = new List<List<CombineInstance>>();

        var parentFilter = GetComponent<MeshFilter>();
        // Cleared first, because GetComponentsInChildren also returns this object's own filter,
        // which the null check below then skips.
        parentFilter.sharedMesh = null;

        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter mf in meshFilters)
        {
            if (mf.sharedMesh == null)
                continue;

            // Only objects flagged static are merged; the others keep their renderers on.
            if (!mf.gameObject.isStatic)
                continue;

            Renderer render = mf.GetComponent<MeshRenderer>();
            Transform trans = mf.transform;

            var mat = render.sharedMaterial;
            int index = materials.IndexOf(mat);
            if (index < 0)
            {
                index = materials.Count;
                materials.Add(mat);
                combineLists.Add(new List<CombineInstance>());
            }

            var combine = combineLists[index];
            var ci = new CombineInstance();
            ci.mesh = mf.sharedMesh;
            // Puts each child's vertices in this object's local space, since the result is drawn
            // with this object's transform.
            ci.transform = transform.worldToLocalMatrix * trans.localToWorldMatrix;
            combine.Add(ci);
            render.enabled = false;
        }

        List<CombineInstance> combines = new List<CombineInstance>();

        for (int i = 0, max = combineLists.Count; i < max; ++i)
        {
            var list = combineLists[i];
            Mesh mesh = new Mesh();
            mesh.CombineMeshes(list.ToArray());

            var ci = new CombineInstance();
            ci.mesh = mesh;
            ci.transform = Matrix4x4.identity;
            combines.Add(ci);
        }

        Mesh myMesh = new Mesh();
        // mergeSubMeshes false keeps one submesh per material group; useMatrices true applies the
        // identity transforms.
        myMesh.CombineMeshes(combines.ToArray(), false, true);
        parentFilter.sharedMesh = myMesh;

        var renderer = GetComponent<Renderer>();
        renderer.sharedMaterials = materials.ToArray();
    }

    public override void Test()
    {
        MergeChildrens();
    }
}
