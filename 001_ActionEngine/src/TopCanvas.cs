/*
 * Acts as a scene singleton for reward effects drawn over the UI. It plays coin-style collect
 * animations for cubes and jewels toward their bar controllers with one shared script runner. It
 * also flies an item icon from one object to another with action definitions loaded by name. Each
 * collect kind keeps its running instance, and starting a new one kills the old one and sets the
 * bar's displayed count to 0. The flying methods return promises that resolve when the action's
 * onComplete callback fires.
 */
using ActionEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityPromise;

public sealed class TopCanvas : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and replaced by whichever TopCanvas wakes last. It stays null until then.
    /// </summary>
    private static TopCanvas instance_;

    public static TopCanvas instance
    {
        get
        {
            return instance_;
        }
    }

    public UnityEngine.GameObject blackBoard;
    public UnityEngine.GameObject whiteBoard;
    public UnityEngine.GameObject redHeart;
    public UnityEngine.GameObject blackHeart;
    public UnityEngine.GameObject jewel;
    public UnityEngine.GameObject locker;
    public UnityEngine.GameObject clock;
    public UnityEngine.Transform paperEffectPivot;
    public UnityEngine.UI.Image item;

    public Vector3 PaperEffectPosition
    {
        get
        {
            return paperEffectPivot.position;
        }
    }

    public Sprite HeartIcon
    {
        get
        {
            return heartIcon;
        }
    }

    public Sprite JewelIcon
    {
        get
        {
            return jewelIcon;
        }
    }

    [SerializeField]
    private AEScriptRunner collectMoneyAEX;
    [Header("Common Icons")]
    [SerializeField]
    private Sprite heartIcon;
    [SerializeField]
    private Sprite jewelIcon;

    private ActionInstance cubeActionInstance_;
    private ActionInstance jewelActionInstance_;

    private void Awake()
    {
        instance_ = this;
    }

    /// <summary>
    /// Kills the cube animation and also resets the bar's displayed count to 0, with or without a
    /// tween.
    /// </summary>
    public void KillCollectingCubes(bool useTween = true)
    {
        if (cubeActionInstance_ != null) {
            cubeActionInstance_.Kill();
        }

        if (CubeBarController.instance != null) {
            CubeBarController.instance.FakeUpdateCount(0, useTween);
        }
    }

    public void PlayCollectingCubes(Transform startParent,
        int count,
        float birthDelayRatio = 1.0f,
        float moveDelayRatio = 0.0f,
        Action onComplete = null)
    {
        // With no cube bar, nothing plays and onComplete is never called, so callers waiting on it
        // will not continue.
        if (CubeBarController.instance == null) {
            return;
        }

        // Clears any earlier cube animation and snaps the bar to 0 without a tween, so the new
        // animation starts from a known state.
        KillCollectingCubes(false);

        // The sequence runs onComplete only after the collect script finishes. The dictionary
        // entries fill the script's named parameters, and the bar object is where the items fly
        // to.
        cubeActionInstance_ = AE.PlayUnscaled(AE.Sequence(
            collectMoneyAEX.Create(new Dictionary<string, object>() {
                { "$count", count },
                { "$birth_ratio", birthDelayRatio },
                { "$move_ratio", moveDelayRatio },
                { "$start_parent", startParent },
                { "$money_bar", CubeBarController.instance.gameObject },
                { "$money_src", "cube" },
            }),
            AE.Script(onComplete)));
    }

    public void KillCollectingJewel(bool useTween = true)
    {
        if (jewelActionInstance_ != null) {
            jewelActionInstance_.Kill();
        }

        if (JewelBarController.instance != null) {
            JewelBarController.instance.FakeUpdateCount(0, useTween);
        }
    }

    public void PlayCollectingJewel(Transform startParent,
        int count,
        Action onComplete = null)
    {
        // As with cubes, a missing jewel bar means no animation and no onComplete.
        if (JewelBarController.instance == null) {
            return;
        }

        KillCollectingJewel(false);

        // Unlike cubes, the jewel ratios are fixed at 0 and 1 rather than taken from the caller.
        jewelActionInstance_ = AE.PlayUnscaled(AE.Sequence(
            collectMoneyAEX.Create(new Dictionary<string, object>() {
                { "$count", count },
                { "$birth_ratio", 0.0f },
                { "$move_ratio", 1.0f },
                { "$start_parent", startParent },
                { "$money_bar", JewelBarController.instance.gameObject },
                { "$money_src", "jewel" },
            }),
            AE.Script(onComplete)));
    }

    public Promise<object> PlayFlyingHeart(UnityEngine.GameObject srcObj)
    {
        return new Promise<object>((resolve, reject) =>
        {
            // Keeps the heart bar shown under this tag while the heart flies. The same tag is
            // released once the flight resolves.
            BarGroup.Instance.Keep("heart_bar_without_buy");

            // Flies the heart icon to the heart bar's icon, scaling the destination up to 1.5 and
            // leaving the source without a tween. The outer promise resolves only after the inner
            // one does.
            instance.PlayFlyingItem(heartIcon,
                srcObj,
                HeartBarController.instance.heartIcon,
                false,
                1.5f)
            .Then(() =>
            {
                BarGroup.Instance.Unkeep("heart_bar_without_buy");
                resolve(null);
            })
            .Run();
        });
    }

    public Promise<object> PlayFlyingItem(Sprite itemSpr,
        UnityEngine.GameObject srcObj,
        UnityEngine.GameObject dstObj,
        bool playTweenForSrc,
        float dstBigVal = 1.5f)
    {
        return new Promise<object>((resolve, reject) =>
        {
            // All flights share this one Image, so a second call while one is running changes the
            // sprite and size of the same object.
            item.sprite = itemSpr;
            item.SetNativeSize();

            // When playTweenForSrc is false, the normal and big values are both 1.0.
            ActionConverter src_wave = ActionConverter.load(ActionManager.Get("action_icon_wave"), new Dictionary<string, object>() {
                { "self", srcObj },
                { "$normal_val", 1.0f },
                { "$big_val", playTweenForSrc ? 1.5f : 1.0f },
            }).SetUnscaled();
            ActionConverter dst_wave = ActionConverter.load(ActionManager.Get("action_icon_wave"), new Dictionary<string, object>() {
                { "self", dstObj },
                { "$normal_val", 1.0f },
                { "$big_val", dstBigVal },
            }).SetUnscaled();

            // The black board show and hide actions are built here and passed in by name, so the
            // flying action decides when they run.
            var show_blackboard = BlackBoard.instance.makeShowAction(0.3f, 0.4f).SetUnscaled();
            var hide_blackboard = BlackBoard.instance.makeHideAction(0.3f).SetUnscaled();

            // Source and destination positions are read once here as world x and y. Objects that
            // move later are not followed.
            ActionConverter.load(ActionManager.Get("action_flying_item"), new Dictionary<string, object>() {
                { "self", item.gameObject },
                { "$src_x", srcObj.transform.position.x },
                { "$src_y", srcObj.transform.position.y },
                { "$dst_x", dstObj.transform.position.x },
                { "$dst_y", dstObj.transform.position.y },
                { "$normal_scale", 0.5f },
                { "$big_scale", 1.5f },
                { "show_blackboard", show_blackboard },
                { "hide_blackboard", hide_blackboard },
                { "src_wave", src_wave },
                { "dst_wave", dst_wave },
                { "onComplete", new Action(() =>
                {
                    // reject is never called, so the promise either resolves here or stays
                    // pending.
                    resolve(null);
                })},
            })
            .SetUnscaled()
            .Play();
        });
    }
}
