/*
 * Static helpers that set a transform's position and scale along one axis from a visual range.
 * Each rotates the scale by the given rotation and applies Abs before writing it back.
 */
using UnityEngine;

public class TransformScaler
{
	public static void ScaleZ(Transform tr, Quaternion rotation)
	{
		int visualMaxZ = -1000;
		int visualMinZ = 1000;

		var pos = tr.position;
		var scale = tr.localScale;

		// With these bounds the center is (-1000 + 1000) / 2 = 0.
		pos.z = (visualMaxZ + visualMinZ) / 2f; // 1/2 * (minZ + maxZ)
		// The span is (1000 - (-1000)) + 1 = 2001 along z before rotation.
		scale.z = (visualMinZ - visualMaxZ) * 1f + 1;

		scale = (rotation * scale).Abs();

		tr.position = new Vector3(pos.x, pos.y, pos.z);
		tr.localScale = new Vector3(scale.x, scale.y, scale.z);
	}

	public static void ScaleX(Transform tr, Quaternion rotation)
	{
		int visualMaxX = -1000;
		int visualMinX = 1000;

		var pos = tr.position;
		var scale = tr.localScale;

		pos.x = (visualMaxX + visualMinX) / 2f; // 1/2 * (minX + maxX)
		// The same bounds give center 0 and a span of 2001 along x.
		scale.x = (visualMinX - visualMaxX) * 1f + 1;

		scale = (rotation * scale).Abs();

		tr.position = new Vector3(pos.x, pos.y, pos.z);
		tr.localScale = new Vector3(scale.x, scale.y, scale.z);
	}
}
