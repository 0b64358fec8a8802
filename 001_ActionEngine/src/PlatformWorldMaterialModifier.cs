/*
 * Chooses one material per world from the brush's materials, where world 1 uses index 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformWorldMaterialModifier : PlatformModifierBase
{
	private int materialIndex_;

	public override void Setup(List<PlatformObject> allObjects, List<PlatformObject> paintableObjects, PlatformPainterOptions options)
	{
		base.Setup(allObjects, paintableObjects, options);
		// A world value of 0 or less also gives index 0.
		materialIndex_ = Mathf.Max(0, options.world - 1);
	}

	public override bool IsModifiable(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		return brush.useMaterials;
	}

	public override void ModifyMesh(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		// The index is clamped to the array. For example, world 5 with 3 materials gives index 4,
		// which is clamped to 2.
		int num = Mathf.Clamp(materialIndex_, 0, brush.materials.Length - 1);
		modification.material = brush.materials[num];
	}
}
