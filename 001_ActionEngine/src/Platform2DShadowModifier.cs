using UnityEngine;

/// <summary>
/// Gives every block of a brush with 2D shadows a flat shadow quad, one shared mesh for all.
/// </summary>
public sealed class Platform2DShadowModifier : PlatformModifierBase
{
	private static Mesh shadowQuad_;

	public override bool IsModifiable(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		return brush.use2DShadow;
	}

	public override void ModifyMesh(PlatformObject obj, PlatformBrush brush, PlatformModification modification)
	{
		if (shadowQuad_ == null)
		{
			shadowQuad_ = new Mesh();
			shadowQuad_.vertices = new[] {
				new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f),
				new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f),
			};
			shadowQuad_.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		}
		modification.shadowMesh = shadowQuad_;
	}
}
