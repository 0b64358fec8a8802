/*
 * Snaps all three coordinates to whole numbers regardless of rotation, unlike the single-axis snap
 * it inherits.
 */
using UnityEngine;

public class WaterfallObject : IvyDecoFlatObject
{
	public override Vector3 SnapPosition(Vector3 position, Vector3 rotation)
	{
		position.x = Mathf.RoundToInt(position.x);
		position.y = Mathf.RoundToInt(position.y);
		position.z = Mathf.RoundToInt(position.z);

		return position;
	}
}
