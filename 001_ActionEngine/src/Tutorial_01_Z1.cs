/*
 * Runs the rotation tutorial by switching between a drag-to-rotate hint and a click hint. The drag
 * hint shows as soon as the map is playable. Each frame, when not rotating, Update runs
 * checkNotice whenever the touched block's name or the girl's visibility changes. checkNotice
 * picks the hints from the block name and view type. View type changes also run checkNotice, and
 * rotation start hides both hints. Phase end, meeting the girl and touching the checkpoint while
 * the girl is visible clear both hints. Open popups hide the drag hint until the last one is
 * dismissed.
 */
using UnityEngine;
using ActionEngine;

public class Tutorial_01_Z1 : FunctionalObject, IPhaseLifecycleEvent, ICheckpointEvent, IGirlObjectEvent, IRotationEvent
{
	public ActionObject action;
	public GameObject clickSprite;
	public AEScriptRunner dragSprite;
	/// <summary>
	/// Starts empty, so the first touched block with a non-empty name triggers a check.
	/// </summary>
	private string old_touched_block_name_ = string.Empty;
	private bool needDrag_;
	private bool needClickMe_;
	/// <summary>
	/// Last girl visibility acted on; it starts false and changes only inside Update.
	/// </summary>
	private bool old_girl_visibility_;

	void IRotationEvent.OnRotationStart()
	{
		clickSprite.SetActive(false);
		dragSprite.gameObject.SetActive(false);
	}

	void IRotationEvent.OnRotationEnd(Vector3 angle)
	{

	}

	void IRotationEvent.OnObstacleFound()
	{

	}

	void IRotationEvent.OnViewTypeChanged(ViewType viewType, bool changed)
	{
		// Re-evaluates the hints for the new view type.
		checkNotice();
	}

	void IPhaseLifecycleEvent.OnPhaseStart()
	{

	}

	void IPhaseLifecycleEvent.OnPhaseEnd(bool success)
	{
		// Clears both hints and their flags when the phase ends.
		HideDragNotice();
		HideClickNotice();
	}

	protected override void OnInit()
	{
		base.OnInit();
		clickSprite.SetActive(false);
		dragSprite.gameObject.SetActive(false);
		GameContext.Listen<IGirlObjectEvent>(this);
		GameContext.Listen<ICheckpointEvent>(this);
		GameContext.Listen<IRotationEvent>(this);
		GameContext.Listen<IPhaseLifecycleEvent>(this);

		ClickFlag.Instance.OnShow += _OnShowClickFlag;
		ClickFlag.Instance.OnHide += _OnHideClickFlag;

		PopupSystem.OnAnyPopupOpen += _OnAnyPopupOpen;
		PopupSystem.OnAnyPopupDismiss += _OnAnyPopupDismiss;
	}
	
	protected override void OnUninit()
	{
		base.OnUninit();
		GameContext.Unlisten<IGirlObjectEvent>(this);
		GameContext.Unlisten<ICheckpointEvent>(this);
		GameContext.Unlisten<IRotationEvent>(this);
		GameContext.Unlisten<IPhaseLifecycleEvent>(this);

		ClickFlag.Instance.OnShow -= _OnShowClickFlag;
		ClickFlag.Instance.OnHide -= _OnHideClickFlag;

		PopupSystem.OnAnyPopupOpen -= _OnAnyPopupOpen;
		PopupSystem.OnAnyPopupDismiss -= _OnAnyPopupDismiss;
	}
	
	protected override void OnMapPlayable()
	{
		base.OnMapPlayable();

		clickSprite.SetActive(false);
		dragSprite.gameObject.SetActive(false);

		// The drag hint is shown before the action starts playing.
		ShowNotice_DragToRotate();

		action.Play(false);
	}

	public void OnCheckpointTouched(CheckpointFlatObject checkpoint)
	{
		// Clears both hints only when the girl is visible.
		if (GameScene.instance.Character.GirlVisibility)
		{
			InGameDescText.Instance.Hide();

			HideDragNotice();
			HideClickNotice();
		}
	}

	void _OnShowClickFlag()
	{
		if (GameContext.IsRotating == true) return;

		ViewType viewType = GameScene.instance.ViewType;
		// Hide notice before click flag
		GameObject targetObj = IsGirlVisible() ? GirlObject.Current.gameObject : CheckpointFlatObject.Current.gameObject;
		Vector3 targetPos = WorldPositionUtil.GetViewPos(targetObj.transform.position, viewType);
		Vector3 clickFlagPos = WorldPositionUtil.GetViewPos(ClickFlag.Instance.transform.position, viewType);
		Vector3 agentPos = WorldPositionUtil.GetViewPos(GameScene.instance.Character.transform.position, viewType);
		// Compares positions in view space and hides the hint only when the flag lands on or past
		// the target, on the side away from the character. For example, with the character at 0
		// and the target at 3, a flag at 4 hides it and a flag at 2 does not.
		if (agentPos.x < targetPos.x && clickFlagPos.x >= targetPos.x)
		{
			clickSprite.SetActive(false);
		}
		else if (agentPos.x > targetPos.x && clickFlagPos.x <= targetPos.x)
		{
			clickSprite.SetActive(false);
		}
	}

	void _OnHideClickFlag()
	{
		if (GameContext.IsRotating == true) return;

		GameObject targetObj = IsGirlVisible() ? GirlObject.Current.gameObject : CheckpointFlatObject.Current.gameObject;
		// Show notice after click flag
		// Prevent notice sprite activated before script it called.
		if (needClickMe_ == true)
		{
			// Measures the distance in world x rather than in the view space used by the show
			// handler.
			if (Mathf.Abs(targetObj.transform.position.x - GameScene.instance.Character.transform.position.x) >= 1f)
			{
				clickSprite.SetActive(true);
			}
		}
	}

	void _OnAnyPopupOpen()
	{
		dragSprite.gameObject.SetActive(false);
	}
	
	void _OnAnyPopupDismiss()
	{
		// Brings the drag hint back only after the last popup closes and while the drag hint is
		// still wanted.
		if (PopupSystem.Default.PopupCount == 0 && needDrag_ == true)
		{
			dragSprite.gameObject.SetActive(true);
		}
	}

	bool IsGirlVisible()
	{
		if (GirlObject.Current == null) return false;
		return GirlObject.Current.GetViewTransform().gameObject.activeSelf;
	}

	#region for action
	public void ShowNotice_DragToRotate()
	{
		dragSprite.gameObject.SetActive(true);
		// Kill and then Play restart the hint's script from the beginning.
		dragSprite.Kill();
		dragSprite.Play();

		needDrag_ = true;
	}

	public void ShowNotice_ClickEllie()
	{
		// The click hint sits 0.2 units below the girl.
		clickSprite.transform.position = GirlObject.Current.transform.position + Vector3.up * -0.2f;
		clickSprite.SetActive(true);
		needClickMe_ = true;
	}

	public void ShowNotice_ClickGoal()
	{
		clickSprite.transform.position = CheckpointFlatObject.Current.transform.position;
		clickSprite.SetActive(true);
		needClickMe_ = true;
	}

	public void HideDragNotice()
	{
		dragSprite.gameObject.SetActive(false);
		needDrag_ = false;
	}

	public void HideClickNotice()
	{
		clickSprite.SetActive(false);
		needClickMe_ = false;
	}

	public void OnMeetGirl(GirlObject girl)
	{
		HideDragNotice();
		HideClickNotice();
		InGameDescText.Instance.Hide();
		// Clearing the forced size and the focus alpha puts the camera back to its regular
		// settings.
		ViewCamera.instance.forceNormalProjectionSize = 0f;
		ViewCameraFocus.instance.focusAlpha = Vector3.zero;
	}

	void checkNotice()
	{
		var touchingBlock = Character.ActorMovement.TouchingBlock;
		// With no touched block there is nothing to decide, so the hints are left as they are.
		if (touchingBlock == null)
		{
			return;
		}

		ViewType  viewType= GameScene.instance.ViewType;
		// On "first_group", front and back views ask for a rotation, and side views ask for a
		// click on the girl if she is not shown yet. On "second_group" with the girl shown, the
		// rules flip: front and back ask for the goal click, and side views ask for a rotation.
		// Any other block name changes nothing.
		switch(touchingBlock.blockName)
		{
			case "first_group":
				switch (viewType)
				{
					case ViewType.FRONT:
					case ViewType.BACK:
						ShowNotice_DragToRotate();
						HideClickNotice();
						break;
					case ViewType.RIGHT:
					case ViewType.LEFT:
						if (Character.GirlVisibility == false)
						{
							ShowNotice_ClickEllie();
						}
						HideDragNotice();
						break;
				}
				break;
			case "second_group":
				if (Character.GirlVisibility)
				{
					switch (viewType)
					{
						case ViewType.FRONT:
						case ViewType.BACK:
							HideDragNotice();
							ShowNotice_ClickGoal();
							break;
						case ViewType.RIGHT:
						case ViewType.LEFT:
							ShowNotice_DragToRotate();
							HideClickNotice();
							break;
					}
				}
				else
				{
					// While the girl is hidden on the second group, only the drag hint is cleared;
					// the click hint stays as it is.
					HideDragNotice();
				}

				break;
		}
	}

	void Update()
	{
		// 회전 중에는 체크하지 않음.
		if (GameContext.IsRotating == true) return;

		var touchingBlock = Character.ActorMovement.TouchingBlock;
		if (touchingBlock != null && touchingBlock.blockName != old_touched_block_name_)
		{
			checkNotice();
			// Records the name after the check, so the same block does not trigger again each
			// frame.
			old_touched_block_name_ = touchingBlock.blockName;
		}

		if (Character.GirlVisibility != old_girl_visibility_)
		{
			// The stored value updates only when the letterbox is hidden. A change made during a
			// letterboxed scene is checked on the first frame after it clears.
			if (Letterbox.Instance.Visible == false)
			{
				checkNotice();
				old_girl_visibility_ = Character.GirlVisibility;
			}
		}
	}

	public void InitSettings()
	{

	}

	public void ShowCookieStatus()
	{
		StatusGroup.Instance.Activate<ScoreStatus>(true);
	}

	public void ShowLimitStatus()
	{
		// Activates without the flag, then shows with true as a separate call.
		StatusGroup.Instance.Activate<LimitStatus>(false);
		StatusGroup.Instance.Find<LimitStatus>().Show(true);
	}

	public void ShowCharacterControl()
	{
		CharacterControlDisplay.Instance.Show(true);
	}
	#endregion
}
