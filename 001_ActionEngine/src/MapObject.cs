/*
 * Base behaviour for anything placed on a map. It binds the object to its scene and map, collects
 * its MapObjectComponents, and forwards lifecycle and view events to them. Initialize must run
 * before any Handle method, because it builds the component list that the handlers iterate; each
 * component gets an event before the object's own virtual hook does. Initialize and AfterInit each
 * run at most once, and teardown on destroy happens only if Initialize ran. Editor save and
 * restore write child block names by index and carry a custom property dictionary.
 */
using ActionEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 맵에 배치되는 오브젝트의 기본이 된다.
/// </summary>
[SelectionBase]
public abstract class MapObject : MonoBehaviour, IMapSnappable
{
    /// <summary>
    /// A reused buffer for ParentGroup, so the lookup does not allocate a new list on each call.
    /// </summary>
    readonly List<MapObjectGroupBase> parents_ = new List<MapObjectGroupBase>();

    public string runtimeTypename;

    public int pathIdx_;

    List<MapObjectComponent> components_;
    BillboardGroup billboardGroup_;

    /// <summary>
    /// Guards both Initialize and OnDestroy; AfterInit has its own flag.
    /// </summary>
    bool init_;

    bool afterInit_;

    #region Inspector fields

    [SerializeField]
    protected Transform view;

    [SerializeField]
    protected Renderer renderView;

    #endregion

    #region runtime fields

    /// <summary>
    /// 에디터에서 저장/복원되는 사용자 정의 속성
    /// </summary>
    Dictionary<string, object> customProperties_;

    #endregion

    #region Properties

    public string Typename
    {
        get
        {
            // Falls back to the class name, e.g. an unset or empty value on a CubePlatform yields
            // "CubePlatform".
            if (runtimeTypename == null || runtimeTypename.Length == 0)
                return GetType().Name;
            return runtimeTypename;
        }
    }

    /// <summary>
    /// 빌보드 그룹에 속해 있는기?
    /// </summary>
    public bool IsBillboard
    {
        get { return billboardGroup_ != null; }
    }

    /// <summary>
    /// 소속 빌보드그룹
    /// </summary>
    public BillboardGroup BillboardGroup
    {
        get { return billboardGroup_; }
    }

    /// <summary>
    /// 해당 오브젝트를 사용하였는지 판단하는 값, 기둥을 밟아서 넘어갔다던가, 
    /// 상자를 밀어서 뺐는지, 버튼을 눌렀는지 등. 맵이 바뀌면서 esc 등으로 복구할시 이 값은 false가 된다.
    /// </summary>
    public bool Used
    {
        get;
        protected set;
    }

    public MapObjectGroupBase ParentGroup
    {
        // Returns the nearest MapObjectGroupBase found by Unity's search of this GameObject and
        // its ancestors, inactive ones included, or null when there is none.
        get
        {
            parents_.Clear();
            GetComponentsInParent(true, parents_);
            if (parents_.Count == 0)
                return null;
            return parents_[0];
        }
    }

    /// <summary>
    /// 월드 오프셋이 제외된 순수한 맵 절대 좌표. 
    /// 이 맵이 전체 스테이지의 어느부분에 위치하는지를 알수 없다.
    /// </summary>
    public virtual IntCoord worldPosition
    {
        get
        {
            return WorldPositionUtil.FromVectorPosition(transform.position);
        }
    }

    /// <summary>
    /// 보고있는 서피스에 적용된 좌표값.
    /// 기본적으로 worldPosition과 같으나, fliipSurface의 경우에는 x축이 반대로 되고,
    /// backSurface의 경우 z축이 반대로 된다.
    /// </summary>
    public IntCoord ViewPosition
    {
        get
        {
            // Depends on Parent, so it is valid only after Initialize.
            return WorldPositionUtil.GetViewPos(worldPosition, Parent.GameContext.ViewType);
        }
    }

    public Vector3 nativePosition
    {
        get
        {
            return transform.position;
        }
    }

    public GameScene GameContext { get; private set; }
    public Map Parent { get; private set; }
    public Character Character { get; private set; }

    #endregion

    #region Lifecycle

    public void Initialize(GameScene gameContext, Map parent)
    {
        if (init_)
            return;

        init_ = true;

        GameContext = gameContext;
        Character = gameContext.Character;
        Parent = parent;

        components_ = new List<MapObjectComponent>();
        // Passing true includes inactive children, as well as components on this GameObject, so
        // blocks on disabled children are initialized too.
        PutChildrenComponents(components_);

        // Components are initialized before OnInit, so subclass OnInit overrides see components
        // that are already set up.
        for (int i = 0; i < components_.Count; ++i)
            components_[i].Init(GameContext);

        OnInit();
    }

    protected void OnDestroy()
    {
        if (init_)
        {
            // Components are uninitialized before the object's own OnUninit, in the same order as
            // initialization.
            for (int i = 0; i < components_.Count; ++i)
                components_[i].Uninit();

            OnUninit();
        }
    }

    /// <summary>
    /// A second one-shot phase, separate from Initialize; its caller decides when it runs, and
    /// BasePlatform applies start visibility here.
    /// </summary>
    public void AfterInit()
    {
        if (afterInit_)
            return;

        afterInit_ = true;

        OnAfterInit();
    }

    protected virtual void PutChildrenComponents(List<MapObjectComponent> components)
    {
        GetComponentsInChildren(true, components);
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnUninit()
    {
    }

    protected virtual void OnAfterInit()
    {
    }

    #endregion

    #region Related to Views

    public virtual Transform GetViewTransform()
    {
        return view;
    }
    
    public virtual int GetViewRendererCount()
    {
        return 1;
    }

    public virtual Renderer GetViewRenderer(int index = 0)
    {
        return renderView;
    }

    #endregion

    #region Event Handlers using Lifecycles

    public void HandleOnRotationStart()
    {
        // Each handler sends the event to every component first and then to this object's own
        // hook. The map playable and map deactivated handlers skip the components.
        for (int i = 0; i < components_.Count; ++i)
            components_[i].OnRotationStart();

        OnRotationStart();
    }

    public void HandleOnRotationEnd(Vector3 angle)
    {
        for (int i = 0; i < components_.Count; ++i)
            components_[i].OnRotationEnd(angle);

        OnRotationEnd(angle);
    }

    public void HandleOnViewTypeChange(ViewType viewType, bool changed)
    {
        for (int i = 0; i < components_.Count; ++i)
            components_[i].OnViewTypeChange(viewType, changed);

        OnViewTypeChange(viewType, changed);
    }

    public void HandleOnObjectCulled(ViewType viewType)
    {
        for (int i = 0; i < components_.Count; ++i)
            components_[i].OnObjectCulled(viewType);

        OnObjectCulled(viewType);
    }

    public void HandleOnObjectAfterCulled(ViewType viewType)
    {
        for (int i = 0; i < components_.Count; ++i)
            components_[i].OnObjectAfterCulled(viewType);

        OnObjectAfterCulled(viewType);
    }

    public void HandleOnMapActivated()
    {
        for (int i = 0; i < components_.Count; ++i)
            components_[i].NotifyMapActivated();

        OnMapActivated();
    }

    public void HandleOnMapPlayable()
    {
        OnMapPlayable();
    }

    public void HandleOnMapDeactivated()
    {
        OnMapDeactivated();
    }

    protected virtual void OnRotationStart()
    {
    }

    protected virtual void OnRotationEnd(Vector3 angle)
    {
    }

    protected virtual void OnViewTypeChange(ViewType viewType, bool changed)
    {
    }

    protected virtual void OnMapActivated()
    {
    }

    protected virtual void OnMapDeactivated()
    {
    }

    protected virtual void OnMapPlayable()
    {
    }

    protected virtual void OnObjectCulled(ViewType viewType)
    {
    }

    protected virtual void OnObjectAfterCulled(ViewType viewType)
    {
    }

    #endregion

    #region Editor related logics

    /// <summary>
    /// 좌표를 정수 단위로 스냅한다.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public virtual Vector3 SnapPosition(Vector3 position, Vector3 rotation)
    {
        // Rounds each axis on its own, e.g. (1.4, 2.6, -0.6) becomes (1, 3, -1); the base version
        // ignores rotation.
        position.x = Mathf.RoundToInt(position.x);
        position.y = Mathf.RoundToInt(position.y);
        position.z = Mathf.RoundToInt(position.z);
        return position;
    }

    /// <summary>
    /// 저장된 속성에서 블럭 이름을 복원한다. (구버전)
    /// </summary>
    /// <param name="properties"></param>
    [Obsolete]
    public virtual void Editor_Deserialize(Hashtable properties)
    {
        // Keys take the form "<index>_blockName", with the index in GetComponentsInChildren order,
        // so saved names map back to the right blocks only if block order is unchanged.
        var blocks = GetComponentsInChildren<MapObjectBlock>();
        for (int i = 0; i < blocks.Length; ++i)
        {
            string k = i + "_blockName";
            if (!properties.ContainsKey(k))
                continue;

            string blockName = properties.GetValue(k, string.Empty);
            blocks[i].blockName = blockName;
        }
    }

    /// <summary>
    /// 블럭 이름을 속성에 저장한다.
    /// 기본적으로 Hashtable로 처리된다. (구버전)
    /// </summary>
    /// <param name="properties"></param>
    [Obsolete]
    public virtual void Editor_Serialize(Hashtable properties)
    {
        var blocks = GetComponentsInChildren<MapObjectBlock>();
        for (int i = 0; i < blocks.Length; ++i)
        {
            string blockName = blocks[i].blockName;
            // Unnamed blocks are left out, and restore then leaves their names untouched because
            // their keys are absent.
            if (!blockName.HasValue())
                continue;
            properties.Add(i + "_blockName", blockName);
        }
    }

    public T GetCustomProperty<T>(string key, T defValue)
    {
        if (customProperties_ == null)
            return defValue;

        object value = null;
        // The stored object is cast to T, so a stored type that differs from T throws, e.g. an int
        // read back as float.
        if (customProperties_.TryGetValue(key, out value))
            return (T)value;

        return defValue;
    }

    public void SetCustomProperty(string key, object value)
    {
        if (customProperties_ == null)
            customProperties_ = new Dictionary<string, object>();
        // Replaces any earlier value for the same key.
        customProperties_[key] = value;
    }

    public virtual void Editing_Restore(Dictionary<string, object> props)
    {
        var blocks = GetComponentsInChildren<MapObjectBlock>();
        for (int i = 0; i < blocks.Length; ++i)
        {
            string k = i + "_blockName";
            if (!props.ContainsKey(k))
                continue;

            string blockName = props.GetValue(k, string.Empty);
            blocks[i].blockName = blockName;
        }

        // custom properties 유지
        customProperties_ = props.GetValue<Dictionary<string, object>>("customProperties", null);
        if (customProperties_ == null)
            customProperties_ = new Dictionary<string, object>();
    }

    public virtual void Editing_Save(Dictionary<string, object> props)
    {
        var blocks = GetComponentsInChildren<MapObjectBlock>();
        for (int i = 0; i < blocks.Length; ++i)
        {
            string blockName = blocks[i].blockName;
            if (!blockName.HasValue())
                continue;
            props.Add(i + "_blockName", blockName);
        }

        // Stores the dictionary itself, which is null if neither SetCustomProperty nor
        // Editing_Restore has run. Dictionary.Add throws if the key is already present.
        props.Add("customProperties", customProperties_);
    }

    #endregion // Editor_Related

}
