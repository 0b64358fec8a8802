/*
 * Shrinks jagged platform blocks on a checkerboard pattern, on each side that has no neighbouring
 * block. Setup indexes the primary block of every brushed object by world position. ModifyMesh
 * then checks the four horizontal neighbours of each block.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class PlatformSizeModifier : PlatformModifierBase
{
	private readonly WorldPosMap posMap_ = new WorldPosMap();

	public override void Setup(List<PlatformObject> allObjects, List<PlatformObject> paintableObjects, PlatformPainterOptions options)
	{
		posMap_.Clear();
		for (int i = 0; i < paintableObjects.Count; i++)
		{
			posMap_.AddStaticObject(paintableObjects[i].PrimaryBlock);
		}
	}

	public override void Finish()
	{
	}

	public override bool IsModifiable(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		return brush.useJaggedPlatform;
	}

	public override void ModifyMesh(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		IntCoord worldPosition = obj.worldPosition;
		// Blocks where the x and z parities match are skipped. For example, (2,0,3) compares 0
		// with 1 and is modified, while (1,0,3) is skipped. Abs handles negative remainders such
		// as -3 % 2 = -1.
		if (Mathf.Abs(worldPosition.x % 2) == Mathf.Abs(worldPosition.z % 2))
		{
			return;
		}
		bool flag = posMap_.GetFirst(worldPosition + new IntCoord(0, 0, -1)) != null;
		bool flag2 = posMap_.GetFirst(worldPosition + new IntCoord(0, 0, 1)) != null;
		bool flag3 = posMap_.GetFirst(worldPosition + new IntCoord(1, 0, 0)) != null;
		bool flag4 = posMap_.GetFirst(worldPosition + new IntCoord(-1, 0, 0)) != null;
		// A block with no neighbours at all keeps its full size.
		if (!flag && !flag2 && !flag3 && !flag4)
		{
			return;
		}
		float num = brush.sizeVariant;
		// z-1 sets front, z+1 sets back, x+1 sets left and x-1 sets right. With sizeVariant 0.2
		// and nothing at z-1, frontScaleAdd becomes -0.2.
		modification.frontScaleAdd = ((!flag) ? (0f - num) : 0f);
		modification.backScaleAdd = ((!flag2) ? (0f - num) : 0f);
		modification.leftScaleAdd = ((!flag3) ? (0f - num) : 0f);
		modification.rightScaleAdd = ((!flag4) ? (0f - num) : 0f);
	}
}
