/*
 * Overwrites one mesh with another mesh's vertex attributes and per-submesh triangles.
 */
using UnityEngine;

public static class MeshUtility
{
    public static void CopyMesh(Mesh src, Mesh dest)
    {
        // Clearing first lets a shorter vertex array be assigned without old triangles indexing
        // past its end. Vertices are set before SetTriangles for the same reason.
        dest.Clear();

        dest.vertices = src.vertices;
        dest.uv = src.uv;
        dest.uv2 = src.uv2;
        dest.uv3 = src.uv3;
        dest.uv4 = src.uv4;
        dest.normals = src.normals;
        dest.colors = src.colors;
        dest.tangents = src.tangents;
        dest.subMeshCount = src.subMeshCount;
        for (int i = 0; i < src.subMeshCount; ++i) {
            dest.SetTriangles(src.GetTriangles(i), i);
        }
    }
}
