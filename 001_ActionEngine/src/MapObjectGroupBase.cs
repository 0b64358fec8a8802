/*
 * Abstract base for group map objects. It implements the IMapNonSelectable, IMapNonAlignable and
 * IMapNonRotatable markers and carries a layer value that is saved as an int and restored with a
 * default of 0.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MapObjectGroupBase : MapObject
    , IMapNonSelectable, IMapNonAlignable, IMapNonRotatable
{
    [MapEditing]
    [SerializeField]
    private MapObjectGroupLayerEnum groupLayer;
    /// <summary>
    /// Exposed as int for the bitwise mask test in FunctionGroupManager.GetGroups.
    /// </summary>
    public int GroupLayer { get { return (int)groupLayer; } }

    /// <summary>
    /// Empty override: a group adds no child components to the list.
    /// </summary>
    protected override void PutChildrenComponents(List<MapObjectComponent> components)
    {
    }

    public override void Editing_Save(Dictionary<string, object> props)
    {
        base.Editing_Save(props);
        props.Add("groupLayer", (int)groupLayer);
    }

    public override void Editing_Restore(Dictionary<string, object> props)
    {
        base.Editing_Restore(props);
        groupLayer = (MapObjectGroupLayerEnum)props.GetValue("groupLayer", 0);
    }
}
