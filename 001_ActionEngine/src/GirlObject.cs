/*
 * Places an NPC that plays a scripted meeting when a character stands on it. On init it replaces a
 * placeholder model with the playing mascot's model. OnStandAction runs at most once, and only
 * while CheckpointFlatObject.Current exists and is not Activated and the floor below is not a
 * FanPlatform. The Action_ callbacks share chrLockInst_: OnSetup pauses play time, hides the HUD,
 * locks the character and pulls both views toward the camera. OnPreEnd brings the HUD and time
 * back, and OnEnd restores the views and releases the lock, so OnSetup must run before OnEnd.
 */
using System;
using UnityEngine;

public class GirlObject : StandActionFlatObject
{
    [SerializeField]
    GameObject zzzObj;
    public ActionObject actionObj;
    public ActionObject rotateActionObj;

    [SerializeField]
    GameObject modelObj;

    /// <summary>
    /// Max用の環境色（灰色）に対するエリーの差し替え用マテリアル
    /// </summary>
    [SerializeField]
    Material npcMaterial;

    /// <summary>
    /// Lock taken in Action_OnSetup and released in Action_OnEnd.
    /// </summary>
    LockInstance chrLockInst_;

    public static GirlObject Current { get; private set; }

    protected override void OnInit()
    {
        base.OnInit();

        ApplyMascot(GameContext.PlayingMascotId);
    }

    protected override void OnMapActivated()
    {
        base.OnMapActivated();
        Current = this;
    }

    protected override void OnMapDeactivated()
    {
        base.OnMapDeactivated();

        if (Current == this) Current = null;
    }

    /// <summary>
    /// Without a resource for the id, the placeholder model is kept. Otherwise the new model takes
    /// the placeholder's local position, scale and rotation under view. Its "max" child is hidden,
    /// "ellie" gets npcMaterial, "girl_idle" plays, and the placeholder is destroyed.
    /// </summary>
    void ApplyMascot(string mascotId)
    {
        var dMgr = Backpack.Locator.Resolve<DataManager>();
        var prov = dMgr.GetProvider<MascotDataProvider>();
        var res  = prov.GetResource(mascotId);
        if (res == null)
        {
            return;
        }

        var t = modelObj.transform;
        var gameModelObj = GameObject.Instantiate(res.gameModel) as GameObject;
        gameModelObj.name = "Model";
        Transform tm = gameModelObj.transform;
        tm.SetParent(view, t.localPosition, t.localScale, t.localRotation);

        var max = tm.FindChild("max");
        max.gameObject.SetActive(false);

        var ellie = tm.FindChild("ellie");
        ellie.GetComponent<Renderer>().sharedMaterial = npcMaterial;

        var gameModelAnim = gameModelObj.GetComponent<Animation>();
        gameModelAnim.clip = gameModelAnim.GetClip("girl_idle");

        gameModelAnim.Play();

        GameObject.DestroyObject(modelObj);
    }

    protected override void OnViewTypeChange(ViewType viewType, bool changed)
    {
        base.OnViewTypeChange(viewType, changed);

        // Rotates only when the view type actually changed.
        if (changed)
        {
            Vector3 angle = ViewTypeUtil.GetAngleFrom(viewType);

            rotateActionObj
                .Set("$rot", angle)
                .Play(false);
        }
    }

    protected override bool OnStandAction(Character character)
    {
        if (!ShouldExecuteStandAction()) return false;

        // Set before the action so ShouldExecuteStandAction refuses every later stand.
        Used = true;

        character.Stop();

        actionObj.Play(false);

        GameContext.Emit<IGirlObjectEvent>(x => x.OnMeetGirl(this));

        // 「rescue_ellie」を記録
        LogMediator.LogEvent ("game", "rescue_ellie");

        return true;
    }

    bool ShouldExecuteStandAction()
    {
        // エリーの下方向に床オブジェクトがあれば、立ち位置エリア判定を無効化する
        // ファンに乗っていると正規のブロック判定ができず、立ち位置エリアを探索する際のチェック対象になる「隠し通路」に侵入しうるため
        var viewPos = WorldPositionUtil.GetViewPos(worldPosition, GameContext.ViewType);
        // Looks at the cell just below the girl in view coordinates.
        viewPos.y--;
        var floorObj = Parent.GetFrontPlatformObjectBy(
            GameContext.ViewType, viewPos.x, viewPos.y, MapObjectBlock.CollisionType.NO_COLLISION);
        if (floorObj != null && floorObj is FanPlatform)
        {
            return false;
        }

        // チェックポイント判定
        if ((CheckpointFlatObject.Current == null) || CheckpointFlatObject.Current.Activated) return false;

        if (this.Used) return false;

        return true;
    }

    #region ActionObject Callbacks

    public void Action_OnCreate(ActionObject obj)
    {
        // Needs CheckpointFlatObject.Current to be set when the action is created.
        obj.Set("checkpoint", CheckpointFlatObject.Current.gameObject);
        obj.Set("onSkip", new Action(() =>
        {
            // Skipping completes the action, then puts the character back into its idle animation.
            obj.Complete();

            this.Character.SetAnimState<CharacterIdleAnimState>(null, false);
        }));
    }

    public void Action_OnSetup()
    {
        GameContext.PausePlayTime();

        CharacterControlDisplay.Instance.Hide(true);
        StatusGroup.Instance.Hide(true);

        this.Character.Stop();

        // Stored so Action_OnEnd can release it.
        this.chrLockInst_ = this.Character.MakeUnmovable();
        this.Character.SetAnimState<CharacterRidingAnimState>(null, false);
        Character.MakeOverlay();

        MakeOverlay();

        // The girl's own view stays hidden for the scene.
        view.gameObject.SetActive(false);
    }

    public void Action_OnPreEnd()
    {
        Letterbox.Instance.Hide();

        CharacterControlDisplay.Instance.Show(true);
        StatusGroup.Instance.Show(true);

        GameContext.ResumePlayTime();
    }

    public void Action_OnEnd()
    {
        RestoreOverlay();
        Character.RestoreOverlay();

        this.chrLockInst_.Release();
    }

    void MakeOverlay()
    {
        MapOverlayUtility.SetDistanceFromCamera(view, GameContext.ViewType, 5.0f);
    }

    void RestoreOverlay()
    {
        // Returns the view to its parent's origin rather than to a saved position.
        view.localPosition = Vector3.zero;
    }

    #endregion // ActionObject Callbacks
}
