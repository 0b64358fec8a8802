/*
 * Collects maps, either given directly or built from map packages, and edits them as a batch
 * before returning them as an array of maps or of their packages. Building a map creates a new
 * GameObject, deserializes the base and deco files into its Map component, and then calls Setup
 * with a chosen path case. The edit passes spawn small cookies at each map's path cookie positions
 * and swap cookie objects for cube objects.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class MapManipulation {

	private readonly List<Map> maps_ = new List<Map>();

	public MapManipulation() {
	}

	public void AddMaps(Map[] maps) {
		maps_.AddRange(maps);
	}

	public void AddMaps(MapPackage[] mapPkgs) {
		for (int i=0; i<mapPkgs.Length; i++) {
			maps_.Add(CreateMap(mapPkgs[i]));
		}
	}

	private static Map CreateMap(MapPackage mapPkg) {
		var baseMapFile = mapPkg.baseFile;
		var decoMapFile = mapPkg.decoFile;

		// The object is named after the base file only when one exists; otherwise it keeps Unity's
		// default name.
		var go = new GameObject();
		if (baseMapFile != null) {
			go.name = baseMapFile.name;
		}

		var map = go.AddComponent<Map>();

		MapFileSerialization.Deserialize(map, baseMapFile, decoMapFile);

		map.Setup(mapPkg, SelectCaseIndex(mapPkg));

		return map;
	}

	public void GenerateSmallCookies() {
		for (int i=0; i<maps_.Count; i++) {
			var map = maps_[i];
			if (map.PathData == null) {
				continue;
			}

			GenerateMapObjects(map, "SmallCookie", map.PathData.CookiePositions);
		}
	}

	public void ReplaceCookiesWithCubes() {
		for (int i=0; i<maps_.Count; i++) {
			var map = maps_[i];
			ReplaceMapObjects(map, "Cookie", "Cube");
			ReplaceMapObjects(map, "SmallCookie", "SmallCube");
		}
	}

	public MapPackage[] BuildPackages() {
		var result = new MapPackage[maps_.Count];
		for (int i=0; i<maps_.Count; i++) {
			result[i] = maps_[i].MapPackage;
		}

		return result;
	}

	public Map[] Build() {
		return maps_.ToArray();
	}

	private static void ReplaceMapObjects(Map map, string srcObjName, string destObjName) {
		// Inactive children are included. Each match is destroyed immediately after its
		// replacement is created under the same parent at the same world position.
		var mapObjects = map.GetComponentsInChildren<MapObject>(true);
		var mapObjectFactory = MapObjectFactory.GetCachedFactory();

		for (int mapObjIdx=0; mapObjIdx<mapObjects.Length; mapObjIdx++) {
			var mapObj = mapObjects[mapObjIdx];
			if (mapObj.Typename != srcObjName) {
				continue;
			}

			var parent = mapObj.transform.parent;
			var worldPosition = mapObj.worldPosition.ToVector3();

			var newObj = mapObjectFactory.CreateMapObject(destObjName);
			var trans = newObj.transform;
			trans.SetParent(parent);
			trans.position = worldPosition;

			GameObject.DestroyImmediate(mapObj.gameObject);
		}
	}

	private static void GenerateMapObjects(Map map, string objectName, List<IntCoord> worldPositions) {
		var mapObjectFactory = MapObjectFactory.GetCachedFactory();
		for (int i=0; i<worldPositions.Count; i++) {
			var eachPos = worldPositions[i];

			var newObject = mapObjectFactory.CreateMapObject(objectName);
			var trans = newObject.transform;
			trans.SetParent(map.transform);
			trans.position = eachPos.ToVector3();
		}
	}

	/// <summary>
	/// A non-negative caseSelection is clamped into the path file's case range, e.g. 5 with 3 cases
	/// gives 2. A negative one picks uniformly among all cases; Range's upper bound is exclusive,
	/// hence maxCase+1. Without a package or path file the index is 0.
	/// </summary>
	private static int SelectCaseIndex(MapPackage mapPkg) {
		if (mapPkg == null || mapPkg.pathFile == null) {
			return 0;
		}

		var pathFile = mapPkg.pathFile;
		int selectCase = mapPkg.caseSelection;

		int minCase = 0;
		int maxCase = pathFile.GetDataCount()-1;

		if (selectCase >= 0) {
			return Mathf.Clamp(selectCase, minCase, maxCase);
		}

		return UnityEngine.Random.Range(minCase, maxCase+1);
	}
}
