// Stand-in for the Unity engine (UnityEngine.Mesh, CombineInstance): plain mesh data (arrays, sub-meshes, combining).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertices_ = new Vector3[0];
        Vector3[] normals_ = new Vector3[0];
        Vector4[] tangents_ = new Vector4[0];
        Vector2[] uv_ = new Vector2[0];
        Vector2[] uv2_ = new Vector2[0];
        Vector2[] uv3_ = new Vector2[0];
        Vector2[] uv4_ = new Vector2[0];
        Color[] colors_ = new Color[0];
        List<int[]> subMeshes_ = new List<int[]> { new int[0] };

        public Mesh()
        {
            name = "";
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        // The getters return copies, as Unity's do.
        public Vector3[] vertices { get { return Copy(vertices_); } set { vertices_ = Copy(value); } }
        public Vector3[] normals { get { return Copy(normals_); } set { normals_ = Copy(value); } }
        public Vector4[] tangents { get { return Copy(tangents_); } set { tangents_ = Copy(value); } }
        public Vector2[] uv { get { return Copy(uv_); } set { uv_ = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(uv2_); } set { uv2_ = Copy(value); } }
        public Vector2[] uv3 { get { return Copy(uv3_); } set { uv3_ = Copy(value); } }
        public Vector2[] uv4 { get { return Copy(uv4_); } set { uv4_ = Copy(value); } }
        public Color[] colors { get { return Copy(colors_); } set { colors_ = Copy(value); } }

        public int subMeshCount
        {
            get { return subMeshes_.Count; }
            set
            {
                if (value < 0) throw new ArgumentException("subMeshCount can't be negative");
                while (subMeshes_.Count < value) subMeshes_.Add(new int[0]);
                if (subMeshes_.Count > value) subMeshes_.RemoveRange(value, subMeshes_.Count - value);
            }
        }

        // All sub-meshes' triangles together; setting makes it one sub-mesh.
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] t in subMeshes_) all.AddRange(t);
                return all.ToArray();
            }
            set
            {
                subMeshes_ = new List<int[]> { Copy(value) };
            }
        }

        public int[] GetTriangles(int submesh)
        {
            CheckSubMesh(submesh);
            return Copy(subMeshes_[submesh]);
        }

        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }

        /// <summary>
        /// calculateBounds is ignored because this stub keeps no bounds at all. Unity also checks
        /// each index against the vertex count and refuses triangles that point past the vertices,
        /// while this stub stores any indices it is given.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            CheckSubMesh(submesh);
            subMeshes_[submesh] = Copy(triangles);
        }

        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }

        void CheckSubMesh(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes_.Count)
            {
                throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            }
        }

        public void SetVertices(List<Vector3> inVertices) { vertices_ = inVertices.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { normals_ = inNormals.ToArray(); }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            Vector2[] a = uvs.ToArray();
            switch (channel)
            {
                case 0: uv_ = a; break;
                case 1: uv2_ = a; break;
                case 2: uv3_ = a; break;
                case 3: uv4_ = a; break;
                default: throw new ArgumentException("The uv channel must be 0..3");
            }
        }

        public void Clear() { Clear(true); }

        // Drops all vertex data and triangles; keepVertexLayout only matters to the GPU.
        public void Clear(bool keepVertexLayout)
        {
            vertices_ = new Vector3[0];
            normals_ = new Vector3[0];
            tangents_ = new Vector4[0];
            uv_ = new Vector2[0];
            uv2_ = new Vector2[0];
            uv3_ = new Vector2[0];
            uv4_ = new Vector2[0];
            colors_ = new Color[0];
            subMeshes_ = new List<int[]> { new int[0] };
        }

        // GPU hints: nothing to do.
        public void MarkDynamic()
        {
        }

        /// <summary>
        /// This does nothing here, so the mesh stays readable. In Unity, passing true frees the CPU
        /// copy, and reading vertices or triangles afterwards fails.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        // Area-weighted face normals summed per vertex.
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

        // Appends each instance's vertices (moved by its matrix when useMatrices) and the triangles of its
        // sub-mesh; all into one sub-mesh when mergeSubMeshes, else one sub-mesh per instance.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // This stub has no vertex limit. Unity meshes default to 16-bit indices, so there a
            // combined mesh of more than 65535 vertices needs indexFormat set to UInt32.
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var tans = new List<Vector4>();
            var uv0 = new List<Vector2>();
            var uv1 = new List<Vector2>();
            var uv2l = new List<Vector2>();
            var uv3l = new List<Vector2>();
            var cols = new List<Color>();
            bool anyNormals = false, anyTangents = false, anyUv0 = false, anyUv1 = false, anyUv2 = false, anyUv3 = false, anyColors = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                anyNormals |= ci.mesh.normals_.Length > 0;
                anyTangents |= ci.mesh.tangents_.Length > 0;
                anyUv0 |= ci.mesh.uv_.Length > 0;
                anyUv1 |= ci.mesh.uv2_.Length > 0;
                anyUv2 |= ci.mesh.uv3_.Length > 0;
                anyUv3 |= ci.mesh.uv4_.Length > 0;
                anyColors |= ci.mesh.colors_.Length > 0;
            }

            var subs = new List<int[]>();
            var merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh src = ci.mesh;
                if (src == null) continue;
                int baseIndex = verts.Count;
                int n = src.vertices_.Length;
                Matrix4x4 m = ci.transform;
                Matrix4x4 normalMatrix = m.inverse.transpose;
                for (int i = 0; i < n; i++)
                {
                    Vector3 v = src.vertices_[i];
                    verts.Add(useMatrices ? m.MultiplyPoint3x4(v) : v);
                    if (anyNormals)
                    {
                        Vector3 nv = i < src.normals_.Length ? src.normals_[i] : Vector3.zero;
                        norms.Add(useMatrices ? normalMatrix.MultiplyVector(nv).normalized : nv);
                    }
                    if (anyTangents)
                    {
                        Vector4 t = i < src.tangents_.Length ? src.tangents_[i] : Vector4.zero;
                        if (useMatrices)
                        {
                            Vector3 tv = m.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
                            t = new Vector4(tv.x, tv.y, tv.z, t.w);
                        }
                        tans.Add(t);
                    }
                    if (anyUv0) uv0.Add(i < src.uv_.Length ? src.uv_[i] : Vector2.zero);
                    if (anyUv1) uv1.Add(i < src.uv2_.Length ? src.uv2_[i] : Vector2.zero);
                    if (anyUv2) uv2l.Add(i < src.uv3_.Length ? src.uv3_[i] : Vector2.zero);
                    if (anyUv3) uv3l.Add(i < src.uv4_.Length ? src.uv4_[i] : Vector2.zero);
                    if (anyColors) cols.Add(i < src.colors_.Length ? src.colors_[i] : Color.white);
                }
                int sub = ci.subMeshIndex;
                int[] tris = sub >= 0 && sub < src.subMeshes_.Count ? src.subMeshes_[sub] : new int[0];
                int[] moved = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++) moved[i] = tris[i] + baseIndex;
                if (mergeSubMeshes) merged.AddRange(moved);
                else subs.Add(moved);
            }

            vertices_ = verts.ToArray();
            normals_ = norms.ToArray();
            tangents_ = tans.ToArray();
            uv_ = uv0.ToArray();
            uv2_ = uv1.ToArray();
            uv3_ = uv2l.ToArray();
            uv4_ = uv3l.ToArray();
            colors_ = cols.ToArray();
            if (mergeSubMeshes) subs.Add(merged.ToArray());
            if (subs.Count == 0) subs.Add(new int[0]);
            subMeshes_ = subs;
        }
    }
}
