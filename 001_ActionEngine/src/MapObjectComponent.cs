/*
 * A sub-component of a map object that receives lifecycle and view events forwarded by its
 * MapObject and caches its own position. Init runs once and records the transform position along
 * with its integer world coordinate; NotifyMapActivated refreshes that cache before calling
 * OnMapActivated. Billboard and parent-group queries go through the serialized MapObject
 * reference.
 */
using UnityEngine;

/// <summary>
/// 맵 오브젝트의 컴포넌트 일종의 서브 컴포넌트. 
/// </summary>
public class MapObjectComponent : MonoBehaviour
{
    // Inspector Fields

    [SerializeField]
    private MapObject mapObject;

    // Properties

    bool init_;
    /// <summary>
    /// The cached values change only in RefreshCachedPositions, so they lag behind a moving
    /// transform until the next refresh.
    /// </summary>
    Vector3 cachedPosition_;
    IntCoord cachedWorldPosition_;

    public GameScene GameContext { get; private set; }

    public void Init(GameScene gameContext)
    {
        if (init_)
            return;
        init_ = true;

        GameContext = gameContext;
        RefreshCachedPositions();
        OnInit();
    }

    public void Uninit()
    {
        // Unlike Init, this has no guard and calls OnUninit every time.
        OnUninit();
    }

    #region Properties

    public IntCoord worldPosition
    {
        get { return cachedWorldPosition_; }
    }

    public Vector3 nativePosition
    {
        get { return cachedPosition_; }
    }

    public MapObject MapObject
    {
        get { return mapObject; }
    }

    public MapObjectGroupBase ParentGroup
    {
        get { return MapObject.ParentGroup; }
    }

    public bool isBillboard
    {
        // Requires the serialized mapObject reference to be assigned.
        get { return mapObject.IsBillboard; }
    }

    public BillboardGroup billboardGroup
    {
        get { return mapObject.BillboardGroup; }
    }

    #endregion // Properties

    #region Lifecycle

    /// <summary>
    /// Reads the live transform position, unlike the cached nativePosition.
    /// </summary>
    public Vector3 GetNaivePosition()
    {
        return transform.position;
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnUninit()
    {
    }

    #endregion // Lifecycle

    #region Event Handelrs

    public virtual void OnRotationStart()
    {
    }

    public virtual void OnRotationEnd(Vector3 angle)
    {
    }

    public virtual void OnViewTypeChange(ViewType viewType, bool changed)
    {
    }

    public virtual void OnObjectCulled(ViewType viewType)
    {
    }

    public virtual void OnObjectAfterCulled(ViewType viewType)
    {
    }

    public void NotifyMapActivated()
    {
        RefreshCachedPositions();
        OnMapActivated();
    }

    public void RefreshCachedPositions()
    {
        cachedPosition_ = transform.position;
        cachedWorldPosition_ = WorldPositionUtil.FromVectorPosition(cachedPosition_);
    }

    protected virtual void OnMapActivated()
    {
    }

    #endregion #region Event Handlers
}
