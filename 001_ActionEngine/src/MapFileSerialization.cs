/*
 * Converts between the transform hierarchy under a Map and the data stored in MapFile assets.
 * Serialize walks the map's children recursively, turning each into a SerializedMapObject2 with
 * its local transform, type name and saved properties. It writes one tree to the base file and a
 * second, deco-only tree to an optional deco file. Deserialize first destroys every existing child
 * of the map, then rebuilds objects through a MapObjectFactory from the base file, and finally
 * merges the deco tree on top by reusing groups of the same name. Nodes with no MapObject, or
 * whose type name is "group", are plain group nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapFileSerialization
{
    /// <summary>
    /// Type name written for nodes that have no MapObject; on load any entry with this type becomes
    /// a bare GameObject instead of a factory-made object.
    /// </summary>
    private const string NULL_GROUP_TYPE = "group";

    public MapFileSerialization()
    {
    }

    /// <summary>
    /// Deserialize map objects from the file.
    /// </summary>
    public static void Deserialize(Map map, MapFile baseFile, MapFile decoFile = null)
    {
        // In play mode the cached factory is reused; outside play mode a new factory is created
        // for each call.
        MapObjectFactory factory = null;

        if (Application.isPlaying)
        {
            factory = MapObjectFactory.GetCachedFactory();
        }
        else
        {
            factory = MapObjectFactory.CreateFactory();
        }

        // 기존에 만들어졌던 MapObject 들을 없앰.
        ClearMap(map);

        // A base file without version-2 data is read through the SerializedMap format and the
        // [Obsolete] helpers below; otherwise its SerializedMap2 tree is used.
        if (!baseFile.HasVersion2())
        {
            SerializedMap baseFileData = baseFile.GetData();

            DeserializeObjects(map, baseFileData, factory);
        }
        else
        {
            var d = baseFile.GetData2();
            DeserializeObjects2(d.Childs, map.transform, factory);
        }

        if (decoFile != null)
        {
            // The deco tree is applied after the base tree, so its groups can find the base groups
            // already placed under the map.
            var d = decoFile.GetData2();
            // mergeGroups is passed on to the nested calls, so child groups merge by name as well.
            DeserializeObjects2(d.Childs, map.transform, factory, mergeGroups: true);
        }
    }

    /// <summary>
    /// mapFile에 map의 MapObjects를 serialize하여 기록해둔다.
    /// </summary>
    public static void Serialize(Map src, MapFile mapFile, MapFile decoFile = null)
    {
        // Each file is written on its own: a null mapFile skips the base tree and a null decoFile
        // skips the deco tree, so the same hierarchy may be walked twice.
        if (mapFile != null)
        {
            SerializedMap2 data = Serialize2(src);
            mapFile.SetData2(data);
        }

        if (decoFile != null)
        {
            SerializedMap2 data = Serialize2(src, decoOnly: true);
            decoFile.SetData2(data);
        }
    }

    public delegate bool SerializationFilter(Transform objTr);

    #region private methods

    /// <summary>
    /// decoOnly = false:
    ///   serialize all objects except deco flat objects.
    ///   
    /// decoOnly = true:
    ///   serialize only groups (written as plain groups) and deco flat objects.
    /// </summary>
    private static SerializedMap2 Serialize2(Map target, bool decoOnly = false)
    {
        List<SerializedMapObject2> result = new List<SerializedMapObject2>();

        foreach (Transform child in target.transform)
        {
            // Only the map's direct children start a walk; a null result means the object was
            // filtered out, and its whole subtree is left out with it.
            SerializedMapObject2 serializedObject = SerializeObject(child, decoOnly: decoOnly);
            if (serializedObject == null)
                continue;
            result.Add(serializedObject);
        }

        return new SerializedMap2(result);
    }

    /// <summary>
    /// Builds one node and, for groups, its filtered children. With decoOnly false, DecoFlatObject
    /// nodes return null. With decoOnly true, a MapObjectGroupBase is written as a plain "group"
    /// with no props, plain groups and deco flat objects are kept, and any other object returns
    /// null, so the deco file holds only the group skeleton and the deco objects inside it.
    /// </summary>
    private static SerializedMapObject2 SerializeObject(Transform transform, bool decoOnly)
    {
        string name = transform.name;
        string typeName = NULL_GROUP_TYPE;
        MapObject mapObject = transform.GetComponent<MapObject>();
        if (mapObject != null)
        {
            typeName = mapObject.Typename;
        }

        // A MapObject whose Typename is "group" also counts as a null group here.
        bool isNullGroup = typeName == NULL_GROUP_TYPE;
        bool isGroupObject = mapObject is MapObjectGroupBase;
        bool serializeChilds = isNullGroup || isGroupObject;

        var pos = transform.localPosition;
        var scale = transform.localScale;
        var rotation = transform.localRotation;

        if (decoOnly)
        {
            if (isGroupObject)
            {
                isGroupObject = false;
                isNullGroup = true;
                typeName = NULL_GROUP_TYPE;
                serializeChilds = true;
                // Clearing mapObject keeps the group's own props out of the deco file.
                mapObject = null;
            }
            else if (isNullGroup)
            {
                //do nothing
            }
            else if (mapObject is DecoFlatObject)
            {
                //do nothing
            }
            else
            {
                return null;
            }
        }
        else
        {
            if (mapObject is DecoFlatObject)
                return null;
        }

        // Names starting with '#' are kept; every other non-group node is stored under its type
        // name. Example: an object named "Crate (3)" of type "crate" is written as "crate", while
        // "#door1" stays "#door1".
        if (name.StartsWith("#") == false && isNullGroup == false)
        {
            name = typeName;
        }

        List<SerializedMapObject2> childObjects = new List<SerializedMapObject2>();
        // Children are walked only for groups; the children of any other MapObject are not saved.
        if (serializeChilds)
        {
            foreach (Transform child in transform)
            {
                SerializedMapObject2 childData = SerializeObject(child, decoOnly);
                if (childData == null)
                    continue;
                childObjects.Add(childData);
            }
        }

        // props stays null for plain groups, and a null props is skipped on load.
        Dictionary<string, object> props = null;
        if (mapObject != null)
        {
            props = new Dictionary<string, object>();
            mapObject.Editing_Save(props);
        }

        return new SerializedMapObject2(
            name, typeName, pos, scale, rotation, props, childObjects);
    }

    /// <summary>
    /// Children are first copied to a list so that destroying them does not alter map.transform
    /// while it is being enumerated; DestroyImmediate empties the map before the rebuild in the
    /// same call.
    /// </summary>
    private static void ClearMap(Map map)
    {
        List<Transform> childs = new List<Transform>();
        foreach (Transform child in map.transform)
        {
            childs.Add(child);
        }

        foreach (Transform child in childs)
        {
            UnityEngine.Object.DestroyImmediate(child.gameObject);
        }
    }

    /// <summary>
    /// Recreates each entry under parent and recurses into its children. Non-group entries come
    /// from the factory, and if it returns null that entry and its children are skipped. With
    /// mergeGroups, a group entry reuses an existing child of parent with the same name, so the
    /// deco tree's group "A" lands inside the base tree's "A" rather than becoming a new sibling. A
    /// false result from a nested call stops the remaining siblings.
    /// </summary>
    private static bool DeserializeObjects2(List<SerializedMapObject2> objects, Transform parent,
        MapObjectFactory factory, bool mergeGroups = false)
    {
        bool b = true;
        for (int i = 0, n = objects.Count; i < n; ++i)
        {
            var info = objects[i];
            GameObject go = null;

            bool isNullGroup = info.objectType == NULL_GROUP_TYPE;
            if (!isNullGroup)
            {
                go = factory.CreateMapObject(info.objectType);
            }
            else
            {
                if (mergeGroups)
                {
                    // Looks up a child of parent by the stored group name; if none exists, a new
                    // GameObject is made below.
                    var existing = parent.FindChild(info.name);
                    if (existing != null)
                        go = existing.gameObject;
                }

                if (go == null)
                {
                    go = new GameObject();
                }
            }

            if (go == null)
                continue;

            // A reused group is also renamed and re-placed, so the deco file's transform values
            // overwrite the base file's values for that group.
            go.name = info.name;
            go.transform.parent = parent;
            go.transform.localPosition = info.localPosition;
            go.transform.localScale = info.localScale;
            go.transform.localRotation = info.localRotation;

            var mapObject = go.GetComponent<MapObject>();
            if (mapObject != null && info.props != null)
            {
                mapObject.Editing_Restore(info.props);
            }

            // Every object that is not a FlatObject, including groups whose mapObject is null, has
            // its rotation reset to identity after restore; only flat objects keep the stored
            // rotation.
            if (!(mapObject is FlatObject))
            {
                go.transform.localRotation = Quaternion.identity;
            }

            // mergeGroups is passed down, so nested deco groups merge by name too.
            if (info.childs != null && info.childs.Count > 0)
            {
                b = DeserializeObjects2(info.childs, go.transform, factory, mergeGroups);

                if (!b)
                    break;
            }
        }

        return b;
    }

    /// <summary>
    /// Reads the SerializedMap format, used when the base file has no version-2 data.
    /// </summary>
    [Obsolete]
    private static void DeserializeObjects(Map target, SerializedMap data, MapObjectFactory factory)
    {
        CreateMapObjects(data.childs, target.transform, factory);
    }

    /// <summary>
    /// Unlike the version-2 reader, a null from the factory returns false at once, and that false
    /// makes each enclosing call break its loop too, so loading stops at the first type the factory
    /// cannot create. Non-group objects are named after their type, not after the stored name.
    /// </summary>
    [Obsolete]
    private static bool CreateMapObjects(
        SerializedMapObject[] objectInfos, Transform parent, MapObjectFactory factory)
    {
        bool b = true;
        for (int i = 0, n = objectInfos.Length; i < n; ++i)
        {
            var info = objectInfos[i];
            GameObject go = null;

            bool isNullGroup = info.objectType == NULL_GROUP_TYPE;
            if (isNullGroup)
            {
                go = new GameObject();
                go.name = info.name;
            }
            else
            {
                go = factory.CreateMapObject(info.objectType);
                if (go == null)
                    return false;
                go.name = info.objectType;
            }

            go.transform.parent = parent;
            go.transform.localPosition = info.localPosition;
            go.transform.localScale = info.localScale;
            go.transform.localRotation = info.localRotation;

            var mapObject = go.GetComponent<MapObject>();
            if (mapObject != null && info.properties != null)
            {
                // Properties arrive as a SerializableValue array and are rebuilt into a Hashtable
                // for Editor_Deserialize; a repeated name would make Hashtable.Add throw.
                Hashtable ht = new Hashtable();
                foreach (SerializableValue value in info.properties)
                {
                    ht.Add(value.name, value.GetValue());
                }
                mapObject.Editor_Deserialize(ht);
            }

            if (info.childs != null && info.childs.Length > 0)
            {
                b = CreateMapObjects(info.childs, go.transform, factory);

                if (!b)
                    break;
            }
        }

        return b;
    }

    /// <summary>
    /// Builds the SerializedMap form from the map's direct children through ObjectToInfo.
    /// </summary>
    [Obsolete]
    private static SerializedMap Serialize(Map map)
    {
        SerializedMapObject[] mapContentsInfos = GetObjectsInfoFrom(map);

        SerializedMap result = new SerializedMap(mapContentsInfos);
        return result;
    }

    [Obsolete]
    private static SerializedMapObject[] GetObjectsInfoFrom(Map target)
    {
        List<SerializedMapObject> result = new List<SerializedMapObject>();
        foreach (Transform child in target.transform)
        {
            SerializedMapObject data = ObjectToInfo(child);
            result.Add(data);
        }

        return result.ToArray();
    }

    [Obsolete]
    private static SerializedMapObject ObjectToInfo(Transform transform)
    {
        string name = transform.name;
        string typeName = NULL_GROUP_TYPE;
        MapObject mapObject = transform.GetComponent<MapObject>();
        if (mapObject != null)
        {
            typeName = mapObject.Typename;
        }

        // Without a MapObject, or for a group object, children are walked and the object's own
        // name is kept; any other object is stored under its type name.
        bool serializeChilds = mapObject == null || mapObject is MapObjectGroupBase;

        var pos = transform.localPosition;
        var scale = transform.localScale;
        var rotation = transform.localRotation;

        name = serializeChilds ? name : typeName;

        List<SerializedMapObject> childObjects = new List<SerializedMapObject>();
        if (serializeChilds)
        {
            foreach (Transform child in transform)
            {
                SerializedMapObject childData = ObjectToInfo(child);
                childObjects.Add(childData);
            }
        }

        if (mapObject == null)
        {
            return new SerializedMapObject(
                name, typeName, pos, scale, rotation, null, childObjects.ToArray());
        }
        else
        {
            // Editor_Serialize fills a Hashtable, and each entry becomes a SerializableValue,
            // whose constructor throws for value types it does not handle.
            List<SerializableValue> props = new List<SerializableValue>();
            Hashtable ht = new Hashtable();
            mapObject.Editor_Serialize(ht);

            foreach (string key in ht.Keys)
            {
                object value = ht[key];
                var prop = new SerializableValue(key, value);
                props.Add(prop);
            }
            return new SerializedMapObject(
                name, typeName, pos, scale, rotation, props.ToArray(), childObjects.ToArray());

        }
    }

    #endregion
}
