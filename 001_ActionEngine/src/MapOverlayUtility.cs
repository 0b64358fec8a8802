/*
 * Moves a point along the view's depth axis so it sits a set distance beyond the camera's depth
 * for the given view type.
 */
using UnityEngine;

public static class MapOverlayUtility
{
	/// <summary>
	/// 케릭터가 위치해 있을 곳을 계산해서 distance떨어진 3차원 상의 위치를 반환한다.
	/// </summary>
	public const float DISTANCE_CHARACTER = 5;

	public static void SetDistanceFromCamera(Transform target, ViewType viewType, float distance)
	{
		Vector3 position = target.position;
		SetDistanceFromCamera(viewType, ref position, distance);
		target.position = position;
	}

	public static void SetDistanceFromCamera(ViewType viewType, ref Vector3 target, float distance)
	{
		Vector3 cameraPosition = ViewCamera.instance.position;
		float depth = ViewTypeUtil.GetAbsDepthBy(viewType, cameraPosition);

		// Camera depth 10 and distance 5 put the target at depth 15.
		ViewTypeUtil.SetAbsDepthBy(viewType, ref target, depth + distance);
	}
}
