/*
 * Builds a table from name to prefab for each GameObject in the MapObjects resources folder that
 * has a MapObject component, and creates map objects by type name. Each such prefab's
 * runtimeTypename is set to its asset name. The linked_objects JSON then adds alias names that
 * point at loaded prefabs, and aliases whose target is missing are skipped. GetCachedFactory
 * builds the table once and reuses it.
 */
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

using Object = UnityEngine.Object;

public class MapObjectFactory
{
	Dictionary<string, GameObject> prefabs_;

	public static MapObjectFactory GetCachedFactory()
	{
		if (cachedFactory_ != null) {
			return cachedFactory_;
		}

		cachedFactory_ = CreateFactory();
		return cachedFactory_;
	}

	static MapObjectFactory cachedFactory_ = null;

	public static MapObjectFactory CreateFactory()
	{
		Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
		Object[] allObjects = Resources.LoadAll("MapObjects");

		foreach (var d in allObjects) {
			GameObject go = d as GameObject;
			if (go == null) {
				continue;
			}

			var mapObject = go.GetComponent<MapObject>();
			if (mapObject == null) {
				continue;
			}

			string name = d.name;
			mapObject.runtimeTypename = name;

			// Dictionary.Add throws on a duplicate key, so two assets with the same name stop the
			// build.
			resources.Add(name, go);
		}

		// build linked prefabs
		var json = Resources.Load<TextAsset>("MapObjects/linked_objects").text;
		Dictionary<string, object> obj = Json.Deserialize(json) as Dictionary<string, object>;
		foreach (var p in obj) {
			// Each entry maps an alias key to a loaded prefab name. The alias shares that prefab,
			// so the prefab's runtimeTypename stays the target's name.
			string linked_name = (string)p.Value;
			GameObject linked_go = null;
			resources.TryGetValue(linked_name, out linked_go);
			if (linked_go == null) {
				continue;
			}
			// Insert new resource
			resources.Add(p.Key, linked_go);
		}

		return new MapObjectFactory {
			prefabs_ = resources
		};
	}

	/// <summary>
	/// build된 맵 오브젝트
	/// </summary>
	public GameObject CreateMapObject(string mapObjectType)
	{
		GameObject prefab = null;
		prefabs_.TryGetValue(mapObjectType, out prefab);

		// An unknown type name returns null instead of throwing.
		if (prefab == null) {
			// object with that type name was not found
			return null;
		}

		GameObject created_obj = Object.Instantiate(prefab) as GameObject;
		// The instance takes the requested name, which for an alias is the alias, not the prefab's
		// name.
		created_obj.name = mapObjectType;
		return created_obj;
	}

	public List<string> CreateNonDecoObjectTypes()
	{
		var result = new List<string>();
		
		foreach (var entry in prefabs_) {
			var prefab = entry.Value;
			// Skips entries whose MapObject is a DecoFlatObject; aliases are listed under their
			// own key.
			var mapObject = prefab.GetComponent<MapObject>() as DecoFlatObject;
			if (mapObject != null)
				continue;

			var typename = entry.Key;
			result.Add(typename);
		}
		
		return result;
	}
}
