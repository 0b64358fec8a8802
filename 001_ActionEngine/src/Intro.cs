/*
 * Runs the intro cutscene and then hands off to normal play. On init it subscribes to phase-change
 * events. On the first culling pass it pins the camera at a fixed point with a forced projection
 * size. When the map becomes playable it hides the HUD, takes the click-and-go and drag control
 * locks, fills the action's variables with actors, block positions and cloud layers, and plays the
 * action. OnPhaseChanged releases those two locks and restores the camera, so it expects
 * OnMapPlayable to have run first. OnSkip and GoNextPhase move the character to the falling start
 * of the next phase.
 */
using UnityEngine;
using ActionEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class Intro : FunctionalObject, IPhaseChangeEvent
{
	public ActionObject action;
	/// <summary>
	/// Taken in OnMapPlayable and released in OnPhaseChanged; the two locks keep player input off
	/// while the cutscene runs.
	/// </summary>
	LockInstance controlLock_;
	LockInstance dragControlLock_;

	bool cameraInitialized_;

	protected override void OnInit()
	{
		base.OnInit();
		GameContext.Listen<IPhaseChangeEvent>(this);
	}

	protected override void OnObjectAfterCulled(ViewType viewType)
	{
		// The flag makes the camera setup run once, on the first call, whatever view type is
		// passed.
		if (cameraInitialized_ == false)
		{
			InitializeCamera();
			cameraInitialized_ = true;
		}
	}

	private void InitializeCamera()
	{
		// Pins the focus at a fixed point and snaps to it at once instead of easing there.
		ViewCameraFocus.instance.Lock(new Vector3(-1.0f, -2.0f, 0.0f));
		ViewCameraFocus.instance.FocusNow();
		// Stays in force until OnPhaseChanged sets it back to 0.
		ViewCamera.instance.forceNormalProjectionSize = 2.0f;
	}

	protected override void OnUninit()
	{
		base.OnUninit();
		GameContext.Unlisten<IPhaseChangeEvent>(this);
	}

	protected override void OnMapPlayable()
	{
		base.OnMapPlayable();

		var scoreStatus = StatusGroup.Instance.Find<ScoreStatus>();
		scoreStatus.Deactivate();

		var limitStatus = StatusGroup.Instance.Find<LimitStatus>();
		limitStatus.Deactivate();

		CharacterControlDisplay.Instance.Hide(false);
		// Both locks must be held until OnPhaseChanged releases them; replacing them before that
		// would leave the old locks held.
		controlLock_ = ClickAndGoController.Instance.MakeDisable();
		dragControlLock_ = GameContext.DragController.ControlLock.Acquire();

		action.Set("$is_skipable", true);
		action.Set("$butterfly", ButterflyObject.Default.gameObject);
		action.Set("$ellie"    , EllieAnimatorObject.Current.gameObject);
		action.Set("$max"      , Character.gameObject);

		action.Set("$center_pos"          , Parent.FindBlockByName("center").transform.position);
		action.Set("$butterfly_target_0"  , Parent.FindBlockByName("butterfly_target_0").transform.position);
		action.Set("$cliff"               , Parent.FindBlockByName("cliff").transform.position);


		// The collision point sits 0.4 units to the right of the "cliff" block.
		action.Set("$collision_pos"       , Parent.FindBlockByName("cliff").transform.position + Vector3.right * 0.4f);

		action.Set("$dropping_start_pos"  , Parent.FindBlockByName("dropping_start_pos").transform.position);
		action.Set("$dropping_end_pos"    , Parent.FindBlockByName("dropping_end_pos").transform.position);
		

		// Each parallax layer under the sky system becomes a one-entry dictionary keyed "self".
		// Three layers, for example, give a list of three dictionaries.
		ParallaxBackground[] bgs = SkySystem.instance.gameObject.GetComponentsInChildren<ParallaxBackground>();
		var clouds = new List<Dictionary<string, object>>();
		for (int i = 0; i < bgs.Length; ++ i)
		{
			var bg = bgs[i];
			clouds.Add( new Dictionary<string, object>(){
				{ "self", bg.gameObject },
			} );
		}
		action.Set("$cloud_src", clouds);
		action.Set("skip_effect_action", Letterbox.Instance.makeSkipEffectAction(true));


		// Called only after every variable is set, so the action has all its values when it
		// starts.
		action.Play(false);
	}
	public void MakeDustOnMax()
	{
		// Spawns the pooled dust 0.4 units below the character's position.
		ObjectPoolParticleUtility.PlayParticleSystem("Dust", Character.transform.position - Vector3.up * 0.4f, Quaternion.identity);
	}
	public void MakeDustOnMax_center()
	{
		ObjectPoolParticleUtility.PlayParticleSystem("Dust", Character.transform.position, Quaternion.identity);
	}
	public void MakeMaxFreeze(bool value)
	{
		// True holds the character on the "idle0" clip with toIdle off, so it does not drop back
		// to idle. False returns it to the idle state.
		if (value == true)
		{
			var param  = new CharacterPlayAnimationAnimState.Param();
			param.animationName = "idle0";
			param.toIdle        = false;
			Character.SetAnimState<CharacterPlayAnimationAnimState>(param, false);
		}
		else
		{
			Character.SetAnimState<CharacterIdleAnimState>(null, false);
		}
	}
	LockInstance unmovableLock_;
	public void MakeMaxUnmovable(bool value)
	{
		// Any lock held from an earlier call is released first, so repeated true calls keep at
		// most one lock and false leaves none.
		if (unmovableLock_ != null)
		{
			unmovableLock_.Release();
			unmovableLock_ = null;
		}
		if (value == true)
		{
			unmovableLock_ = Character.MakeUnmovable();
		}
	}

	public void SetCloudUpdateState(bool value)
	{
		var state = value == true ? ParallaxBackground.State.UPDATE : ParallaxBackground.State.FREEZE;
		var bgs = SkySystem.instance.gameObject.GetComponentsInChildren<ParallaxBackground>();
		foreach (var bg in bgs)
		{
			bg.state = state;
			// Every call also snaps each layer back to local zero, whichever state is set.
			bg.transform.localPosition = Vector3.zero;
		}
	}
	public void Max_Flip(float dir)
	{
		Character.FlipCharacterBy(dir);
	}
	public void Ellie_Flip(float dir)
	{
		// Writes -dir into the view's x scale. For example, dir 1 gives a scale of (-1, 1, 1).
		EllieAnimatorObject.Current.GetViewTransform().localScale = new Vector3(-dir, 1.0f, 1.0f);
	}
	public void OnPhaseChangeStart()
	{
	}
	public void OnPhaseChanged()
	{
		// Releases the locks taken in OnMapPlayable, then unlocks and refocuses the camera.
		controlLock_.Release();
		dragControlLock_.Release();
		ViewCameraFocus.instance.Unlock();
		ViewCameraFocus.instance.RestoreMovingSpeed();
		ViewCameraFocus.instance.isCenterFocusing = false;
		ViewCameraFocus.instance.FocusNow();
		ViewCamera.instance.forceNormalProjectionSize = 0f;
		float toNormalSize = ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType();
		// Clearing the forced size first lets the size for the current view type apply. The camera
		// then eases to it over 0.1 with OutBack.
		ViewCamera.instance.SwitchProjectionSize(toNormalSize, 0.1f, true, DG.Tweening.Ease.OutBack, null);
		// Unsubscribes here after the first phase change, so later changes do not run this handoff
		// again.
		GameContext.Unlisten<IPhaseChangeEvent>(this);
	}
	public void OnSkip()
	{
		MakeMaxFreeze(false);
		SetCloudUpdateState(true);
		// The action is killed before GoNextPhase, so the cutscene stops driving the scene before
		// the character is moved.
		action.Kill();
		GoNextPhase();
		WhiteBoard.instance.FadeOut(0, 0);
	}

	IEnumerator MoveTo(string triggerBlockName)
	{
		var block   = Parent.FindBlockByName(triggerBlockName);
		var trigger = block.MapObject as TriggerObject;
		Character.TravelTo(trigger.ViewPosition);
		bool finished = false;
		// The coroutine yields every frame until the trigger's one-time callback sets the flag.
		trigger.ListenOnce(() => finished = true);
		while (finished == false) yield return null;
	}
	IEnumerator MoveEllieTo(string triggerBlockName, float duration)
	{
		var ellie   = EllieAnimatorObject.Current;
		var block   = Parent.FindBlockByName(triggerBlockName);
		var trigger = block.MapObject as TriggerObject;
		// Only the x position tweens, linearly, and the coroutine resumes when the tween
		// completes.
		yield return ellie.transform.DOMoveX(trigger.transform.position.x, duration)
			.SetUpdate(false)
			.SetEase(Ease.Linear)
			.WaitForCompletion();
	}
	public void SetButterflyState(string state)
	{
		var butterfly = ButterflyObject.Default;
		if (state == "MOVING")
		{
			butterfly.SetState(Butterfly.State.MOVING);
		}
		if (state == "NORMAL")
		{
			butterfly.SetState(Butterfly.State.NORMAL);
		}
	}
	IEnumerator MoveButterfly(string blockName, float duration)
	{
		var block     = Parent.FindBlockByName(blockName).transform;
		var butterfly = ButterflyObject.Default;
		butterfly.SetState(Butterfly.State.MOVING);
		// Y eases in and x eases out over the same duration, which bends the path. Only the x
		// tween is awaited before the state returns to NORMAL.
		butterfly.transform.DOMoveY(block.position.y, duration).SetUpdate(false).SetEase(Ease.InQuad);
		yield return butterfly.transform.DOMoveX(block.position.x, duration).SetUpdate(false).SetEase(Ease.OutQuad).WaitForCompletion();
		butterfly.SetState(Butterfly.State.NORMAL);
	}
	public void GoNextPhase()
	{
		var fallGround = Parent.FindBlockByName("fall_ground").MapObject;
		Parent.Next.Checkpoint.gameObject.SetActive(false);
		GameContext.FinishPhase(false);
		// The respawn point is 1 unit above the "fall_ground" block's native position.
		var newPosition = fallGround.nativePosition;
		newPosition.y += 1.0f;
		GameContext.NextPhase(newPosition, PhaseControl.Direction.FALLING);
		// Releases the unmovable lock so the character can move in the new phase.
		MakeMaxUnmovable(false);
		ResetMaxMovement(newPosition);
	}
	void ResetMaxMovement(Vector3 pos)
	{
		Character.Stop();
		Character.Position = pos;
		Character.transform.rotation = Quaternion.identity;
		Character.SetAnimState<CharacterIdleAnimState>(null, true);
		// Clears the motion, rotation and animation state, then sets the character to face
		// direction 1.
		Character.FlipCharacterBy(1f);
	}
	public void OnCrash()
	{
		EllieAnimatorObject.Current.zzz.SetActive(false);
	}
}
