/*
 * Stores precomputed route data for a puzzle: PathInfo records keyed by big-cookie count, the best
 * route as hint actions, cookie positions, object indices keyed by type and position, and a set of
 * node states marked dead. The internal Add methods fill it while building, and the public getters
 * read it during play. Serialize and Deserialize write and read the same sections in the same
 * order, so any field change must be made in both.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

// 퍼즐별 최소 스텝 경로data
public sealed class PathInfo : IByteSerializable {
	public int bigCookieCount;
	public int smallCookieCount;
	public int bestStep;
	public int bestRotation;
	public float bestTime; // second
	public bool finishedWithRotation;

	/// <summary>
	/// Writes four variable-length ints, a 4-byte float and a 1-byte bool, and Deserialize reads
	/// them back in exactly this order.
	/// </summary>
	public void Serialize(BinaryWriter w)
	{
		w.WriteVariableInt(bigCookieCount);
		w.WriteVariableInt(smallCookieCount);
		w.WriteVariableInt(bestStep);
		w.WriteVariableInt(bestRotation);
		w.Write(bestTime);
		w.Write(finishedWithRotation);
	}

	public void Deserialize(BinaryReader r)
	{
		bigCookieCount = r.ReadVariableInt();
		smallCookieCount = r.ReadVariableInt();
		bestStep = r.ReadVariableInt();
		bestRotation = r.ReadVariableInt();
		bestTime = r.ReadSingle();
		finishedWithRotation = r.ReadBoolean();
	}
}

/// <summary>
/// Used as a HashSet key in PathData, so matching relies on default value-type equality over all
/// seven fields.
/// </summary>
public struct MapNodeState : IByteSerializable {
	public int ellieState;
	public int jailState;
	public int iceState;
	public int portalState;
	public int switchState;
	public ViewType localViewType;
	public IntCoord localWorldPosition;

	/// <summary>
	/// Writes nine variable-length ints: the five states, the view type cast to int, then x, y and
	/// z.
	/// </summary>
	public void Serialize(BinaryWriter w)
	{
		w.WriteVariableInt(ellieState);
		w.WriteVariableInt(jailState);
		w.WriteVariableInt(iceState);
		w.WriteVariableInt(portalState);
		w.WriteVariableInt(switchState);
		w.WriteVariableInt((int)localViewType);
		w.WriteVariableInt(localWorldPosition.x);
		w.WriteVariableInt(localWorldPosition.y);
		w.WriteVariableInt(localWorldPosition.z);
	}

	public void Deserialize(BinaryReader r)
	{
		ellieState = r.ReadVariableInt();
		jailState = r.ReadVariableInt();
		iceState = r.ReadVariableInt();
		portalState = r.ReadVariableInt();
		switchState = r.ReadVariableInt();
		localViewType = (ViewType)r.ReadVariableInt();
		localWorldPosition = new IntCoord {
			x = r.ReadVariableInt(),
			y = r.ReadVariableInt(),
			z = r.ReadVariableInt(),
		};
	}

	/// <summary>
	/// Joins the five states, the view type's path string and the position's string with '|'.
	/// </summary>
	public override string ToString()
	{
		return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}",
			ellieState, jailState, iceState, portalState, switchState,
			ViewTypeUtil.ToPathString(localViewType), localWorldPosition.ToString());
	}

	/// <summary>
	/// Parses split[1] as a '/'-separated list whose entries 1 through 5 are the five states,
	/// split[2] as the view type string, and split[3] as the position. Entry 0 of the '/' list and
	/// split[0] are not read.
	/// </summary>
	public static MapNodeState FromString(string src)
	{
		string[] split = src.Split('|');

		string viewTypeString = split[1];
		string viewTypeState = split[2];
		// One character is dropped from each end of the fourth field before IntCoord.Parse reads
		// it.
		string localWorldPosString = split[3].Substring(1, split[3].Length - 2);

		string[] splitViewType = viewTypeString.Split('/');
		int ellieState = int.Parse(splitViewType[1]);
		int jailState = int.Parse(splitViewType[2]);
		int iceState = int.Parse(splitViewType[3]);
		int portalState = int.Parse(splitViewType[4]);
		int switchState = int.Parse(splitViewType[5]);
		ViewType localViewType = ViewTypeUtil.FromPathString(viewTypeState);
		IntCoord localWorldPosition = IntCoord.Parse(localWorldPosString);
		return new MapNodeState {
			ellieState = ellieState,
			jailState = jailState,
			iceState = iceState,
			portalState = portalState,
			switchState = switchState,
			localViewType = localViewType,
			localWorldPosition = localWorldPosition,
		};
	}
}

public sealed class PathData : IByteSerializable {
	/// <summary>
	/// This is the highest count passed to AddPathInfo, and it starts at 0.
	/// </summary>
	int maxBigCookies_;
	/// <summary>
	/// Keys are a combined hash of object type and position, so a lookup must use the same type
	/// string and coordinate.
	/// </summary>
	readonly Dictionary<int, int> objIdxs_ = new Dictionary<int, int>();
	readonly Dictionary<int, PathInfo> pathInfos_ = new Dictionary<int, PathInfo>();
	readonly List<PathHintAction> bestPathActions_ = new List<PathHintAction>();
	readonly List<IntCoord> cookiePositions_ = new List<IntCoord>();
	readonly HashSet<MapNodeState> deadStatesSet_ = new HashSet<MapNodeState>();

	public List<IntCoord> CookiePositions {
		get { return cookiePositions_; }
	}

	/// <summary>
	/// Looks up the record for the highest big-cookie count added. With nothing added it looks up 0
	/// and is null unless a record for 0 exists.
	/// </summary>
	public PathInfo BestPathInfo {
		get { return GetPathInfo(maxBigCookies_); }
	}

	public List<PathHintAction> BestPathActions {
		get { return bestPathActions_; }
	}

	/// <summary>
	/// Each section is prefixed by its element count. Dictionaries and the set are written in their
	/// enumeration order, keys before values, and maxBigCookies_ comes last.
	/// </summary>
	public void Serialize(BinaryWriter w)
	{
		// objIdxs_
		w.WriteVariableInt(objIdxs_.Count);
		foreach (var pair in objIdxs_) {
			w.WriteVariableInt(pair.Key);
			w.WriteVariableInt(pair.Value);
		}

		// pathInfos_
		w.WriteVariableInt(pathInfos_.Count);
		foreach (var pair in pathInfos_) {
			w.WriteVariableInt(pair.Key);
			pair.Value.Serialize(w);
		}

		// bestPathActions_
		w.WriteVariableInt(bestPathActions_.Count);
		foreach (var item in bestPathActions_) {
			w.WriteVariableInt((int)item);
		}

		// cookiePositions_
		w.WriteVariableInt(cookiePositions_.Count);
		foreach (var item in cookiePositions_) {
			w.WriteVariableInt(item.x);
			w.WriteVariableInt(item.y);
			w.WriteVariableInt(item.z);
		}
		
		// deadStatesSet_
		w.WriteVariableInt(deadStatesSet_.Count);
		foreach (var item in deadStatesSet_) {
			item.Serialize(w);
		}

		// maxBigCookies_
		w.WriteVariableInt(maxBigCookies_);
	}

	/// <summary>
	/// Items are added to the existing collections without clearing them first, so this expects a
	/// fresh instance. Dictionary.Add throws if a key is already present.
	/// </summary>
	public void Deserialize(BinaryReader r)
	{
		// objIdxs_
		int objIdxs_count = r.ReadVariableInt();
		for (int objIdxs_index = 0; objIdxs_index < objIdxs_count; ++objIdxs_index) {
			int key = r.ReadVariableInt();
			int value = r.ReadVariableInt();
			objIdxs_.Add(key, value);
		}

		// pathInfos_
		int pathInfos_count = r.ReadVariableInt();
		for(int pathInfos_index = 0; pathInfos_index < pathInfos_count; ++pathInfos_index) {
			int key = r.ReadVariableInt();
			PathInfo value = new PathInfo();
			value.Deserialize(r);
			pathInfos_.Add(key, value);
		}

		// bestPathActions_
		int bestPathActions_count = r.ReadVariableInt();
		for(int bestPathActions_index = 0; bestPathActions_index < bestPathActions_count; ++bestPathActions_index) {
			bestPathActions_.Add((PathHintAction)r.ReadVariableInt());
		}

		// cookiePositions_
		int cookiePositions_count = r.ReadVariableInt();
		for(int cookiePositions_index = 0; cookiePositions_index < cookiePositions_count; ++cookiePositions_index) {
			IntCoord item = new IntCoord() {
				x = r.ReadVariableInt(),
				y = r.ReadVariableInt(),
				z = r.ReadVariableInt(),
			};
			cookiePositions_.Add(item);
		}

		// deadStatesSet_
		int deadStatesSet_count = r.ReadVariableInt();
		for(int deadStatesSet_index = 0; deadStatesSet_index < deadStatesSet_count; ++deadStatesSet_index) {
            var item = new MapNodeState();
			item.Deserialize(r);
			deadStatesSet_.Add(item);
		}

		// maxBigCookies_
		maxBigCookies_ = r.ReadVariableInt();
	}

	// 외부에서 경로 정보 수집
	internal void AddPathInfo(int bigCookieCount, PathInfo pathInfo)
	{
		// Keeps the running maximum, so adding counts 2 then 1 leaves 2. A second record for the
		// same count makes Add throw.
		maxBigCookies_ = Mathf.Max(maxBigCookies_, bigCookieCount);
		pathInfos_.Add(bigCookieCount, pathInfo);
	}

	internal void AddBestPathAction(PathHintAction action) 
	{
		bestPathActions_.Add(action);
	}

	internal void AddCookiePos(IntCoord worldPos)
	{
		// 먹이 인덱스는 순차로 부여됨
		// -> 먹이 아이템 위치 삽입 순서대로 맵노드를 통해 확인, 인덱스를 가지고 있도록 함
		cookiePositions_.Add(worldPos);
	}

	internal void AddObjIdx(string objType, IntCoord worldPos, int idx)
	{
		// Uses the same key scheme as GetObjIdx. Registering the same type and position twice
		// makes Add throw.
		int key = HashCode.GetHashCode(objType.GetHashCode(), worldPos.GetHashCode());
		objIdxs_.Add(key, idx);
	}


	//
	// 게임도중
	//
	public PathInfo GetPathInfo(int bigCookieCount) {
		// Returns null when no record exists for that count.
		PathInfo pathInfo = null;
		pathInfos_.TryGetValue(bigCookieCount, out pathInfo);
		return pathInfo;
	}

	/// <summary>
	/// Converts positions in insertion order, so list index n matches cookie index n.
	/// </summary>
	public List<object> GetCookiePositionAsSerializable() {
		var list = new List<object>();
		for(var index = 0; index < cookiePositions_.Count; ++index) {
			list.Add(cookiePositions_[index].ToShortString());
		}
		return list;
	}

	public int GetObjIdx(string objType, IntCoord worldPos) {
		int key = HashCode.GetHashCode(objType.GetHashCode(), worldPos.GetHashCode());
		// -1 is passed as the fallback for a type and position that was never registered.
		int idx = objIdxs_.GetValue(key, -1);
		return idx;
	}

	internal void AddDeadNode(MapNodeState nodeState) {
		deadStatesSet_.Add(nodeState);
	}

	public bool IsDeadNode(MapNodeState nodeState) {
		// A state counts as dead only if all seven fields match a stored state exactly.
		bool isDeadNode = deadStatesSet_.Contains(nodeState);
		return isDeadNode;
	}
}
