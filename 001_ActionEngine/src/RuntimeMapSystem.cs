/*
 * Holds a map sequence as ordered children of this transform and tracks the active map and the one
 * before it. Add parents a map and shifts it so its StarterObject lands at the origin. It then
 * builds the map's painter, initializes the map and hides it. SetActiveMap activates a map by
 * index and remembers the previous one. When SetActiveMap was asked not to deactivate it,
 * DeactivatePreviousMap can do that later.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public sealed class RuntimeMapSystem : MonoBehaviour
{
	private Map previousMap_;

	private Map activeMap_;

	private GameScene gameContext_;

	private readonly List<Map> childrens_ = new List<Map>();

	public int Count => childrens_.Count;

	public List<Map> Maps => childrens_;

	public Map ActiveMap => activeMap_;

	public int ActiveIndex => IndexOf(ActiveMap);

	private void Awake()
	{
		// The scene is resolved only in play mode. In the editor, gameContext_ stays null and maps
		// are initialized with null.
		if (Application.isPlaying)
		{
			gameContext_ = Backpack.Locator.Resolve<GameScene>();
		}
	}

	private void OnDestroy()
	{
		for (int i = 0; i < Maps.Count; i++)
		{
			Maps[i].Painter?.Destroy();
		}
	}

	public void AddMaps(Map[] maps)
	{
		for (int i = 0; i < maps.Length; i++)
		{
			Add(maps[i]);
		}
	}

	public void ClearMaps()
	{
		// Every child of this transform is destroyed, not only the listed maps. The children are
		// collected first so the transform is not changed while it is being iterated.
		List<GameObject> list = new List<GameObject>();
		foreach (Transform item in base.transform)
		{
			list.Add(item.gameObject);
		}
		foreach (GameObject item2 in list)
		{
			Object.DestroyImmediate(item2);
		}
		childrens_.Clear();
	}

	public void Add(Map map)
	{
		childrens_.Add(map);
		GameObject gameObject = map.gameObject;
		gameObject.transform.SetParent(base.transform, Vector3.zero, Vector3.one, Quaternion.identity);
		gameObject.transform.SetAsLastSibling();
		InitializeMap(map);
	}

	private void InitializeMap(Map map)
	{
		// Each map needs a StarterObject, because its position sets the map's offset.
		StarterObject starterObject = map.FindMapObject<StarterObject>();
		Vector3 position = starterObject.transform.position;
		// For example, a starter at world (5,0,3) moves the whole map by (-5,0,-3).
		map.transform.position += -position;
		PlatformPainter platformPainter = CreatePainter(map);
		map.Initialize(gameContext_, this, platformPainter);
		map.gameObject.SetActive(value: false);
	}

	private PlatformPainter CreatePainter(Map map)
	{
		PlatformPainter platformPainter = PlatformPainterBuilder.Default().Build();
		List<PlatformObject> list = new List<PlatformObject>();
		// The painter gets every PlatformObject, including inactive ones, and Paint filters them
		// each time it runs.
		map.GetComponentsInChildren(includeInactive: true, list);
		platformPainter.SetObjects(list);
		return platformPainter;
	}

	public Map FindNextOf(Map map)
	{
		int num = childrens_.IndexOf(map);
		if (num < 0)
		{
			return null;
		}
		int index = num + 1;
		if (childrens_.Count <= index)
		{
			return null;
		}
		return childrens_[index];
	}

	public int IndexOf(Map map)
	{
		return childrens_.IndexOf(map);
	}

	public void SetActiveMap(int index, bool deactivatePreviousMap = true)
	{
		// Selecting the map that is already active does nothing. With deactivatePreviousMap false,
		// the old map stays active and is remembered for DeactivatePreviousMap.
		Map map = childrens_[index];
		if (!(activeMap_ == map))
		{
			if (activeMap_ != null && deactivatePreviousMap)
			{
				activeMap_.Deactivate();
			}
			map.Activate();
			previousMap_ = activeMap_;
			activeMap_ = map;
		}
	}

	public void DeactivatePreviousMap()
	{
		if (!(previousMap_ == null))
		{
			previousMap_.Deactivate();
			previousMap_ = null;
		}
	}

	public void MakeActiveMapPlayable()
	{
		activeMap_.MakePlayable();
	}
}
