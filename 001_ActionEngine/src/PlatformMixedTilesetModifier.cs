/*
 * Builds one combined cube mesh for each platform block from six face meshes picked out of the
 * brush's mixed tileset. Setup must run first, because it records the world and fills a position
 * map from the paintable objects' primary blocks; ModifyMesh uses that map to see whether a block
 * sits under another. Face choices come only from the block's world position, so the same position
 * always yields the same faces. Results are shared through a mesh cache keyed by a hash of those
 * choices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Profiling;

public sealed class PlatformMixedTilesetModifier : PlatformModifierBase
{
    public PlatformMixedTilesetModifier()
    {
    }

    public override void Setup(List<PlatformObject> allObjects, List<PlatformObject> paintableObjects, PlatformPainterOptions options)
    {
        // The cache survives between Setup calls and is dropped only when the world changes.
        // oldWorld_ starts at -1.
        if (options.world != oldWorld_) {
            meshCache_.Clear();
        }
        oldWorld_ = options.world;
        posMap_.Clear();
        for (int i = 0; i < paintableObjects.Count; i++) {
            posMap_.AddStaticObject(paintableObjects[i].PrimaryBlock);
        }
    }

    public override void Finish()
    {
    }

    public override void Destroy()
    {
        meshCache_.Clear();
    }

    public override bool IsModifiable(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
    {
        return brush.useMixedTiles;
    }

    public override void ModifyMesh(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
    {
        IntCoord pos = obj.worldPosition;
        string surface = "upper";

        // A block with anything in the cell directly above it uses the "lower" tile group;
        // otherwise it uses "upper".
        if (posMap_.GetFirst(pos + new IntCoord(0, 1, 0)) != null) {
            surface = "lower";
        }

        var tileset = brush.GetMixedTileGroup(surface);
        var tops = tileset.tops;
        var bodies = tileset.bodies;

        var posHash = obj.worldPosition.x ^ 0x9DA50 ^ ((obj.worldPosition.y ^ 0xAA10) + obj.worldPosition.z);

        // For example, x = 3, z = 4 and four tops give (3 + 4 + 10000) % 4 = 3.
        var tid = Mathf.Abs(obj.worldPosition.x + obj.worldPosition.z + 10000) % tops.Length;

        // Each remaining face takes its index from posHash plus its own offset. An empty tops or
        // bodies array makes the modulo throw.
        var lbody = GetDeterministicRandomNumber(posHash + 1, tops.Length);
        var bback = GetDeterministicRandomNumber(posHash + 2, bodies.Length);
        var bfront = GetDeterministicRandomNumber(posHash + 3, bodies.Length);
        var bleft = GetDeterministicRandomNumber(posHash + 4, bodies.Length);
        var bright = GetDeterministicRandomNumber(posHash + 5, bodies.Length);

        // Blocks with the same type name, surface and face indices get the same id, so they share
        // one cached mesh.
        var meshId = HashCode.GetHashCode(obj.Typename.GetHashCode(), surface.GetHashCode(), tid.GetHashCode(), lbody.GetHashCode(), bback.GetHashCode(), bfront.GetHashCode(), bleft.GetHashCode(), bright.GetHashCode());

        var mesh = meshCache_.Get(meshId);
        if (mesh != null) {
            modification.mesh = mesh;
            return;
        }

        var newMesh = meshCache_.Create(meshId, null);
        CombineMesh(newMesh, tops[tid], tops[lbody], bodies[bback], bodies[bfront], bodies[bleft], bodies[bright]);

        modification.mesh = newMesh;
    }

    private static CombineInstance CreateCombineInstance(Mesh mesh, Vector3 pos, Quaternion rot)
    {
        return new CombineInstance
        {
            mesh = mesh,
            transform = Matrix4x4.TRS(pos, rot, Vector3.one),
        };
    }

    /// <summary>
    /// Moves each of the six face meshes half a unit from the centre along one axis and turns it by
    /// a fixed rotation. It then merges all six into target, which by default becomes a single
    /// submesh.
    /// </summary>
    private static void CombineMesh(Mesh target, Mesh top, Mesh bottom, Mesh front, Mesh back, Mesh left, Mesh right)
    {
        var combines = new CombineInstance[6];
        combines[0] = CreateCombineInstance(top, new Vector3(0, 0.5f, 0), Quaternion.identity);
        combines[1] = CreateCombineInstance(bottom, new Vector3(0, -0.5f, 0), Quaternion.Euler(0.0f, 0.0f, 180.0f));
        combines[2] = CreateCombineInstance(front, new Vector3(0, 0.0f, -0.5f), Quaternion.Euler(90.0f, 180.0f, 0.0f));
        combines[3] = CreateCombineInstance(back, new Vector3(0, 0.0f, 0.5f), Quaternion.Euler(90.0f, 0.0f, 0.0f));
        combines[4] = CreateCombineInstance(left, new Vector3(0.5f, 0.0f, 0), Quaternion.Euler(90.0f, 90.0f, 0.0f));
        combines[5] = CreateCombineInstance(right, new Vector3(-0.5f, 0.0f, 0), Quaternion.Euler(90.0f, 270.0f, 0.0f));
        target.CombineMeshes(combines);
    }

    private static int GetDeterministicRandomNumber(int number, int range)
    {
        // The same inputs always give the same index. Because Abs first makes the value
        // non-negative, the result falls between 0 and range - 1.
        return Mathf.Abs(((number ^ 2) * 23 ^ 0x2AE39)) % range;
    }

    private readonly MeshCache meshCache_ = new MeshCache("MixedTileset");

    private readonly WorldPosMap posMap_ = new WorldPosMap();

    private int oldWorld_ = -1;
}
