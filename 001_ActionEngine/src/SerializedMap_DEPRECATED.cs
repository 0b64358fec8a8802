/*
 * Defines the SerializedMap format read when a MapFile has no version-2 data. Each node keeps its
 * name, type, local transform, an array of SerializableValue properties and a child array.
 * SerializedMap collects every node of the tree into allObjects at construction, parent before
 * children, so FindObjectByType can search the whole tree with one linear scan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[Obsolete]
public class SerializedMapObject
{
	public SerializedMapObject(string name, string objectType,
							   Vector3 localPosition, Vector3 localScale, Quaternion localRotation,
							   SerializableValue[] properties, SerializedMapObject[] childs)
	{
		this.name = name;
		this.objectType = objectType;
		
		this.localPosition = localPosition;
		this.localScale = localScale;
		this.localRotation = localRotation;

		this.properties = properties;
		
		this.childs = childs;
	}

	public string name { get; private set; }
	public string objectType { get; private set; }

	public Vector3 localPosition { get; private set; }
	public Vector3 localScale { get; private set; }
	public Quaternion localRotation { get; private set; }

	public SerializableValue[] properties { get; private set; }

	public SerializedMapObject[] childs { get; private set; }
}

public class SerializedMap
{
    private List<SerializedMapObject> allObjects_ = new List<SerializedMapObject>();

	public SerializedMap(SerializedMapObject[] childs)
	{
		this.childs = childs;

        IterateAll(obj =>
        {
            allObjects_.Add(obj);
        });
	}

	/// <summary>
	/// Top-level nodes; must not be null, since the constructor walks them at once.
	/// </summary>
	public SerializedMapObject[] childs { get; private set; }

	public List<SerializedMapObject> allObjects { get { return allObjects_; } }

	delegate void ObjHandler(SerializedMapObject info);

    void IterateAll(ObjHandler handler)
    {
        __Iterate(childs, handler);
    }

	static void __Iterate(SerializedMapObject[] items, ObjHandler handler)
	{
		foreach (var info in items)
		{
			handler(info);
            // A null child array ends the walk at that node.
            if (info.childs != null)
            {
                __Iterate(info.childs, handler);
            }
		}
	}
    
    /// <summary>
    /// Returns the first match in that parent-before-children order, so an ancestor or an earlier
    /// sibling's subtree wins over later nodes; null if no node matches.
    /// </summary>
    public SerializedMapObject FindObjectByType(string objectType)
    {
        for (int i = 0; i < allObjects_.Count; ++i)
        {
            var info = allObjects_[i];
            if (info.objectType == objectType)
                return info;
        }

        return null;
    }
}
