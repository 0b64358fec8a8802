/*
 * Runtime and editor behaviour for function-group actions. Each action fetches the groups on its
 * data's layer mask from the map's FunctionGroupManager. Run animates them in play, while
 * Editing_Execute and Editing_Undo apply and revert the end state instantly. The Down variants
 * drive tweens through PlatformGroupActions; the Up and Sphere variants build per-object parameter
 * dictionaries and play named actions loaded through ActionManager and ActionConverter.
 * Editing_Undo reads active states recorded by Editing_Execute, so Execute must run first.
 */
using System.Collections.Generic;
using ActionEngine;
using UnityEngine;

public sealed class FunctionGroupActionData
{
    /// <summary>
    /// Layer mask, matched bitwise against each group's GroupLayer in
    /// FunctionGroupManager.GetGroups.
    /// </summary>
    public MapObjectGroupLayerEnum targetLayer;
    public FunctionGroupActionType actionType;
    /// <summary>
    /// Offset used only by FunctionGroupMoveAction, converted with ToVector3.
    /// </summary>
    public IntCoord moveDelta;
}

public abstract class FunctionGroupActionBase
{
    protected Map Map { get; private set; }
    protected FunctionGroupActionData Data { get; private set; }
    protected FunctionGroupManager GroupManager { get; private set; }

    /// <summary>
    /// Called by FunctionGroupActionCreator right after construction; until then Map, Data and
    /// GroupManager are null.
    /// </summary>
    internal void _SetProps(Map map, FunctionGroupActionData data)
    {
        this.Map = map;
        this.GroupManager = map.FunctionGroupManager;
        this.Data = data;
    }

    abstract public void Run();
    abstract public void Editing_Execute();
    abstract public void Editing_Undo();

    protected FunctionGroupActionBase() { }
}

/// <summary>
/// Tween helpers behind the Down show and hide actions; targets may be any GameObjects.
/// </summary>
public static class PlatformGroupActions
{
    /// <summary>
    /// One shared instance per direction, so a new ShowDown first brings any ShowDown already
    /// running, on any targets, to its end.
    /// </summary>
    static readonly ActionInstance showDownActionInstance_ = new ActionInstance();
    /// <summary>
    /// Separate from the show instance, so a hide completes only earlier hides and leaves a running
    /// show alone.
    /// </summary>
    static readonly ActionInstance hideDownActionInstance_ = new ActionInstance();

    public static void ShowDown(GameObject[] targets)
    {
        showDownActionInstance_.Complete();
        var action = AE.Parallel();
        for (int i = 0; i < targets.Length; ++i)
        {
            var target = targets[i];
            var trans = target.transform;
            // Each target jumps up 10 units instantly, waits 0.1 s, is activated, then drops 10
            // units over 1 s with BackOut easing, ending at its starting height; all targets run
            // in parallel.
            var seqAction = AE.Sequence(
                trans.AEMoveY(10f, 0f).SetRelative(true),
                AE.Delay(0.1f),
                AE.Script(() => target.SetActive(true)),
                trans.AEMoveY(-10f, 1f).SetRelative(true).SetEasing(Easings.BackOut));

            action.AddAction(seqAction);
        }

        AE.Play(action, showDownActionInstance_);
    }
    public static void HideDown(GameObject[] targets)
    {
        hideDownActionInstance_.Complete();
        // Each target sinks 10 units over 1 s and is deactivated when it stops; it is then put back
        // at its resting place while hidden.
        var action = AE.Parallel().SetCapacity(targets.Length);
        for (int i = 0; i < targets.Length; ++i) {
            var target = targets[i];
            var trans = target.transform;
            var seqAction = AE.Sequence(
                trans.AEMoveY(-10f, 1f).SetRelative(true).SetEasing(Easings.BackIn),
                AE.Script(() => target.SetActive(false)),
                trans.AEMoveY(10f, 0f).SetRelative(true));

            action.AddAction(seqAction);
        }

        AE.Play(action, hideDownActionInstance_);
    }
}

/// <summary>
/// Base of the show variants; ShowUp and ShowSphere override only Run and share this editing pair.
/// </summary>
public class FunctionGroupShowDownAction : FunctionGroupActionBase
{
    /// <summary>
    /// Active state of each group just before Editing_Execute, keyed by group; a repeated Execute
    /// overwrites an entry with the state at that time.
    /// </summary>
    private Dictionary<FunctionGroup, bool> orgActiveData_ = new Dictionary<FunctionGroup, bool>();

    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);

        // Copied into an array because GetGroups returns a shared list that the next GetGroups
        // call clears.
        GameObject[] list = new GameObject[targets.Count]; 
        for (int i = 0; i < targets.Count; ++i) {
            list[i] = targets[i].gameObject;
        }
       
        PlatformGroupActions.ShowDown(list);
    }

    public override void Editing_Execute()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        for (int i = 0; i < targets.Count; ++i) {
            var target = targets[i];
            orgActiveData_[target] = target.gameObject.activeSelf;

            // Editing shows the end state of the show at once, with no tween.
            target.gameObject.SetActive(true);
        }
    }

    public override void Editing_Undo()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        for (int i = 0; i < targets.Count; ++i)
        {
            var target = targets[i];
            // The indexer needs an entry made by Editing_Execute; a group that joined the layer
            // since then has none and the lookup throws.
            target.gameObject.SetActive(orgActiveData_[target]);
        }
    }
}

public sealed class FunctionGroupShowUpAction : FunctionGroupShowDownAction
{
    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);

        List<Dictionary<string, object>> actionData = new List<Dictionary<string, object>>();
        for (int i = 0; i < targets.Count; ++i) {
            var group = targets[i];
            // One entry per group, with the group's GameObject under self; the whole list goes to
            // the action as obj_src.
            actionData.Add(new Dictionary<string, object>() {
                {"self", group.gameObject}
            });
        }

        ActionConverter.load(ActionManager.Get("action_function_group_show_up"), new Dictionary<string, object>() {
                {"obj_src", actionData}
        }).Play();
    }
}

public sealed class FunctionGroupShowSphereAction : FunctionGroupShowDownAction
{
    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        var chr = GameScene.instance.Character;

        var actionData = new List<Dictionary<string, object>>();
        for (int i = 0; i < targets.Count; ++i) {
            var group = targets[i];

            for (int j = 0; j < group.transform.childCount; ++j) {
                var target = group.transform.GetChild(j).gameObject;
                // Direction from the character to the child, scaled to length 15: a child at
                // (3,0,4) with the character at the origin gives (0.6,0,0.8)*15 = (9,0,12). A
                // child exactly at the character's position gets a zero vector.
                var vec = (target.transform.position - chr.Position).normalized * 15f;
                // Each child of each group gets its own entry, holding its group and both the
                // vector and its negation.
                actionData.Add(new Dictionary<string, object>() {
                    {"self", target.gameObject},
                    {"group", group.gameObject},
                    {"$vec", vec},
                    {"$m_vec", -vec}
                });
            }
        }

        ActionConverter.load(ActionManager.Get("action_function_group_show_sphere"), new Dictionary<string, object>() {
            {"obj_src", actionData}
        }).Play();
    }
}

/// <summary>
/// Base of the hide variants; HideUp and HideSphere override only Run and share this editing pair.
/// </summary>
public class FunctionGroupHideDownAction : FunctionGroupActionBase
{
    private Dictionary<FunctionGroup, bool> orgActiveData_ = new Dictionary<FunctionGroup, bool>();

    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);

        GameObject[] list = new GameObject[targets.Count];
        for (int i = 0; i < targets.Count; ++i) {
            list[i] = targets[i].gameObject;
        }

        PlatformGroupActions.HideDown(list);
    }

    public override void Editing_Execute()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        for (int i = 0; i < targets.Count; ++i) {
            var target = targets[i];
            orgActiveData_[target] = target.gameObject.activeSelf;

            // Editing shows the end state of the hide at once, with no tween.
            target.gameObject.SetActive(false);
        }
    }

    public override void Editing_Undo()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        for (int i = 0; i < targets.Count; ++i)
        {
            var target = targets[i];
            // Same precondition as the show variant: the group must have been recorded by
            // Editing_Execute.
            target.gameObject.SetActive(orgActiveData_[target]);
        }
    }
}

public sealed class FunctionGroupHideUpAction : FunctionGroupHideDownAction
{
    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);

        List<Dictionary<string, object>> actionData = new List<Dictionary<string, object>>();
        for (int i = 0; i < targets.Count; ++i) {
            var group = targets[i];
            // Same per-group data shape as ShowUp, played through the hide-up action.
            actionData.Add(new Dictionary<string, object>() {
                {"self", group.gameObject}
            });
        }

        ActionConverter.load(ActionManager.Get("action_function_group_hide_up"), new Dictionary<string, object>() {
                {"obj_src", actionData}
        }).Play();
    }
}

public sealed class FunctionGroupHideSphereAction : FunctionGroupHideDownAction
{
    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        var chr = GameScene.instance.Character;

        var actionData = new List<Dictionary<string, object>>();
        for (int i = 0; i < targets.Count; ++i)
        {
            var group = targets[i];

            for (int j = 0; j < group.transform.childCount; ++j)
            {
                var target = group.transform.GetChild(j).gameObject;
                var vec = (target.transform.position - chr.Position).normalized * 15f;
                // Same per-child data as ShowSphere except that no negated vector is passed.
                actionData.Add(new Dictionary<string, object>() {
                    {"self", target.gameObject},
                    {"group", group.gameObject},
                    {"$vec", vec}
                });
            }
        }

        ActionConverter.load(ActionManager.Get("action_function_group_hide_sphere"), new Dictionary<string, object>() {
            {"obj_src", actionData}
        }).Play();
    }
}

public sealed class FunctionGroupMoveAction : FunctionGroupActionBase
{
    public override void Run()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        for (int i = 0; i < targets.Count; ++i)
        {
            var target = targets[i];
            var to = target.transform.position + Data.moveDelta.ToVector3();
        }
    }

    public override void Editing_Execute()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        // With a delta of (1,0,-2), every group moves by (1,0,-2) here and back by it in
        // Editing_Undo; the pair cancels only if the layer membership and delta stay the same
        // between them.
        var to = Data.moveDelta.ToVector3();

        for (int i = 0; i < targets.Count; ++i)
        {
            var target = targets[i];
            target.transform.position += to;
        }
    }

    public override void Editing_Undo()
    {
        var targets = GroupManager.GetGroups(Data.targetLayer);
        var to = Data.moveDelta.ToVector3();

        for (int i = 0; i < targets.Count; ++i)
        {
            var target = targets[i];
            target.transform.position -= to;
        }
    }
}
