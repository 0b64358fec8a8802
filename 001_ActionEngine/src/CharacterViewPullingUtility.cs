using UnityEngine;

/// <summary>
/// Depth does not matter for play, only for drawing: a character whose box overlaps a block in
/// the view is pulled, in view depth, in front of the front-most such block so it is not drawn
/// behind it.
/// </summary>
public static class CharacterViewPullingUtility
{
    /// <summary>
    /// Returns true and the pulled world position when a block in front covers the box.
    /// </summary>
    public static bool FindPullingPosForBoxObject(Map map, BoxCollider box, ViewType viewType, Vector3 viewPosition, ref Vector3 pullingPos)
    {
        var bounds = box.bounds;
        var viewMin = WorldPositionUtil.GetViewPos(bounds.min, viewType);
        var viewMax = WorldPositionUtil.GetViewPos(bounds.max, viewType);
        var current = WorldPositionUtil.GetViewPos(viewPosition, viewType);

        var frontZ = current.z;
        for (int x = Mathf.RoundToInt(Mathf.Min(viewMin.x, viewMax.x)); x <= Mathf.RoundToInt(Mathf.Max(viewMin.x, viewMax.x)); ++x)
        {
            for (int y = Mathf.RoundToInt(Mathf.Min(viewMin.y, viewMax.y)); y <= Mathf.RoundToInt(Mathf.Max(viewMin.y, viewMax.y)); ++y)
            {
                var block = map.FindFrontSolidBlock(viewType, x, y);
                if (block == null)
                {
                    continue;
                }
                var blockZ = WorldPositionUtil.GetViewPos(block.transform.position, viewType).z;
                frontZ = Mathf.Min(frontZ, blockZ - 1f);
            }
        }
        if (frontZ >= current.z)
        {
            return false;
        }
        current.z = frontZ;
        pullingPos = WorldPositionUtil.GetWorldPos(current, viewType);
        return true;
    }
}
