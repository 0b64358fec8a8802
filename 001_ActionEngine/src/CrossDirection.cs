using UnityEngine;

/// <summary>
/// The cross of direction arrows around the character while the view rotates: one arrow per
/// view, red where the character would be blocked after turning to that view. Its child
/// Direction objects are the arrows, in ViewType order.
/// </summary>
public sealed class CrossDirection : MonoBehaviour
{
	static readonly ViewType[] viewTypes_ = { ViewType.FRONT, ViewType.BACK, ViewType.RIGHT, ViewType.LEFT };

	public Color freeColor = Color.white;
	public Color blockedColor = Color.red;

	GameScene gameContext_;
	Direction[] directions_ = new Direction[0];
	readonly bool[] blocked_ = new bool[4];
	int current_ = -1;

	public void Initialize(GameScene gameContext)
	{
		gameContext_ = gameContext;
		directions_ = GetComponentsInChildren<Direction>(true);
		for (int i = 0; i < directions_.Length; ++i)
		{
			directions_[i].Initialize();
		}
	}

	public void RefreshPivot()
	{
		transform.position = gameContext_.Character.Position;
	}

	/// <summary>
	/// Finds, for each view, whether an obstacle would block the character after turning to it.
	/// </summary>
	public void ComputePullingResult()
	{
		for (int i = 0; i < viewTypes_.Length; ++i)
		{
			blocked_[i] = gameContext_.Character.FindRotationObstacle(viewTypes_[i]) != null;
		}
	}

	public void UpdateCrossDirection(ViewType nextViewType)
	{
		current_ = System.Array.IndexOf(viewTypes_, nextViewType);
		for (int i = 0; i < directions_.Length && i < viewTypes_.Length; ++i)
		{
			var direction = directions_[i];
			direction.SetPosition(Quaternion.Euler(0, ViewTypeUtil.GetAngleFrom(viewTypes_[i]).y, 0), transform.position);
			direction.cHeadColor = blocked_[i] ? blockedColor : freeColor;
			direction.cBodyColor = direction.cHeadColor;
			direction.SetBodyActive(i == current_);
			direction.SetVisibility(true);
		}
	}

	public void HideInactiveDirections()
	{
		for (int i = 0; i < directions_.Length; ++i)
		{
			if (i != current_)
			{
				directions_[i].SetVisibility(false);
			}
		}
	}

	public void HideFlag()
	{
		if (current_ >= 0 && current_ < directions_.Length)
		{
			directions_[current_].SetBodyActive(false);
		}
	}

	public void HideAll()
	{
		for (int i = 0; i < directions_.Length; ++i)
		{
			directions_[i].SetVisibility(false);
		}
	}
}
