/*
 * Holds the version-2 map tree. SerializedMapObject2 keeps one node's name, type, local transform,
 * property dictionary and child list, and SerializedMap2 keeps the top-level nodes. On
 * construction SerializedMap2 walks the whole tree once, parent before children, and stores every
 * node in AllObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializedMapObject2
{
    public SerializedMapObject2(string name, string objectType,
        Vector3 localPosition, Vector3 localScale, Quaternion localRotation,
        Dictionary<string, object> props, List<SerializedMapObject2> childs)
    {
        this.name = name;
        this.objectType = objectType;

        this.localPosition = localPosition;
        this.localScale = localScale;
        this.localRotation = localRotation;

        this.props = props;

        this.childs = childs;
    }

    public string name { get; private set; }

    public string objectType { get; private set; }

    public Vector3 localPosition { get; private set; }

    public Vector3 localScale { get; private set; }

    public Quaternion localRotation { get; private set; }

    public Dictionary<string, object> props { get; private set; }

    public List<SerializedMapObject2> childs { get; private set; }
}

public sealed class SerializedMap2
{
    private List<SerializedMapObject2> allObjects_ = new List<SerializedMapObject2>();

    public SerializedMap2(List<SerializedMapObject2> childs)
    {
        this.Childs = childs;

        // AllObjects is filled once here, so nodes added to the lists later are not in it.
        // Example: roots A (children B, C) and D give A, B, C, D.
        IterateAll(obj =>
        {
            allObjects_.Add(obj);
        });
    }

    public List<SerializedMapObject2> Childs { get; private set; }

    public List<SerializedMapObject2> AllObjects { get { return allObjects_; } }

    delegate void ObjHandler(SerializedMapObject2 info);

    void IterateAll(ObjHandler handler)
    {
        __Iterate(Childs, handler);
    }

    static void __Iterate(List<SerializedMapObject2> items, ObjHandler handler)
    {
        foreach (var info in items)
        {
            handler(info);
            // A null child list ends the walk at that node; Childs itself must not be null, or the
            // foreach throws.
            if (info.childs != null)
            {
                __Iterate(info.childs, handler);
            }
        }
    }
}
