/*
 * Indexes map object blocks by integer world coordinate, keeping one list per occupied coordinate
 * plus a set for membership tests. Lists come from a pool and are tracked in usedLists_ so that
 * Clear can return them all at once. Lookups return a shared empty list for unoccupied coordinates
 * instead of null.
 */
using System;
using System.Collections.Generic;

public sealed class WorldPosMap {

	public delegate bool Selector(MapObjectBlock block);

	private readonly IDictionary<IntCoord, List<MapObjectBlock>> map_ = new Dictionary<IntCoord, List<MapObjectBlock>>(100);
	private readonly HashSet<MapObjectBlock> blocksSet_ = new HashSet<MapObjectBlock>();

	private readonly PlainObjectPool<List<MapObjectBlock>> listPool_ = new PlainObjectPool<List<MapObjectBlock>>(() => {
		return new List<MapObjectBlock>(15);
	}, 50);

	private readonly List<List<MapObjectBlock>> usedLists_ = new List<List<MapObjectBlock>>(30);
	/// <summary>
	/// Shared empty result of GetList; callers must only read it, since anything added to it would
	/// appear at every empty coordinate.
	/// </summary>
	private readonly List<MapObjectBlock> nullList_ = new List<MapObjectBlock>();
	

	public WorldPosMap() {
	}

	public void Clear() {
		for (int i=0; i<usedLists_.Count; i++) {
			var objList = usedLists_[i];
			listPool_.ReleaseObject(objList);
		}
		usedLists_.Clear();
		map_.Clear();
		blocksSet_.Clear();
	}

	public bool Contains(MapObjectBlock block) {
		return blocksSet_.Contains(block);
	}

	public void AddStaticObject(MapObjectBlock block) {
		var coord = block.worldPosition;

		List<MapObjectBlock> objList = null;
		map_.TryGetValue(coord, out objList);

		if (objList == null) {
			// Pooled lists are cleared here because Clear releases them with their old entries
			// still inside.
			objList = listPool_.GetObject();
			objList.Clear();
			map_.Add(coord, objList);
			usedLists_.Add(objList);
		}

		// A block added twice appears twice in its coordinate list but only once in the set.
		blocksSet_.Add(block);
		objList.Add(block);
	}

	public void AddStaticObjects(List<MapObjectBlock> blocks) {
		if (blocks == null || blocks.Count == 0) {
			return;
		}

		for (int i=0; i<blocks.Count; i++) {
			AddStaticObject(blocks[i]);
		}
	}

	public PlatformObject FindPlatformObjectWithLayer(IntCoord worldPos, int layer) {
		var list = GetList(worldPos);
		if (list == null || list.Count == 0) {
			return null;
		}

		for (int i=0; i<list.Count; i++) {
			var platformObj = list[i].MapObject as PlatformObject;
			if (platformObj == null) {
				continue;
			}

			int parentLayer = 0;
			if (platformObj.ParentGroup != null) {
				parentLayer = platformObj.ParentGroup.GroupLayer;
			}

			// A group layer of 0, or no group at all, matches any requested layer; otherwise the
			// masks must share a bit, e.g. 0b0110 & 0b0010 matches.
			if (parentLayer == 0 || (parentLayer & layer) > 0) {
				return platformObj;
			}
		}
		return null;
	}

	public MapObjectBlock SelectFirst(IntCoord worldPos, Selector condition) {
		var list = GetList(worldPos);
		for (int i=0; i<list.Count; i++) {
			var block = list[i];
			if (condition(block)) {
				return block;
			}
		}
		return null;
	}

	public MapObjectBlock GetFirst(IntCoord worldPos) {
		var list = GetList(worldPos);
		if (list == null || list.Count == 0) {
			return null;
		}
		return list[0];
	}

	public List<MapObjectBlock> GetList(IntCoord worldPos) {
		List<MapObjectBlock> list = null;
		map_.TryGetValue(worldPos, out list);
		if (list == null) {
			return nullList_;
		}

		return list;
	}
}
