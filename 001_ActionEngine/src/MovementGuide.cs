using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks the cells the character will walk through after a click: one marker per view column
/// from the character's column to the clicked one, at the character's height.
/// </summary>
public sealed class MovementGuide
{
    readonly List<GameObject> guides_ = new List<GameObject>();

    public void ShowGuide(Map map, ViewType viewType, IntCoord fromViewPos, IntCoord toViewPos, bool isGrounded, int step, bool isOutMove)
    {
        RemoveAllGuidesNow();
        // A click outside the reachable range gets no guide.
        if (isOutMove || step == 0)
        {
            return;
        }
        var dir = step > 0 ? 1 : -1;
        for (int x = fromViewPos.x + dir; x != toViewPos.x + dir; x += dir)
        {
            var viewPos = new IntCoord(x, fromViewPos.y, fromViewPos.z);
            var guide = new GameObject("MovementGuide");
            guide.transform.SetParent(map.transform, false);
            guide.transform.position = WorldPositionUtil.GetWorldPos(viewPos, viewType).ToVector3();
            guides_.Add(guide);
        }
    }

    public void RemoveAllGuidesNow()
    {
        for (int i = 0; i < guides_.Count; ++i)
        {
            if (guides_[i] != null)
            {
                Object.DestroyImmediate(guides_[i]);
            }
        }
        guides_.Clear();
    }
}
