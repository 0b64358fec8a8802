/*
 * Drives the camera's view rotation through NONE, ROTATING and FINISHING. BeginRotation starts
 * from NONE and UpdateRotation steers while ROTATING. FinishRotation runs a coroutine that aligns
 * the angle in two stages and then either ends the rotation or, if the character meets an
 * obstacle, rolls back to the angle saved at BeginRotation. During the alignment a finish can be
 * cancelled by ResumeRotation, or a resume can be reserved for when alignment ends. Steps forward
 * to ViewCamera and crossDirection and emit events through GameContext, and viewType_ changes only
 * in EndRotation.
 */
using UnityEngine;
using System.Collections;

public sealed class RotationController : MonoBehaviour
{
	public enum State
	{
		NONE = 0,
		ROTATING,
		FINISHING,
	}

	public float angleInterpolationTime = 0.15f;
	/// <summary>
	/// Used when FinishRotation gets a negative alignDuration.
	/// </summary>
	public float alignWaitTime = 0.5f;
	public float zoomSize = 8;
	/// <summary>
	/// This static default is separate from the per-instance alignWaitTime.
	/// </summary>
	static float defaultAlignWaitTime_ = 0.5f;
	public static float defaultAlignWaitTime { get { return defaultAlignWaitTime_; } }

	public CrossDirection crossDirection;
	Character Character { get; set; }
	GameScene GameContext { get; set; }
	ViewType viewType_;
	public ViewType ViewType { get { return viewType_; } }
	State state_ = State.NONE;
	public bool IsRotating { get { return state_ == State.ROTATING || state_ == State.FINISHING; } }

	bool isResumeReserved_;
	public bool isResumeReserved { get { return isResumeReserved_; } }

	/// <summary>
	/// DoFinishRotation reads this after its second wait; if it is set then, the finish turns into
	/// a resume.
	/// </summary>
	public void ReserveResume(bool value)
	{
		isResumeReserved_ = value;
	}

	/// <summary>
	/// Must run before any rotation call, since the methods use Character and GameContext.
	/// </summary>
	public void Initialize(GameScene gameContext)
	{
		Character = gameContext.Character;
		GameContext = gameContext;

		crossDirection.Initialize(gameContext);
	}
	public void BeginRotation(Vector3 angle, float duration = -1, float projection_dur = 0.5f)
	{
		// Ignored unless idle, so a Begin during rotating or finishing does nothing.
		if (state_ != State.NONE)
		{
			return;
		}

		if (duration < 0)
		{
			duration = angleInterpolationTime;
		}

		// Saved as the rollback target in case an obstacle is found at the end.
		oldRawAngle_ = ViewCamera.instance.angle;
		var nextViewType = ViewTypeUtil.GetViewTypeFrom(angle);
		crossDirection.RefreshPivot();
		crossDirection.ComputePullingResult(); 
		crossDirection.UpdateCrossDirection(nextViewType);

		StartRotation();

		ViewCamera.instance.SwitchAngle(angle, duration);
		ViewCamera.instance.SwitchProjectionSize(ComputeAllViewableCameraZoomSize(angle), projection_dur);

		// Focus stays pinned to the scene centre while rotating and is unlocked in FinishRotation.
		ViewCameraFocus.instance.Lock(GetCameraPivotPosition());

		OnRotationBegin(angle);
	}

	public void UpdateRotation(Vector3 angle, float duration = -1, float projectionDur = 0.5f, DG.Tweening.Ease ease = DG.Tweening.Ease.OutBack, DG.Tweening.EaseFunction easeFunc = null,
			DG.Tweening.Ease projectionEase = DG.Tweening.Ease.OutQuad, DG.Tweening.EaseFunction projectionEaseFunc = null)
	{
		// Updates during FINISHING are dropped.
		if (state_ != State.ROTATING)
		{
			return;
		}

		if (duration < 0)
		{
			duration = angleInterpolationTime;
		}

		var nextViewType = ViewTypeUtil.GetViewTypeFrom(angle);

		ViewCamera.instance.SwitchAngle(angle, duration, ease, easeFunc);
		ViewCamera.instance.SwitchProjectionSize(ComputeAllViewableCameraZoomSize(angle), projectionDur, ease: projectionEase, easeFunc: projectionEaseFunc);

		crossDirection.UpdateCrossDirection(nextViewType);


		// The obstacle is only passed to listeners here; it does not stop the rotation.
		var obstacle = Character.FindRotationObstacle(nextViewType);
		OnRotationUpdate(angle, obstacle);
	}

	Vector3 oldRawAngle_;
	Coroutine finishCoroutine_;
	float ComputeAllViewableCameraZoomSize(Vector3 angle)
	{
		// A non-zero forced size overrides the size computed from the bounds.
		if (ViewCamera.instance.forceNormalProjectionSize != 0)
			return ViewCamera.instance.forceNormalProjectionSize;
		return GameContext.BoundsTracker.ComputeCameraProjectionSize(angle, true);
	}

	Vector3 GetCameraPivotPosition()
	{
		return GameContext.CenterPos;
	}
	public void FinishRotation(Vector3 finalAngle, float alignInterpolationTime = 0.3f, float alignDuration = -1)
	{
		if (state_ != State.ROTATING)
		{
			return;
		}

		if (alignDuration < 0)
		{
			alignDuration = alignWaitTime;
		}

		// StartCoroutine runs up to the first yield at once, so state_ is already FINISHING when
		// this returns.
		finishCoroutine_ = StartCoroutine(DoFinishRotation(finalAngle, alignInterpolationTime, alignDuration));

		ViewCameraFocus.instance.Unlock();
		OnRotationFinishStarted(finalAngle);
	}

	public void ResumeRotation()
	{
		// finishCancellable_ is true only from the first alignment step to the end of the second
		// wait.
		if (!finishCancellable_)
		{
			return;
		}

		// Stopping the coroutine skips its ending, and RestartRotation returns to ROTATING at the
		// camera's current angle.
		StopCoroutine(finishCoroutine_);
		finishCoroutine_ = null;
		finishCancellable_ = false;

		RestartRotation(ViewCamera.instance.angle);
	}

	public void RequestAutomaticRotation(Vector3 angle, float duration, System.Action onComplete = null)
	{
		StartCoroutine(DoRequestAutomaticRotation(angle, duration, onComplete));
	}

	public void RequestAutomaticRotation(ViewType viewType, float duration = 0.5f, System.Action onComplete = null)
	{
		Vector3 angle = FindNearestAngleWith(ViewCamera.instance.angle, viewType);
		RequestAutomaticRotation(angle, duration, onComplete);
	}

	/// <summary>
	/// Shifts src by the gap between the two view types' base angles, keeping any off-axis offset:
	/// 10° past its own base becomes 10° past dest's base.
	/// </summary>
	static Vector3 FindNearestAngleWith(Vector3 src, ViewType dest)
	{
		Vector3 srcBase = ViewTypeUtil.GetAngleFrom(ViewTypeUtil.GetViewTypeFrom(src));
		Vector3 destBase = ViewTypeUtil.GetAngleFrom(dest);

		return src + (destBase - srcBase);
	}

	/// <summary>
	/// Does not check state_: it sets ROTATING directly and ends after the duration.
	/// </summary>
	IEnumerator DoRequestAutomaticRotation(Vector3 angle, float duration, System.Action onComplete)
	{
		StartRotation();
		ViewCamera.instance.SwitchAngle(angle, duration);

		yield return new WaitForSeconds(duration);

		EndRotation(angle);

		if (onComplete != null)
			onComplete();
	}

	bool finishCancellable_;
	public bool IsRotationResumable { get { return finishCancellable_; } }
	float finishStartTime_;
	public float ElapsedFromFinishing { get { return Time.time - finishStartTime_; } }
	IEnumerator DoFinishRotation(Vector3 angle, float alignInterpolationTime, float alignDuration = -1)
	{
		if(alignDuration < 0)
			alignDuration = alignWaitTime;

		// 축을 먼저 Align시킨 다음 y축을 따로 Align시킨다. 이렇게 해야
		// 살짝 틀어진 상태로 땡겨지다가 Y축 일치로 회전값을 맞출 경우 그 차이가 눈으로 보이는
		// 문제를 피할 수 있다.
		finishStartTime_ = Time.time;
		state_ = State.FINISHING;

		// The first tween replaces only y, and the second moves to the fully aligned angle.
		var alignedAngle = RotationUtil.GetAlignedAngle(angle);
		var angle_aligned_y_only = angle;
		angle_aligned_y_only.y = alignedAngle.y;

		ViewCamera.instance.SwitchAngle(angle_aligned_y_only, alignInterpolationTime);


		var viewType = ViewTypeUtil.GetViewTypeFrom(alignedAngle);
		crossDirection.UpdateCrossDirection(viewType);
		crossDirection.HideInactiveDirections();

		finishCancellable_ = true;
		yield return new WaitForSeconds(alignInterpolationTime);

		crossDirection.HideFlag();
		ViewCamera.instance.SwitchAngle(alignedAngle, alignDuration);
		yield return new WaitForSeconds(alignDuration);

		// The resume path exits without EndRotation, so state_ stays ROTATING.
		if (isResumeReserved_)
		{
			ResumeRotation();
			isResumeReserved_ = false;
			yield break;
		}

		finishCancellable_ = false;

		crossDirection.HideAll();

		// Runs before the obstacle check, so the normal size is restored on both the end and the
		// rollback path.
		ViewCamera.instance.SwitchProjectionSize(ViewCamera.instance.GetNormalProjectionSizeByCurrentViewType(), 0.7f);

		var obstacle = Character.FindRotationObstacle(viewType);
		if (obstacle == null)		// 장애물이 없을 경우
		{
			EndRotation(alignedAngle);
			OnRotationFinished(angle);
			yield break;
		}

		// In the rollback, the camera returns to oldRawAngle_ and the rotation ends there, so the
		// view type comes from the old angle.
		OnRotationObstacleFound(angle, obstacle);

		//rollback.
		yield return StartCoroutine(DoRollbackByObstacle(oldRawAngle_));

		EndRotation(oldRawAngle_);
		OnRotationFinished(oldRawAngle_);
	}

	void StartRotation()
	{
		state_ = State.ROTATING;
		GameContext.Emit<IRotationEvent>(x => x.OnRotationStart());
	}
	void EndRotation (Vector3 angle)
	{
		state_ = State.NONE;

		var nextViewType = ViewTypeUtil.GetViewTypeFrom(angle);

		GameContext.Emit<IRotationEvent>(x => x.OnRotationEnd(angle));

		// Compared before the overwrite; the event fires even when unchanged, with changed set to
		// false.
		var changed = ViewType != nextViewType;

		viewType_ = nextViewType;
		GameContext.Emit<IRotationEvent>(x => x.OnViewTypeChanged(nextViewType, changed));
		InGamePlayLogger.Instance.AddLog(new InGamePlayLog_RotateEnd(angle, nextViewType, GameScene.instance.Character.WorldPosition));
	}
	void RestartRotation(Vector3 angle)
	{
		// Unlike StartRotation, this emits no OnRotationStart.
		state_ = State.ROTATING;

		//현재 각도는 변하지 않아야 함.
		ViewCamera.instance.SwitchAngle(angle, 0);
		ViewCamera.instance.SwitchProjectionSize(ComputeAllViewableCameraZoomSize(angle), 0.5f);
		ViewCameraFocus.instance.Lock(GetCameraPivotPosition());

		OnRotationRestarted(angle);
	}

	void OnRotationBegin(Vector3 angle)
	{
		GameContext.Emit<IRotationControlEvent>(x => x.OnRotationControlBegin(angle));
	}
	void OnRotationUpdate(Vector3 angle, MapObject obstacle)
	{		
		GameContext.Emit<IRotationControlEvent>(x => x.OnRotationControlUpdate(angle, obstacle));
	}
	void OnRotationFinishStarted(Vector3 angle)
	{		
		GameContext.Emit<IRotationControlEvent>(x => x.OnRotationControlFinishStarted(angle));
	}
	void OnRotationObstacleFound(Vector3 angle, MapObject obstacle)
	{
		GameContext.Emit<IRotationControlEvent>(x => x.OnRotationControlObstacleFound(angle, obstacle));
	}
	void OnRotationFinished(Vector3 angle)
	{
		GameContext.Emit<IRotationControlEvent>(x => x.OnRotationControlFinished(angle));
	}
	void OnRotationRestarted(Vector3 angle)
	{
		GameContext.Emit<IRotationControlEvent>(x => x.OnRotationControlRestarted());
	}

	public enum ObstacleType
	{
		NONE = 0,
		BACK,
		FRONT,
	}

	IEnumerator DoRollbackByObstacle(Vector3 rollbackAngle)
	{
		SoundPlayer.Play("Error");
		GameContext.Emit<IRotationEvent>(x => x.OnObstacleFound());
		
		// wait for wobbling.
		yield return new WaitForSeconds(0.7f);

		// rollback to viewAngle.
		ViewCamera.instance.SwitchAngle(rollbackAngle, 0.5f);

		// The rollback takes 1.2 s in all: a 0.7 s wait, then a 0.5 s tween.
		yield return new WaitForSeconds(0.5f);
	}
}
