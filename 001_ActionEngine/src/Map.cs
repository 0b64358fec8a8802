using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// This class represents a map object.
/// 어떤 맷빙의 서브트리를 맵으로 만들어준다.
/// </summary>
public sealed class Map : MonoBehaviour, IEventBase, IGameEvent, IMapSnappable, IRotationEvent
{

	/// <summary>
	/// 가독성을 높이기 위해서 초기 한계값을 정의한다.
	/// </summary>
	public const int MAP_LIMIT = 1000;

	public MapLimitData limitData = new MapLimitData();

	/// <summary>
	/// 맵이 활성화되어 있는지 여부를 저장한다.
	/// Map.Activate() -> true, Map.Deactivate() -> false
	/// </summary>
	bool activated_;

	/// <summary>
	/// 맵을 구성하는 map object들을 모두 반환한다.
	/// </summary>
	List<MapObject> allObjects_ = new List<MapObject>(100);

	/// <summary>
	/// 맵을 구성하는 블럭 map object들을 모두 반환한다.
	/// </summary>
	List<MapObjectBlock> allBlocks_ = new List<MapObjectBlock>(100);

	/// <summary>
	/// 맵을 구성하는 플랫폼들을 모두 반환한다.
	/// </summary>
	List<BasePlatform> allPlatforms_ = new List<BasePlatform>(100);

	/// <summary>
	/// 맵을 구성하는 플랫 map object들을 모두 반환한다.
	/// </summary>
	List<FlatObject> flatObjects_ = new List<FlatObject>(100);

	/// <summary>
	/// 맵을 구성하는 빌보드 오브젝트들을 모두 반환한다.
	/// </summary>
	List<BillboardGroup> billboardGroups_ = new List<BillboardGroup>(100);

	/// <summary>
	/// 맵을 구성하는 박스 오브젝트들을 모두 반환한다.
	/// </summary>
	List<BoxObject> boxObjects_ = new List<BoxObject>(100);


	/// <summary>
	/// 마지막 블럭의 위치를 반환한다.
	/// </summary>
	Vector3 lowestBlockPos_;

	ViewPosMap viewPosMap_;

	PlatformGroupMap platformGroupMap_;

	WorldPosMap worldPosMap_;

	bool hasBillboardGroup_;


	#region RotationEvents

	void IRotationEvent.OnRotationStart()
	{
		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].HandleOnRotationStart();
		}
	}

	void IRotationEvent.OnRotationEnd(Vector3 angle)
	{
		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].HandleOnRotationEnd(angle);
		}
	}

	void IRotationEvent.OnObstacleFound()
	{
	}

	void IRotationEvent.OnViewTypeChanged(ViewType viewType, bool changed)
	{
		// 뷰타입 바뀔 때 Map Object에게도 이벤트 전달하기
		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].HandleOnViewTypeChange(viewType, changed);
		}


		CullSolidBlocks(viewType);
	}

	#endregion


	/// <summary>
	/// 맵 턴 횟수, 이동 횟수, 이동 시간을 저장하는 MapPath에 대한 MapPackage객체
	/// </summary>
	public MapPackage MapPackage { get; private set; }

	public int CaseIndex { get; private set; }

	public PathData PathData { get; private set; }

	/// <summary>
	/// 맵에 배치된 MapObject들을 모두 반환한다.
	/// </summary>
	public List<MapObject> AllObjects
	{
		get { return allObjects_; }
	}

	/// <summary>
	/// 맵에 배치된 MapObject들을 모두 반환한다.
	/// </summary>
	public List<MapObjectBlock> allBlocks
	{
		get { return allBlocks_; }
	}

	/// <summary>
	/// 맵에 배치된 MapObject들을 모두 반환한다.
	/// </summary>
	public List<BasePlatform> allPlatforms
	{
		get { return allPlatforms_; }
	}

	/// <summary>
	/// 맵에 배치된 FlatObject들을 모두 반환한다.
	/// </summary>
	public List<FlatObject> FlatObjects
	{
		get { return flatObjects_; }
	}

	/// <summary>
	/// 맵에 배치된 BoxObject들을 모두 반환한다.
	/// </summary>
	public List<BoxObject> BoxObjects
	{
		get { return boxObjects_; }
	}

	public CookieFlatObjectManager CookieFlatObjectManager { get; private set; }

	public FunctionGroupManager FunctionGroupManager { get; private set; }
	
	public CheckpointFlatObject Checkpoint { get; private set; }

	public GirlObject GirlObject { get; private set; }
	
	public StarterObject StarterObject { get; private set; }
	
	/// <summary>
	/// 맵중에 가장 아래에 배치된 블럭의 위치를 반환한다.
	/// </summary>
	public Vector3 LowestBlockPos
	{
		get { return lowestBlockPos_; }
	}

	#region Fast Lookup

	public ViewPosMap ViewPosMap
	{
		get { return viewPosMap_; }
	}

	public PlatformGroupMap PlatformGroupMap
	{
		get { return platformGroupMap_; }
	}

	public WorldPosMap WorldPosMap
	{
		get { return worldPosMap_; }
	}

	public bool HasBillboardGroup
	{
		get { return hasBillboardGroup_; }
	}
	#endregion

	/// <summary>
	/// 이 맵을 구성하는 MapObject들에 대해서 게임 컨텍스트가 무엇이냐에 대한 정보를 반환한다.
	/// </summary>
	public GameScene GameContext { get; private set; }

	public RuntimeMapSystem Parent { get; private set; }

	public PlatformPainter Painter { get;  private set; }

	public Map Next
	{
		get {
			if (Parent == null)
				return null;
			return Parent.FindNextOf(this);
		}
	}

	public void Setup(MapPackage mapPackage, int caseIndex)
	{
		this.MapPackage = mapPackage;
		this.CaseIndex = caseIndex;

		// PathData stays unset without a path file, which leaves the default limits in place.
		if (mapPackage != null && mapPackage.pathFile != null) {
			this.PathData = mapPackage.pathFile.SelectData(caseIndex);
		}
	}

	/// <summary>
	/// 해당 맵이 참조하는 게임 컨텍스트 오브젝트와 플랫폼을 그리는 플로우 패인터를 초기화한 뒤, 실제로 플랫폼을 그린다.
	/// </summary>
	/// <param name="gameContext">Game context.</param>
	/// <param name="mapSystem">Map system.</param>
	/// <param name="painter">Platform painter.</param>
	public void Initialize(GameScene gameContext, RuntimeMapSystem mapSystem, PlatformPainter painter)
	{
		GameContext = gameContext;
		Parent = mapSystem;
		Painter = painter;

		#region Load Limit Data

		if (PathData != null) {
			LevelId levelId = GameContext.LevelParameters.levelId;
			DataManager dataManager = Backpack.Locator.Resolve<DataManager>();
			LevelLimitDataProvider provider = dataManager.GetProvider<LevelLimitDataProvider>();

			PathInfo bestPathInfo = PathData.BestPathInfo;

			// Each best value is clamped to at least 1, e.g. a best of 0 rotations is treated as
			// 1, before applying the level equation.
			var rotation = Mathf.Max(1, bestPathInfo.bestRotation);
			var seconds = Mathf.Max(1f, bestPathInfo.bestTime);
			var step = Mathf.Max(1, bestPathInfo.bestStep);

			limitData.rotationLimit = provider.ApplyLimitEquation(levelId, rotation);
			limitData.secondsLimit = provider.ApplyLimitEquation(levelId, seconds);
			limitData.stepLimit = provider.ApplyLimitEquation(levelId, step);
		}

		#endregion

		// Children must be collected before objects are initialized, because Initialize iterates
		// allObjects_.
		RefreshChildrens();

		// init all child map objects
		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].gameObject.SetActive(true); // 일단 맵 오브젝트를 모두 활성화하고, 초기화한다.
			allObjects_[i].Initialize(GameContext, this);
		}

		// 오브젝트 메니저 초기화
		CookieFlatObjectManager = CreateObjectManager<CookieFlatObjectManager>();
		// Managers are created after every object is initialized and before AfterInit, so
		// AfterInit can rely on them.
		FunctionGroupManager = CreateObjectManager<FunctionGroupManager>();

		for (int i = 0; i < allObjects_.Count; ++i) {
			var map = allObjects_[i];
			map.AfterInit();
		}

		Paint();
	}

	public void RefreshChildrens()
	{
		// Lookup maps are rebuilt fresh; inactive children are included, so hidden objects are
		// indexed too.
		viewPosMap_ = new ViewPosMap();
		platformGroupMap_ = new PlatformGroupMap();
		worldPosMap_ = new WorldPosMap();

		#region Get Children Components

		allObjects_.Clear();
		GetComponentsInChildren<MapObject>(true, allObjects_);

		allBlocks_.Clear();
		GetComponentsInChildren<MapObjectBlock>(true, allBlocks_);

		billboardGroups_.Clear();
		GetComponentsInChildren<BillboardGroup>(true, billboardGroups_);

		allPlatforms_.Clear();
		GetComponentsInChildren<BasePlatform>(true, allPlatforms_);

		flatObjects_.Clear();
		GetComponentsInChildren<FlatObject>(true, flatObjects_);

		boxObjects_.Clear();
		GetComponentsInChildren<BoxObject>(true, boxObjects_);

		#endregion Get Children Components

		// Starts at infinity so the first block always becomes the lowest; with no blocks, y stays
		// infinite.
		lowestBlockPos_.y = Mathf.Infinity;

		hasBillboardGroup_ = billboardGroups_.Count > 0;

		// 맵 오브젝트를 iteration하면서, 미리 계산해놓을 수 있는 부분을 미리 해놓는다.
		for (int i = 0; i < allBlocks_.Count; ++i) {
			MapObjectBlock block = allBlocks_[i];
			Vector3 position = block.GetNaivePosition();

			viewPosMap_.AddBlock(block);
			worldPosMap_.AddStaticObject(block);

			// On ties the first block found is kept.
			if (position.y < lowestBlockPos_.y) {
				lowestBlockPos_ = position;
			}
		}

		for (int i = 0; i < allPlatforms_.Count; ++i) {
			BasePlatform platform = allPlatforms_[i];
			platformGroupMap_.AddPlatform(platform);
		}
	
		Checkpoint = FindMapObject<CheckpointFlatObject>();
		GirlObject = FindMapObject<GirlObject>();
		StarterObject = FindMapObject<StarterObject>();
	}

	public IntCoord GetLocalWorldPosition(Vector3 position)
	{
		Vector3 worldDip = transform.worldToLocalMatrix.MultiplyPoint3x4(position);
		return new IntCoord(worldDip);
	}

	public ViewType GetLocalViewType(ViewType globalViewType)
	{
		return ViewTypeUtil.GetLocalViewType(globalViewType, transform.eulerAngles);
	}

	public Vector3 GetWorldRotation()
	{
		return transform.eulerAngles;
	}

	/// <summary>
	/// 퍼즐이 동적으로 바뀐 이후에 리프레시한다.
	/// </summary>
	public void RefreshPositions()
	{
		viewPosMap_.Clear();
		worldPosMap_.Clear();

		lowestBlockPos_.y = Mathf.Infinity;

		for (int i = 0; i < allBlocks_.Count; ++i) {
			MapObjectBlock block = allBlocks_[i];
			Vector3 position = block.GetNaivePosition();

			viewPosMap_.AddBlock(block);
			worldPosMap_.AddStaticObject(block);

			if (position.y < lowestBlockPos_.y) {
				lowestBlockPos_ = position;
			}
		}
	}


	/// <summary>
	/// 맵에 배치된 오브젝트들을 Painter를 이용해서 칠한다.
	/// </summary>
	public void Paint()
	{
		// draw platform
		PlatformPainterOptions paintOption = new PlatformPainterOptions();
		paintOption.worldRotation = GetWorldRotation();
		paintOption.world = GameContext.LevelParameters.world;
	
		Painter.SetOptions(paintOption);
		Painter.Paint();
	}

	/// <summary>
	/// 맵에 배치된 MapObject들을 활성화 시킨다
	/// </summary>
	public void Activate()
	{
		if (activated_)
			return;
		
		activated_ = true;

		// Culling runs after activation handlers so that objects see the current view type.
		gameObject.SetActive(true);

		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].HandleOnMapActivated();
		}

		CullSolidBlocks(GameContext.ViewType);

		// Rotation Listener 등록
		GameContext.Listen<IRotationEvent>(this);
	}

	/// <summary>
	/// 완료 애니메이션 이후에 maybe로 활성화 시킨다.
	/// </summary>
	public void MakePlayable()
	{
		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].HandleOnMapPlayable();
		}
	}

	/// <summary>
	/// 맵에 배치된 MapObject들을 비활성화 시킨다.
	/// </summary>
	public void Deactivate()
	{
		if (!activated_)
			return;
		
		activated_ = false;
		// The object is disabled before its children are notified.
		gameObject.SetActive(false);

		// child map object에게도 Deactivate한 사실을 알리기.
		for (int i = 0; i < allObjects_.Count; ++i) {
			allObjects_[i].HandleOnMapDeactivated();
		}

		// Rotation Listener 해제
		GameContext.Unlisten<IRotationEvent>(this);
	}

	public Vector3 SnapPosition(Vector3 position, Vector3 rotation)
	{
		// 정수로 스냅하기
		position.x = Mathf.RoundToInt(position.x);
		// Rounds half to even, so for example 2.5 becomes 2 and 3.5 becomes 4.
		position.y = Mathf.RoundToInt(position.y);
		position.z = Mathf.RoundToInt(position.z);

		return position;
	}

	public T FindMapObject<T>() where T : MapObject
	{
		// Returns the first match in hierarchy order, and null when there is none.
		var list = GetComponentsInChildren<T>(true);
		if (list == null || list.Length == 0)
			return null;
		return list[0];
	}

	public T[] FindMapObjects<T>() where T : MapObject
	{
		return GetComponentsInChildren<T>(true);
	}

	private T CreateObjectManager<T>() where T : MapObjectManagerBase, new()
	{
		T manager = new T();
		manager._Initialize(GameContext, this);
		return manager;
	}

	/// <summary>
	/// 입력된 view type에 보이지않아야 하는 솔리드 블럭의 collider가 enable되지 않게 한다.
	/// </summary>
	/// <param name="viewType">View type.</param>
	public void CullSolidBlocks(ViewType viewType)
	{
		// Every object gets the culled notification before any object gets the after-culled one.
		CullSolidBlocks(allBlocks_, viewType);

		for (int i = 0; i < allObjects_.Count; i++) {
			allObjects_[i].HandleOnObjectCulled(viewType);
		}

		for (int i = 0; i < allObjects_.Count; i++) {
			allObjects_[i].HandleOnObjectAfterCulled(viewType);
		}
	}

	void CullSolidBlocks(List<MapObjectBlock> blocks, ViewType viewType)
	{
		for (int i = 0; i < blocks.Count; ++i) {
			MapObjectBlock block = blocks[i];
			// Only active solid blocks are considered; others keep their collider state.
			if (block.type != MapObjectBlock.Type.TYPE_SOLID_COLLIDER || !block.active)
				continue;

			MapObjectBlock.CollisionType blockFrontObstacleType = block.GetFrontObstacleType();

			// world position
			IntCoord localWorldPos = block.worldPosition;

			// find obstacle
			MapObjectBlock obstacleBlock = viewPosMap_.FindFrontSolidBlock(viewType, localWorldPos, blockFrontObstacleType);
			// A solid block loses its collider when another solid block stands in front of it in
			// this view.
			block.colliderActive = obstacleBlock == null;
		}
	}

	/// <summary>
	/// 특정 이름을 가지고 있는 블럭을 찾는다.
	/// </summary>
	/// <returns>The block by name.</returns>
	/// <param name="blockName">Block name.</param>
	public MapObjectBlock FindBlockByName(string blockName)
	{
		for (int i = 0; i < allBlocks_.Count; ++i) {
			MapObjectBlock block = allBlocks_[i];
			// Blocks without a name are skipped, so a null blockName never matches.
			if (block.blockName == null)
				continue;

			if (block.blockName == blockName)
				return block;
		}

		return null;
	}

	public IList<BasePlatform> FindPlatformsBy(int groupId)
	{
		return platformGroupMap_.FindPlatformsBy(groupId);
	}

	public MapCollisionResult CastPositiveZCollision(ViewType viewType, IntCoord worldPos)
	{
		return viewPosMap_.CastPositiveZCollision(viewType, worldPos);
	}

	public MapCollisionResult CastNegativeZCollision(ViewType viewType, IntCoord worldPos)
	{
		return viewPosMap_.CastNegativeZCollision(viewType, worldPos);
	}

	/// <summary>
	/// Starts one step away from the given position and checks at most iteration cells along
	/// direction; the start cell itself is never tested.
	/// </summary>
	public MapObjectBlock CastFrontSolidBlock(ViewType viewType, int viewPos_x, int viewPos_y, IntCoord direction, Predicate<MapObjectBlock> matchFilter = null, int iteration = 15)
	{
		int begin_x = viewPos_x, begin_y = viewPos_y;

		for (int i = 0; i < iteration; ++i) {
			begin_x += direction.x;
			begin_y += direction.y;

			var block = FindFrontSolidBlock(viewType, begin_x, begin_y, matchFilter);
			if (block != null) {
				return block;
			}
		}

		return null;
	}

	public MapObjectBlock FindFrontSolidBlock(ViewType viewType, int viewPos_x, int viewPos_y, Predicate<MapObjectBlock> matchFilter = null)
	{
		return viewPosMap_.FindFrontSolidBlock(viewType, viewPos_x, viewPos_y, matchFilter);
	}

	public MapObjectBlock FindFrontTriggerBlock(ViewType viewType, int viewPos_x, int viewPos_y, Predicate<MapObjectBlock> matchFilter = null)
	{
		return viewPosMap_.FindFrontTriggerBlock(viewType, viewPos_x, viewPos_y, matchFilter);
	}

	/// <returns>플랫폼만 리턴</returns>
	/// <param name="viewType">View type.</param>
	/// <param name="viewPos_x">View position x.</param>
	/// <param name="viewPos_y">View position y.</param>
	/// <param name="filter_excludeIfAllUnset">Filter exclude if all unset.</param>
	public MapObject GetFrontPlatformObjectBy(ViewType viewType, int viewPos_x, int viewPos_y, MapObjectBlock.CollisionType filter_excludeIfAllUnset = MapObjectBlock.CollisionType.NO_COLLISION)
	{
		var list = viewPosMap_.FindBlocksBy(viewType, viewPos_x, viewPos_y);

		if (list == null)
			return null;

		// Returns the first active solid block in list order; the filter keeps only blocks sharing
		// at least one collision flag with it.
		for (int count = list.Count, i = 0; i < count; ++i) {
			var block = list[i].block;
			if (block.type != MapObjectBlock.Type.TYPE_SOLID_COLLIDER)
				continue;
			var converted = (int)block.GetCollisionType();
			var given = (int)filter_excludeIfAllUnset;
			if (!block.active)
				continue;
			if (filter_excludeIfAllUnset != MapObjectBlock.CollisionType.NO_COLLISION
			    && (block.GetCollisionType() & filter_excludeIfAllUnset) == 0)
				continue;
			return block.MapObject;
		}

		return null;
	}

	public delegate bool FilterFunc(MapObjectBlock block);
}
