/*
 * Positions and animates the player's marker on the world map. Awake caches the Default and
 * WorldMapOverlay layer ids and reads the showPlayerPin feature flag, which toggles the pivot
 * object. When the flag is on, Awake loads the profile image once and hooks the bridge's auth
 * event so the image reloads on each status change. The pin is moved either instantly, through a
 * level object's pin stack or a fixed offset from a gate, or by a scripted action that receives
 * the target level and the show flag. MakeOverlay and RestoreOverlay move the whole hierarchy
 * between the two cached layers.
 */
using UnityEngine;
using ActionEngine;
using System.Collections.Generic;

/// <summary>
/// ワールドマップで、プレイヤーの居場所を示すピン。
/// </summary>
public sealed class PlayerPin : MonoBehaviour
{
    /// <summary>
    /// World-space offset added to a gate's position in MoveToGateObject, so the pin sits beside
    /// the gate rather than at its pivot.
    /// </summary>
    public Vector3 offsetForGate;

    private int defaultLayerId_;
    private int overlayLayerId_;

    [SerializeField]
    private GameObject pivotObj;


    [SerializeField]
    private EvledorProfileSprite remoteSprite;

    [SerializeField]
    [Header("Actions")]
    private AEScriptRunner goNextLevelAEX;

    [SerializeField]
    private AEScriptRunner goNextGateAEX;

    private bool showPin_;

    private SocialGaming.IGamingBridge gamingBridge_;

    void Awake ()
    {
        this.gamingBridge_ = Backpack.Locator.Resolve<SocialGaming.IGamingBridge>();

        defaultLayerId_ = LayerMask.NameToLayer("Default");
        overlayLayerId_ = LayerMask.NameToLayer("WorldMapOverlay");

        showPin_ = GameConfig.Default.features.showPlayerPin;
        // The pivot is hidden when the feature is off, but the pin's transform is still moved and
        // its actions still play; they receive the flag as "$show_pin".
        pivotObj.SetActive(showPin_);

        if (showPin_)
        {
            this.gamingBridge_.OnAuthStatusChanged += UpdateProfileImage;
            UpdateProfileImage();
        }
    }

    void OnDestroy ()
    {
        // This runs even when Awake never subscribed. Removing a handler that was never added
        // leaves a C# event unchanged.
        this.gamingBridge_.OnAuthStatusChanged -= UpdateProfileImage;
    }

    private void UpdateProfileImage ()
    {
        string userId = this.gamingBridge_.GetUserGameId();
        // A null id passes null to SetImage instead of asking the bridge for a picture URL.
        if (userId == null)
        {
            remoteSprite.SetImage(null, useCache: true);
        }
        else
        {
            remoteSprite.SetImage(this.gamingBridge_.GetProfilePictureUrl(userId), useCache: true);
        }
    }


    public object PlayGoNextLevel(int level)
    {
        // The level and the show flag are handed to the script as the "$target_level" and
        // "$show_pin" variables. The WaitForCompletion result is returned as object so callers can
        // yield it from a coroutine, as World3DScene does.
        return AE.Play(goNextLevelAEX.Create(new Dictionary<string, object>() {
            { "$target_level", level },
            { "$show_pin", showPin_ }
        }))
        .WaitForCompletion();
    }

    public object PlayGoNextGate(int gateLevel)
    {
        return AE.Play(goNextGateAEX.Create(new Dictionary<string, object>() {
            { "$target_level", gateLevel },
            { "$show_pin", showPin_ }
        }))
        .WaitForCompletion();
    }

    public void MoveToLevelObject(LevelObject2 levObj)
    {
        // Index 0 puts the pin first in the level's stack. The relayout without tween makes it
        // jump there in the same frame.
        levObj.InsertToPinStack(transform, 0);
        levObj.RelayoutPinStack(tween: false);
    }

    public void MoveToGateObject(GateObject2 gateObj)
    {
        transform.position = gateObj.transform.position + offsetForGate;
    }

    /// <summary>
    /// ピンをオーバーレイ表示へ切り替える。
    /// 一部のカメラエフェクトでオーバーレイ前の絵が書き変わってしまうため、
    /// 最前面に表示したいオブジェクトをオーバーレイによってマスクする必要がある。
    /// </summary>
    public void MakeOverlay()
    {
        gameObject.SetLayerRecursively(overlayLayerId_);
    }

    public void RestoreOverlay()
    {
        gameObject.SetLayerRecursively(defaultLayerId_);
    }
}
