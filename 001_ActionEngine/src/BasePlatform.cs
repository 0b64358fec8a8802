/*
 * Adds a map-edited group id and a start-visibility flag to platforms, applies them once after
 * initialization, and carries both through the two editor save/restore formats. OnAfterInit swaps
 * in a shared billboard material for billboard platforms and, when the platform starts hidden,
 * switches off the primary block, its collider and the view together. Each save/restore override
 * calls the base first, so block names and custom properties are handled before these two keys.
 */
using UnityEngine;

public class BasePlatform : PlatformObject
{
    [SerializeField]
    [MapEditing]
    protected int groupId;

    [SerializeField]
    [MapEditing]
    protected bool visibleOnStart = true;

    public bool VisibleOnStart
    {
        get { return visibleOnStart; }
    }

    public int GroupId
    {
        get { return groupId; }
    }

    protected override void OnAfterInit()
    {
        base.OnAfterInit();

        if (IsBillboard)
        {
            Material billboardMat = SharedResources.instance.GetBillboardMaterial(renderView.sharedMaterial);
            if (billboardMat != null)
                renderView.sharedMaterial = billboardMat;
        }

        // A hidden platform needs all three switched off so that it neither blocks, collides nor
        // renders.
        if (!visibleOnStart)
        {
            PrimaryBlock.active = false;
            PrimaryBlock.colliderActive = false;
            SetViewActive(false);            
        }
    }

    #region Editor

    public override void Editor_Serialize(System.Collections.Hashtable properties)
    {
        base.Editor_Serialize(properties);
        properties.Add("groupId", groupId);
        properties.Add("visibleOnStart", visibleOnStart);
    }

    public override void Editor_Deserialize(System.Collections.Hashtable properties)
    {
        base.Editor_Deserialize(properties);
        // Missing keys fall back to group 0 and visible, which match the field defaults.
        groupId = properties.GetValue("groupId", 0);
        visibleOnStart = properties.GetValue("visibleOnStart", true);
    }

    public override void Editing_Restore(System.Collections.Generic.Dictionary<string, object> props)
    {
        base.Editing_Restore(props);

        groupId = props.GetValue<int>("groupId", 0);
        visibleOnStart = props.GetValue<bool>("visibleOnStart", true);
    }

    public override void Editing_Save(System.Collections.Generic.Dictionary<string, object> props)
    {
        base.Editing_Save(props);

        props.Add("groupId", groupId);
        props.Add("visibleOnStart", visibleOnStart);
    }

    #endregion

    /// <summary>
    /// Reports only the view object's own active flag, not whether its parents are active.
    /// </summary>
    public bool ViewActive
    {
        get { return view.gameObject.activeSelf; }
    }

    public void SetViewActive(bool active)
    {
        view.gameObject.SetActive(active);
    }

}
