/*
 * Runs a checkpoint on the map and the butterflies that are its children. A static Current points
 * at the checkpoint of the active map. Block collisions reach OnTouchedWithCharacter. That method
 * either hands the touch to CheckpointHook, or freezes the character when Activated and then emits
 * ICheckpointEvent either way. The Play methods build butterfly flights, either directly with AE
 * tweens or by loading named actions through ActionConverter with per-butterfly dictionaries and
 * easing functions. MakeOverlay and RestoreOverlay share overlayed_ and beforeOverlayPos_, so the
 * view is pulled toward the camera once and put back when the map deactivates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ActionEngine;
using DG.Tweening;

public sealed class CheckpointFlatObject : ActionFlatObject
{
    /// <summary>
    /// PlayDisappearAction plays its parallel butterfly tween into this instance.
    /// </summary>
    readonly ActionInstance disappearActionInstance_ = new ActionInstance();
    /// <summary>
    /// Filled in OnInit from every child Butterfly, inactive ones included; all the Play methods
    /// and the color setter read it.
    /// </summary>
    Butterfly[] butterflies_;
    /// <summary>
    /// World position of view saved by MakeOverlay and written back by RestoreOverlay; only
    /// meaningful while overlayed_ is true.
    /// </summary>
    Vector3 beforeOverlayPos_ = Vector3.zero;

    [SerializeField]
    SpeechBalloon speechBalloon;

    /// <summary>
    /// True between MakeOverlay and RestoreOverlay. It keeps both idempotent, so a second
    /// MakeOverlay cannot overwrite the saved position.
    /// </summary>
    bool overlayed_;

    /// <summary>
    /// Set when this checkpoint's map activates. Deactivation clears it only if it still points
    /// here, so another checkpoint's deactivation leaves it alone.
    /// </summary>
    public static CheckpointFlatObject Current { get; private set; }

    public bool Activated { get; private set; }

    /// <summary>
    /// When any handler is attached, a character touch calls it and skips all built-in handling,
    /// including the freeze, the logging and the ICheckpointEvent.
    /// </summary>
    public event Action CheckpointHook;

    protected override void OnInit()
    {
        base.OnInit();

        if (speechBalloon != null)
        {
            speechBalloon.gameObject.SetActive(true);
        }

        // The true argument includes inactive children, so butterflies hidden in the prefab are
        // still found and colored.
        butterflies_ = GetComponentsInChildren<Butterfly>(true);
        SetButterflyColor(Butterfly.ResourceType.BLUE);

        // Starts at 1: only the first butterfly stays visible until Activate or the activation
        // effect shows the rest.
        for (int i = 1; i < butterflies_.Length; ++i)
        {
            butterflies_[i].Hide();
        }

        // Uses += so handlers already on the block are kept, unlike the cookie objects, which
        // assign.
        block.onCollideWithActor += OnCollideWithActor;
    }

    bool OnCollideWithActor(ActorMovement actor)
    {
        // Actors without a Character get false; every character touch returns true.
        Character character = actor.GetComponent<Character>();
        if (character == null)
        {
            return false;
        }

        return OnTouchedWithCharacter(character);
    }

    public void SetButterflyColor(Butterfly.ResourceType resType)
    {
        for (int i = 0; i < butterflies_.Length; ++i)
        {
            butterflies_[i].SetResourceType(resType);
        }
    }

    protected override void OnMapActivated()
    {
        base.OnMapActivated();
        Current = this;
    }

    protected override void OnMapDeactivated()
    {
        base.OnMapDeactivated();
        if (Current == this)
        {
            Current = null;
        }
        // Puts the view back if a Play method pulled it toward the camera.
        RestoreOverlay();

        // Undoes the freeze that OnTouchedWithCharacter applies at an activated checkpoint, so
        // leaving the map gives control back.
        SetCharacterPlatformEventEnabled(true);
        ActorPhysics.enabled = true;
    }

    /// <summary>
    /// Returns early if already Activated, so the effect plays at most once. Activate below sets
    /// the flag with no guard and shows every butterfly at once.
    /// </summary>
    public void ActivateWithAnimation()
    {
        if (Activated) { return; }

        Activated = true;
        PlayActivationEffect();
    }

    public void Activate()
    {
        Activated = true;
        for (int i = 0; i < butterflies_.Length; ++i)
        {
            butterflies_[i].Show();
        }
    }

    /// <summary>
    /// speechBalloon must be assigned here, since only OnInit checks it for null.
    /// </summary>
    public void ShowBalloon(string imageName, float delay = 0, float seconds = 1.5f)
    {
        speechBalloon.ShowInSeconds(1, imageName, delay, seconds);
    }

    /// <summary>
    /// Builds one dictionary per butterfly, holding its GameObject under "self" and an "activate"
    /// callback, then loads "action_activate_goal" with the list under "butterflies" and plays it.
    /// </summary>
    void PlayActivationEffect()
    {
        var unit = new List<Dictionary<string, object>>();

        foreach (Butterfly butterfly in butterflies_)
        {
            // Per-iteration copy captured by the callback, so each callback shows its own
            // butterfly.
            var bf = butterfly;
            var bfUnit = new Dictionary<string, object>()
            {
              {"self", butterfly.gameObject},
              {"activate", new Action(() =>
                {
                  // Snaps the butterfly to its parent's origin before showing it.
                  bf.transform.localPosition = Vector3.zero;
                  bf.Show();
                })
              }
            };
            unit.Add( bfUnit );
        }

        ActionConverter.load(ActionManager.Get("action_activate_goal"), new Dictionary<string, object>()
        {
            {"self", gameObject},
            {"butterflies", unit}
        }).Play();;
    }

    /// <summary>
    /// Always returns true, so every character touch counts as handled.
    /// </summary>
    bool OnTouchedWithCharacter(Character character)
    {
        if (CheckpointHook != null)
        {
            CheckpointHook();
            return true;
        }

        // Only an activated checkpoint freezes the character; an unactivated one just logs, and
        // both paths reach the event below.
        if (Activated)
        {
            // キャラクター停止
            character.StopTravellingOnly();
            // Turned back on in OnMapDeactivated.
            SetCharacterPlatformEventEnabled(false);

            // 移動無効化
            ActorPhysics.enabled = false;

            // 「metButterflies」に到着回数を記録
            RecordManager.Incremental("metButterflies", 1.0f);

            // ゴール到着を記録
            LogMediator.LogEvent ("game", "get_checkpoint");
        }
        else
        {
            // 未活性化チェックポイントのログを記録
            LogMediator.LogEvent("game", "get_deactivated_checkpoint");
        }

        // Listeners get this whether or not the checkpoint was activated.
        GameContext.Emit<ICheckpointEvent>(x => x.OnCheckpointTouched(this));
        return true;
    }

    /// <summary>
    /// Flies every butterfly up in a widening spiral and deactivates it at the end. The checkpoint
    /// is left overlaid near the camera.
    /// </summary>
    public void PlayDisappearAction()
    {
        MakeOverlay();

        var butterfliesCopy = new List<Butterfly>(butterflies_);
        // Puts the highest butterfly first: the comparer returns 1 when x is lower, which pushes
        // lower ones back.
        butterfliesCopy.Sort((x,y) => x.transform.position.y < y.transform.position.y ? 1 : -1);

        // Spiral easings: cos and sin of 12πp make six turns while the factor p grows the radius
        // from 0 to full. For example, at p = 0.5 the X easing gives cos(6π)·0.5 = 0.5.
        EasingFunc efx = (p) => Mathf.Cos((float)p * Mathf.PI * 12f) * (float)p;
        EasingFunc efy = (p) => Mathf.Sin((float)p * Mathf.PI * 12f) * (float)p;

        var act = AE.Parallel();
        for (int i = 0; i < butterfliesCopy.Count; ++i)
        {
            var butterfly = butterfliesCopy[i];
            var target = butterfly.transform;
            // Durations stagger by index. With 4 butterflies they are 2.0, 2.375, 2.75 and 3.125,
            // so higher butterflies finish first.
            var dur = (float)i / (float)butterfliesCopy.Count * 1.5f + 2.0f;
            var seq = AE.Sequence(
                AE.Parallel(
                    target.AELocalMoveX( 3.0f, dur ).SetRelative(true).SetEasing(efx),
                    target.AELocalMoveZ( 3.0f, dur ).SetRelative(true).SetEasing(efy),
                    target.AELocalMoveY( 20.0f, dur ).SetRelative(true).SetEasing(Easings.QuadIn)
                ),
                AE.Script( () => {
                    // Each butterfly is deactivated when its own flight ends, not when the longest
                    // one does.
                    butterfly.gameObject.SetActive(false);
                })
            );
            act.AddAction( seq );
        }
        AE.Play( act, disappearActionInstance_ );
    }

    /// <summary>
    /// Marks each butterfly MOVING and hands "action_butterfly_clear" a per-butterfly duration plus
    /// three oscillating easings; the loaded action decides how they are used.
    /// </summary>
    public void PlayClearAction()
    {
        MakeOverlay();

        var butterfliesCopy = new List<Butterfly>(butterflies_);
        butterfliesCopy.Sort((x,y) => x.transform.position.y < y.transform.position.y ? 1 : -1);
        foreach (var b in butterfliesCopy)
        {
            b.state = Butterfly.State.MOVING;
        }
        var unit = new List<Dictionary<string, object>>();
        for(int i = 0, length = butterfliesCopy.Count; i < length; ++i)
        {
            var butterfly = butterfliesCopy[i];
            // Same stagger as the disappear flight but starting from 5.0: with 3 butterflies, 5.0,
            // 5.5 and 6.0.
            float dur = (float)i / (float)butterfliesCopy.Count * 1.5f + 5.0f;
            var bfUnit = new Dictionary<string, object>()
            {
                {"self", butterfly.gameObject},
                {"$dur", dur}
            };
            unit.Add( bfUnit );
        }

        // X and Z use cos and sin of 6πp, three full circles over the duration, and Y uses sin of
        // 5πp, two and a half swings. None is scaled by p, unlike the disappear spiral.
        EaseFunction efx = (t,dur,alpha,period) =>
            {
               float p = t/dur;
               float ret = Mathf.Cos(p * Mathf.PI * 6f) ;
               return ret;
            };

        EaseFunction efz = (t,dur,alpha,period) =>
           {
               float p = t/dur;
               float ret = Mathf.Sin(p * Mathf.PI * 6f) ;
               return ret;
           };

        EaseFunction efy = (t,dur,alpha,period) =>
           {
               float p = t/dur;
               float ret = Mathf.Sin(p * Mathf.PI * 5f);
               return ret;
           };

        var act = ActionConverter.load(ActionManager.Get("action_butterfly_clear"), new Dictionary<string, object>()
        {
            {"self", gameObject},
            {"butterflies_src", unit},
            {"$efx", efx},
            {"$efy", efy},
            {"$efz", efz}
        });;

        act.Play();
    }

    void SetCharacterPlatformEventEnabled(bool enabled)
    {
        GameContext.Character.platformEventEnabled = enabled;
    }

    /// <summary>
    /// Reparents under the GameScene root, saves view's world position, then moves the view 5 units
    /// from the camera for the current view type. Later calls return early until RestoreOverlay.
    /// </summary>
    void MakeOverlay()
    {
        if (overlayed_)
        {
            return;
        }

        transform.parent = GameScene.instance.gameObject.transform;
        this.beforeOverlayPos_ = view.position;

        var viewType = GameScene.instance.ViewType;
        MapOverlayUtility.SetDistanceFromCamera(view, viewType, 5.0f);
        overlayed_ = true;
    }

    /// <summary>
    /// Writes back only the saved world position of view; the parent set in MakeOverlay stays as it
    /// is.
    /// </summary>
    void RestoreOverlay()
    {
        if (!overlayed_)
        {
            return;
        }

        view.position = this.beforeOverlayPos_;
        overlayed_ = false;
    }

    /// <summary>
    /// Sends the butterflies toward a point 100 units past the checkpoint in the direction of
    /// target_pos. It moves the view and reparents directly, leaving overlayed_ and the saved
    /// position untouched.
    /// </summary>
    public void PlayFinishAttackAction(Vector3 target_pos, Action onEnd = null)
    {
        MapOverlayUtility.SetDistanceFromCamera(view, GameContext.ViewType, 5.0f);
        var dPos = target_pos - transform.position;
        var dPosNrm = dPos.normalized;
        // Example: checkpoint at the origin and target at (3,0,4) give direction (0.6,0,0.8) and
        // dstPos (60,0,80). A target at the checkpoint's own position normalizes to zero, so
        // dstPos is the checkpoint itself.
        var dstPos  = dPosNrm * 100f + transform.position;
        transform.parent = GameScene.instance.gameObject.transform;
        var butterfliesCopy = new List<Butterfly>(butterflies_);
        butterfliesCopy.Sort((x,y) => x.transform.position.y < y.transform.position.y ? 1 : -1);
        foreach (var b in butterfliesCopy)
        {
            b.state = Butterfly.State.MOVING;
        }
        var unit = new List<Dictionary<string, object>>();
        for(int i = 0, length = butterfliesCopy.Count; i < length; ++i)
        {
            var butterfly = butterfliesCopy[i];
            // Starts are staggered by 0.1 per butterfly in top-down order: 0, 0.1, 0.2 and so on.
            unit.Add( new Dictionary<string, object>()
            {
                {"self", butterfly.gameObject},
                {"$wait_sec", i*0.1f}
            } );
        }

        // These defaults apply when the view type matches no case: phase 0, direction 1.
        float alpha  = 0.0f;
        float rdir = 1.0f;
        // alpha sets the circle's starting angle per view. rdir picks its direction from the sign
        // of the target direction along x for FRONT and BACK and z for LEFT and RIGHT, inverted
        // for BACK and RIGHT. For example, FRONT with the target at +x gives 1, and at -x or x = 0
        // gives -1.
        switch(GameScene.instance.ViewType)
        {
        case ViewType.FRONT:
            alpha = Mathf.PI * 1.5f;
            rdir = (dPosNrm.x > 0.0f) ? 1.0f : -1.0f;
            break;
        case ViewType.LEFT:
            alpha = Mathf.PI * 2.0f;
            rdir = (dPosNrm.z > 0.0f) ? 1.0f : -1.0f;
            break;
        case ViewType.BACK:
            alpha = Mathf.PI * 2.5f;
            rdir = (dPosNrm.x < 0.0f) ? 1.0f : -1.0f;
            break;
        case ViewType.RIGHT:
            alpha = Mathf.PI * 3.0f;
            rdir = (dPosNrm.z < 0.0f) ? 1.0f : -1.0f;
            break;
        }

        // cos and sin of 4πp·rdir + alpha trace two full circles that start at angle alpha and
        // reverse when rdir is -1; Y swings with sin(3πp), flipped by rdir.
        EaseFunction efx = (t,dur,amplitude,period) =>
            {
               float p = t/dur;
               float ret = Mathf.Cos(p * rdir * Mathf.PI * 4f + alpha);
               return ret;
            };

        EaseFunction efz = (t,dur,amplitude,period) =>
            {
               float p = t/dur;
               float ret = Mathf.Sin(p * rdir * Mathf.PI * 4f + alpha);
               return ret;
            };

        EaseFunction efy = (t,dur,amplitude,period) =>
            {
               float p = t/dur;
               float ret = Mathf.Sin(p * Mathf.PI * 3.0f) * rdir;
               return ret;
            };

        ActionConverter.load(ActionManager.Get("action_butterfly_finish_attack"), new Dictionary<string, object>()
        {
            {"self", gameObject},
            {"butterflies_src", unit},
            {"$efx", efx},
            {"$efy", efy},
            {"$efz", efz},
            {"$dst_pos", dstPos},
            {"onEnd", onEnd}
        }).Play();;
    }

    /// <summary>
    /// Builds the same kind of flight as PlayFinishAttackAction but loads
    /// "action_butterfly_attack", also passes the view, and returns the converter unplayed. The
    /// view move and the reparenting happen at build time, not at play.
    /// </summary>
    public ActionConverter MakeAttackAction(Vector3 target_pos, Action onEnd = null)
    {
        MapOverlayUtility.SetDistanceFromCamera(view, GameContext.ViewType, 5.0f);

        var dPos = target_pos - transform.position;
        var dPosNrm = dPos.normalized;
        var dstPos  = dPosNrm * 100f + transform.position;
        transform.parent = GameScene.instance.gameObject.transform;

        var butterfliesCopy = new List<Butterfly>(butterflies_);
        butterfliesCopy.Sort((x,y) => x.transform.position.y < y.transform.position.y ? 1 : -1);
        foreach (var b in butterfliesCopy)
        {
            b.state = Butterfly.State.MOVING;
        }
        var unit = new List<Dictionary<string, object>>();
        for(int i = 0, length = butterfliesCopy.Count; i < length; ++i)
        {
            var butterfly = butterfliesCopy[i];
            unit.Add( new Dictionary<string, object>()
            {
                {"self", butterfly.gameObject},
                {"$wait_sec", i*0.1f}
            } );
        }

        EaseFunction efx = null;
        EaseFunction efy = null;
        EaseFunction efz = null;

        float alpha  = 0.0f;
        float rdir = 1.0f;
        switch(GameScene.instance.ViewType)
        {
        case ViewType.FRONT:
            alpha = Mathf.PI * 1.5f;
            rdir = (dPosNrm.x > 0.0f) ? 1.0f : -1.0f;
            break;
        case ViewType.LEFT:
            alpha = Mathf.PI * 2.0f;
            rdir = (dPosNrm.z > 0.0f) ? 1.0f : -1.0f;
            break;
        case ViewType.BACK:
            alpha = Mathf.PI * 2.5f;
            rdir = (dPosNrm.x < 0.0f) ? 1.0f : -1.0f;
            break;
        case ViewType.RIGHT:
            alpha = Mathf.PI * 3.0f;
            rdir = (dPosNrm.z < 0.0f) ? 1.0f : -1.0f;
            break;
        }

        efx = (t,dur,amplitude,period) =>
        {
           float p = t/dur;
           float ret = Mathf.Cos(p*rdir*Mathf.PI*4f + alpha);
           return ret;
        };

        efz = (t,dur,amplitude,period) =>
        {
           float p = t/dur;
           float ret = Mathf.Sin(p*rdir*Mathf.PI*4f + alpha);
           return ret;
        };

        efy = (t,dur,amplitude,period) =>
        {
           float p = t/dur;
           // Unlike the finish attack, Y makes two full swings of sin(4πp) at 0.75 amplitude,
           // flipped by rdir.
           float ret = Mathf.Sin(p * Mathf.PI * 4f) * rdir * 0.75f;
           return ret;
        };

        return ActionConverter.load(ActionManager.Get("action_butterfly_attack"), new Dictionary<string, object>()
        {
            {"self", gameObject},
            {"$view", view.gameObject},
            {"butterflies_src", unit},
            {"$efx", efx},
            {"$efy", efy},
            {"$efz", efz},
            {"$dst_pos", dstPos},
            {"onEnd", onEnd}
        });;
    }

    public void PlayAttackAction(Vector3 target_pos, Action onEnd = null)
    {
        // Builds and plays in one step; use MakeAttackAction to play later.
        MakeAttackAction(target_pos, onEnd).Play();
    }
}
