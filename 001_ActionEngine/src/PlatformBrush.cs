/*
 * Stores a platform brush's settings as a ScriptableObject asset: tiles, materials, mixed tile
 * groups of top and body meshes, switches for jagged platforms and 2D shadows, and grid sizes with
 * a size variation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public sealed class MixedTileGroup
{
    public string name;
    public Mesh[] tops;
    public Mesh[] bodies;
}

public sealed class PlatformBrush : ScriptableObject
{
    [System.Serializable]
    public struct Tile
    {
        /// <summary>
        /// Pairs a mesh with integer grid coordinates and a rotation stored as a Vector3.
        /// </summary>
        public int x, y, z;
        public Mesh mesh;
        public Vector3 rotation;
    }

    [Header("Tile")]
    public bool useTileset;
    public List<Tile> tiles;

    [Header("Materials")]
    public bool useMaterials;
    public Material[] materials;

    [Header("Mixed Tiles")]
    public bool useMixedTiles;
    public MixedTileGroup[] groups;

    [Header("Jagged Platform")]
    public bool useJaggedPlatform;

    [Header("2D Shadow")]
    public bool use2DShadow;
    public bool rockShadow;

    public int xSize = 2;
    public int ySize = 2;
    public int zSize = 2;
    public float sizeVariant = 0.05f;

    public MixedTileGroup GetMixedTileGroup(string name)
    {
        for (int i = 0; i < groups.Length; ++i)
        {
            var group = groups[i];
            // Groups are checked in array order and the first one named "*" or matching name wins,
            // so a "*" placed before a named group hides it; null when nothing matches.
            if (group.name == "*" || group.name == name)
            {
                return group;
            }
        }

        return null;
    }
}
