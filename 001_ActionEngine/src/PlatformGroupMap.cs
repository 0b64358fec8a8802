/*
 * Groups platforms into lists by their GroupId so they can be looked up by group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class PlatformGroupMap
{
    public PlatformGroupMap()
    {
    }

    public IList<BasePlatform> FindPlatformsBy(int groupId)
    {
        // An unknown group gives null rather than an empty list. A found list is the stored one,
        // so changing it changes the map.
        if (!platformsByGroupId_.ContainsKey(groupId)) {
            return null;
        }
        return platformsByGroupId_[groupId];
    }

    public void AddPlatform(BasePlatform platform)
    {
        IList<BasePlatform> arr = null;
        if (platformsByGroupId_.ContainsKey(platform.GroupId)) {
            arr = platformsByGroupId_[platform.GroupId];
        }
        else {
            arr = new List<BasePlatform>();
            platformsByGroupId_[platform.GroupId] = arr;
        }
        // There is no duplicate check: adding the same platform twice lists it twice.
        arr.Add(platform);
    }

    private IDictionary<int, IList<BasePlatform>> platformsByGroupId_ = new Dictionary<int, IList<BasePlatform>>();
}
