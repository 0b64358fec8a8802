/*
 * Serializable pair of integers, x and y, that Unity can store as a field.
 */
using UnityEngine;

[System.Serializable]
public struct TextIconTileSize {
    public int x;
    public int y;
}
