/*
 * Picks a mesh and rotation from the brush's tile list, using the block's world position taken
 * modulo the tile pattern's size on each axis.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class PlatformTilesetModifier : PlatformModifierBase
{
	public override void Finish()
	{
	}

	public override bool IsModifiable(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		return brush.useTileset;
	}

	public override void ModifyMesh(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		IntCoord worldPosition = obj.worldPosition;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		// A size of 0 or less keeps that axis at index 0. For xSize 3 and x = -4, -4 % 3 is -1,
		// which becomes index 1.
		if (brush.xSize > 0)
		{
			num = Mathf.Abs(worldPosition.x % brush.xSize);
		}
		if (brush.ySize > 0)
		{
			num2 = Mathf.Abs(worldPosition.y % brush.ySize);
		}
		if (brush.zSize > 0)
		{
			num3 = Mathf.Abs(worldPosition.z % brush.zSize);
		}
		List<PlatformBrush.Tile> tiles = brush.tiles;
		// The first matching tile wins. If no tile matches, the mesh and rotation keep any values
		// set by earlier modifiers.
		for (int i = 0; i < tiles.Count; i++)
		{
			PlatformBrush.Tile tile = tiles[i];
			if (tile.x == num && tile.y == num2 && tile.z == num3)
			{
				modification.mesh = tile.mesh;
				modification.rotation = Quaternion.Euler(tile.rotation);
				break;
			}
		}
	}
}
