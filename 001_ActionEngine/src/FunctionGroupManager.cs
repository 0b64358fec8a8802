/*
 * Collects the FunctionGroup objects among the parent's objects at initialization and answers
 * layer-mask queries over them.
 */
using System.Collections.Generic;

public sealed class FunctionGroupManager : MapObjectManagerBase
{
    List<FunctionGroup> groups_ = new List<FunctionGroup>();


    List<FunctionGroup> reusableList_ = new List<FunctionGroup>();

    protected override void OnInitialize()
    {
        base.OnInitialize();

        for (int i = 0; i < Parent.AllObjects.Count; ++i) {
            FunctionGroup group = Parent.AllObjects[i] as FunctionGroup;
            if (group == null)
                continue;
            groups_.Add(group);
        }
    }

    public List<FunctionGroup> GetGroups(MapObjectGroupLayerEnum layerMask)
    {
        // One list is reused by every call and cleared here, so a caller that keeps a result past
        // another GetGroups call must copy it first.
        reusableList_.Clear();

        int mask = (int)layerMask;
        for (int i = 0; i < groups_.Count; ++i)
        {
            var group = groups_[i];
            // A group matches if it shares any bit with the mask: mask 0b0110 matches layer 0b0100
            // but not 0b0001.
            if ((group.GroupLayer & mask) > 0) {
                reusableList_.Add(group);
            }
        }
        return reusableList_;
    }
}
