/*
 * Indexes dynamic blocks by their position in view space, so lookup and collision queries can find
 * the blocks that share a view column. Blocks are registered with AddBlock. FindBlocksBy projects
 * each block into view coordinates for a view type, keeps the ones at the asked x and y, sorts
 * them by view z and caches the list per view type and position, taking lists from a pool. Cached
 * lists are dropped only by Clear or NotifyDynamicObjectsUpdated. The Find and Cast methods scan
 * such a list forward or backward, filtering by block type, active state and collision flags.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 맵 상의 블록들과 충돌여부 등의 정보를 빠르게 찾기위해 사용한다.
/// 사용법
/// - Clear() - 블록 정보 초기화
/// - AddBlock() - 블록들을 add. 캐릭터와 같은 다이나믹 오브젝트만 주로 add하면 됨.
/// - CastPositiveZCollision() 블록과 현재 카메라를 바라보는 위치 기준으로 z축의 양의 방향에 있는
///                            블록과의 충돌 정보 얻어오기
/// - CastNegativeZCollision() 블록과 현재 카메라를 바라보는 위치 기준으로 z축의 음의 방향에 있는
///                            블록과의 충돌 정보 얻어오기
/// </summary>
public class ViewPosMap
{
    /// <summary>
    /// Blocks that every query projects; 100 is only the starting capacity.
    /// </summary>
    private readonly List<MapObjectBlock> dynamicBlocks_ = new List<MapObjectBlock>(100);

    public ViewPosMap()
    {
        Clear();
    }

	#region public

    public void Clear()
    {
        dynamicBlocks_.Clear();
        // Cached lists are built from the old block set, so they go back to the pool here.
        ClearCachedBlockLists();
    }

    public void AddBlock(MapObjectBlock block)
    {
        // Adding a block does not drop the cache, so a column cached earlier leaves out this block
        // until NotifyDynamicObjectsUpdated or Clear; a block added twice appears twice.
        dynamicBlocks_.Add(block);
    }

    /// <summary>
    /// Non-billboard blocks use the plain world-to-view mapping. For a billboard block, the world
    /// position is taken relative to the group's position and its local rotation is undone; the
    /// view type's angle and then relativeRot are applied, and the group position is added back
    /// before the view mapping.
    /// </summary>
    static IntCoord GetViewPos(IntCoord worldPos, MapObjectBlock block, ViewType viewType)
    {
        if (!block.isBillboard)
        {
            return WorldPositionUtil.GetViewPos(worldPos, viewType);
        }

        // --> HACK: Billboard.
        BillboardGroup group = block.billboardGroup;
        var groupTr = group.transform;
        var blockTr = block.transform;

        var worldVec = WorldPositionUtil.ToVector3(worldPos);
        var groupPos = groupTr.position;
        var inv = Quaternion.Inverse(groupTr.localRotation);
        var localPos = inv * (worldVec - groupPos);

        // Combines the block parent's rotation, the inverse of the group parent's rotation and the
        // inverse group rotation.
        var relativeRot = blockTr.parent.rotation * Quaternion.Inverse(groupTr.parent.rotation) * inv;

        var transformedVec = groupPos + relativeRot * Quaternion.Euler(ViewTypeUtil.GetAngleFrom(viewType)) * localPos;
        var transformedViewPos = WorldPositionUtil.FromVectorPosition(transformedVec);

        var result = WorldPositionUtil.GetViewPos(transformedViewPos, viewType);
        return result;
    }

    /// <summary>
    /// Drops every cached column so the next queries project the blocks at their current positions.
    /// </summary>
    public void NotifyDynamicObjectsUpdated()
    {
        ClearCachedBlockLists();
    }

    /// <summary>
    /// Returns the entry with the lowest view z, whatever its type or active state; null for an
    /// empty column.
    /// </summary>
    public MapObjectBlock GetFrontBlock(ViewType viewType, int x, int y)
    {
        var indexedBlocks = FindBlocksBy(viewType, x, y);
        if (indexedBlocks == null || indexedBlocks.Count == 0)
            return null;
        return indexedBlocks[0].block;
    }

    public struct BlockInfo
    {
        public MapObjectBlock block;
        public IntCoord viewPos;

        public BlockInfo(IntCoord viewPos, MapObjectBlock block)
        {
            this.viewPos = viewPos;
            this.block = block;
        }
    }
    #endregion

    #region private
    /// <summary>
    /// Lists are reused across cache rebuilds instead of being allocated for every column.
    /// </summary>
    private readonly PlainObjectPool<List<BlockInfo>> blockListPool_ = new PlainObjectPool<List<BlockInfo>>(
        () => new List<BlockInfo>(), 50);

    /// <summary>
    /// Keyed by GetHash; a null value records that the column holds no block, so repeated misses
    /// skip the scan too.
    /// </summary>
    private readonly Dictionary<int, List<BlockInfo>> cachedBlocksByViewPos_ = new Dictionary<int, List<BlockInfo>>();

    /// <summary>
    /// Packs the absolute x and y and two sign bits into one int. Example: x = -3, y = 5 gives
    /// 3*10000 + 5*10 + 2 = 30052, where bit 2 marks y as non-negative and bit 1 is missing because
    /// x is negative.
    /// </summary>
    private static int GetViewPosHash(int x, int y)
    {
        var xx = Mathf.Abs(x);
        var yy = Mathf.Abs(y);
        int sign = 0;
        if (x >= 0) sign |= 0x1;
        if (y >= 0) sign |= 0x2;
        
        return xx * 10000 + yy * 10 + sign;
    }

    /// <summary>
    /// Appends the view type as the last decimal digit. Example: view position hash 30052 with view
    /// type 1 gives 300521.
    /// </summary>
    private static int GetHash(int viewType, int x, int y)
    {
        int viewPosHash = GetViewPosHash(x, y);
        return viewPosHash * 10 + viewType;
    }

    private void ClearCachedBlockLists()
    {
        foreach (var item in cachedBlocksByViewPos_.Values)
        {
            // Null entries mark empty columns and have no list to return to the pool.
            if (item == null)
                continue;

            blockListPool_.ReleaseObject(item);
        }
        cachedBlocksByViewPos_.Clear();
    }

    //viewPos_x, viewPos_y를 앞에서 뒤로 순으로 정렬된 블록인포들을 리턴한다.
    public List<BlockInfo> FindBlocksBy(ViewType viewType, int x, int y)
    {
        int hash = GetHash((int)viewType, x, y);
        List<BlockInfo> result = null;
        // A cached null is returned as it is, so callers must handle null as well as an empty
        // list; a returned list is shared with the cache and goes back to the pool on the next
        // Clear or NotifyDynamicObjectsUpdated.
        if (cachedBlocksByViewPos_.TryGetValue(hash, out result))
        {
            return result;
        }

        //없다면 만들어 넣어주자.
        var indexedBlocks = blockListPool_.GetObject();
        // A pooled list may still hold entries from an earlier use.
        indexedBlocks.Clear();

        for (int i = 0; i < dynamicBlocks_.Count; ++i)
        {
            var block = dynamicBlocks_[i];
            var viewPos = GetViewPos(block.worldPosition, block, viewType);

            if (viewPos.x != x || viewPos.y != y)
                continue;

            int blockViewPos_z = viewPos.z;

            //뷰 z 순으로 정렬해서 삽입해주자.
            int findIndex = 0;
            // Insertion by view z: the block goes before the first entry with a greater z, so
            // blocks with equal z keep the order of dynamicBlocks_. Example: existing z values 1
            // and 4 and a new block with z 4 give index 2, after the existing 4.
            for (findIndex = 0; findIndex < indexedBlocks.Count; ++findIndex)
            {
                var info = indexedBlocks[findIndex];
                int viewPosZ = info.viewPos.z;

                if (viewPosZ > blockViewPos_z)
                {
                    break;
                }
            }

            indexedBlocks.Insert(findIndex, new BlockInfo(viewPos, block));
        }

        // An empty list goes back to the pool and null is cached in its place.
        if (indexedBlocks.Count == 0)
        {
            blockListPool_.ReleaseObject(indexedBlocks);
            indexedBlocks = null;
        }

        cachedBlocksByViewPos_.Add(hash, indexedBlocks);
        return indexedBlocks;
    }
    #endregion

    /// <summary>
    /// Scans from the highest view z toward the front and returns the first active solid collider
    /// with a lower view z than worldPos whose collision type shares a bit with collisionType, that
    /// is the nearest such block in front. Example: solid blocks at z 1 and 3 with the query at z 4
    /// return the block at z 3.
    /// </summary>
    public MapObjectBlock FindFrontSolidBlock(
        ViewType viewType, IntCoord worldPos,
        MapObjectBlock.CollisionType collisionType)
    {
        IntCoord viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);

        var indexedBlocks = FindBlocksBy(viewType, viewPos.x, viewPos.y);
        if (indexedBlocks == null)
            return null;

        int count = indexedBlocks.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            BlockInfo info = indexedBlocks[i];

            if (info.block.type != MapObjectBlock.Type.TYPE_SOLID_COLLIDER)
                continue;

            IntCoord cur = info.viewPos;
            if (cur.z >= viewPos.z)
                continue;

            var block = info.block;
            if (block.active == false)
                continue;

            if ((block.GetCollisionType() & collisionType) == 0)
            {
                continue;
            }

            return block;
        }
        return null;
    }

    /// <summary>
    /// Ignores view z: returns the frontmost active solid collider in the column that passes
    /// matchFilter.
    /// </summary>
    public MapObjectBlock FindFrontSolidBlock(ViewType viewType, int viewPos_x, int viewPos_y,
        System.Predicate<MapObjectBlock> matchFilter = null)
    {
        return FindFrontBlock(MapObjectBlock.Type.TYPE_SOLID_COLLIDER, viewType, viewPos_x, viewPos_y, matchFilter);
    }

    /// <summary>
    /// Ignores view z: returns the frontmost active trigger block in the column that passes
    /// matchFilter.
    /// </summary>
    public MapObjectBlock FindFrontTriggerBlock(ViewType viewType, int viewPos_x, int viewPos_y,
        System.Predicate<MapObjectBlock> matchFilter = null)
    {
        return FindFrontBlock(MapObjectBlock.Type.TYPE_TRIGGER, viewType, viewPos_x, viewPos_y, matchFilter);
    }

    /// <summary>
    /// Walks from the lowest view z, so the frontmost block with the asked type, active and
    /// accepted by matchFilter wins; a null filter accepts every block.
    /// </summary>
    public MapObjectBlock FindFrontBlock(MapObjectBlock.Type blockType,
        ViewType viewType, int viewPos_x, int viewPos_y,
        System.Predicate<MapObjectBlock> matchFilter = null)
    {
        var indexedBlocks = FindBlocksBy(viewType, viewPos_x, viewPos_y);

        if (indexedBlocks == null || indexedBlocks.Count == 0)
            return null;

        int count = indexedBlocks.Count;
        for (var i = 0; i < count; i++)
        {
            var result = indexedBlocks[i];

            var block = result.block;

            if (block.type != blockType)
                continue;

            if (block.active == false)
                continue;

            if (matchFilter != null && matchFilter(block) == false)
                continue;

            return block;
        }

        return null;
    }

    /// <summary>
    /// Scans forward from the front and returns the nearest active solid collider with a greater
    /// view z than worldPos that has frontZCollision or backZCollision set, together with its view
    /// position. Example: solids at z 2 and 6 with the query at z 3 return the block at z 6.
    /// </summary>
    public MapCollisionResult CastPositiveZCollision(ViewType viewType, IntCoord worldPos)
    {
        IntCoord viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);

        var indexedBlocks = FindBlocksBy(viewType, viewPos.x, viewPos.y);
        // An empty column gives NO_COLLISION with a default coordinate.
        if (indexedBlocks == null)
            return new MapCollisionResult(MapCollisionType.NO_COLLISION, null, default(IntCoord));

        int count = indexedBlocks.Count;
        for (var i = 0; i < count; i++)
        {
            BlockInfo info = indexedBlocks[i];
            if (info.block.type != MapObjectBlock.Type.TYPE_SOLID_COLLIDER)
                continue;

            IntCoord cur = info.viewPos;
            if (cur.z <= viewPos.z)
                continue;

            var block = info.block;
            if (block.active == false)
                continue;

            if (block.frontZCollision == false
                && block.backZCollision == false)
                continue;

            return new MapCollisionResult(MapCollisionType.FOUND_COLLISION, block, cur);
        }

        return new MapCollisionResult(MapCollisionType.NO_COLLISION, null, default(IntCoord));
    }

    /// <summary>
    /// Scans from the back and returns the nearest active solid collider with a smaller view z than
    /// worldPos that has frontZCollision or backZCollision set. Example: solids at z 2 and 6 with
    /// the query at z 7 return the block at z 6.
    /// </summary>
    public MapCollisionResult CastNegativeZCollision(ViewType viewType, IntCoord worldPos)
    {
        IntCoord viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);

        var indexedBlocks = FindBlocksBy(viewType, viewPos.x, viewPos.y);
        if (indexedBlocks == null)
            return new MapCollisionResult(MapCollisionType.NO_COLLISION, null, default(IntCoord));

        int count = indexedBlocks.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            BlockInfo info = indexedBlocks[i];
            if (info.block.type != MapObjectBlock.Type.TYPE_SOLID_COLLIDER)
                continue;

            IntCoord cur = info.viewPos;
            if (cur.z >= viewPos.z)
                continue;

            var block = info.block;
            if (block.active == false)
                continue;

            if (block.frontZCollision == false
                && block.backZCollision == false)
                continue;

            return new MapCollisionResult(MapCollisionType.FOUND_COLLISION, block, cur);
        }

        return new MapCollisionResult(MapCollisionType.NO_COLLISION, null, default(IntCoord));
    }
}
