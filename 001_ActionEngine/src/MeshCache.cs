/*
 * Owns generated Mesh objects keyed by an integer id. Create makes a mesh and registers it, Get
 * looks one up, and Clear destroys every mesh and forgets them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public sealed class MeshCache
{
    public MeshCache(string meshName)
    {
        meshName_ = meshName;        
    }

    public void Clear() {
        foreach (var kv in meshes_) {
            var mesh = kv.Value;
            if (mesh != null) {
                Object.DestroyImmediate(mesh);
            }
        }
        meshes_.Clear();
    }

    public Mesh Get(int id) {
        Mesh mesh = null;
        meshes_.TryGetValue(id, out mesh);
        return mesh;
    }

    public Mesh Create(int id, Mesh baseMesh = null) {
        Mesh mesh = null;
        if (baseMesh != null) {
            mesh = Object.Instantiate(baseMesh);
        }
        else {
            mesh = new Mesh();
        }
        mesh.name = meshName_;
        // DontSave keeps these meshes out of saved scenes, and Resources.UnloadUnusedAssets leaves
        // them alone, so Clear is what destroys them.
        mesh.hideFlags = HideFlags.DontSave;
        // Dictionary.Add throws on an id that is already present, so callers check Get first.
        meshes_.Add(id, mesh);
        return mesh;
    }

    private Dictionary<int, Mesh> meshes_ = new Dictionary<int, Mesh>();

    private string meshName_;
}
