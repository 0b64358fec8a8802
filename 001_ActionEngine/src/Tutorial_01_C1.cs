/*
 * Runs a cookie tutorial step. ShowNotice_ClickMe_Cookie points the notice and click hint at the
 * first cookie of the active map. Touching a cookie hides the hint, changes the camera focus
 * alpha, and after one second moves the hint to the current checkpoint. The click flag handlers
 * aim at the cookie while its pivot is active and at the checkpoint otherwise. The event handlers
 * do nothing while this object is inactive in the hierarchy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ActionEngine;

public class Tutorial_01_C1 : FunctionalObject, ICheckpointEvent, ICookieEvent
{
	public ActionObject action;
	public NoticeFlatObject notice;
	public Vector3 afterCookieFocusAlpha;
	public GameObject clickSprite;
	bool needClickMe_;
	CookieFlatObject cookie_;

	protected override void OnInit()
	{
		base.OnInit();

		clickSprite.SetActive(false);

		GameContext.Listen<ICheckpointEvent>(this);
		GameContext.Listen<ICookieEvent>(this);

		ClickFlag.Instance.OnShow += _OnShowClickFlag;
		ClickFlag.Instance.OnHide += _OnHideClickFlag;
	}
	
	protected override void OnUninit()
	{
		base.OnUninit();

		GameContext.Unlisten<ICheckpointEvent>(this);
		GameContext.Unlisten<ICookieEvent>(this);

		ClickFlag.Instance.OnShow -= _OnShowClickFlag;
		ClickFlag.Instance.OnHide -= _OnHideClickFlag;
	}

	protected override void OnMapPlayable()
	{
		base.OnMapPlayable();

		clickSprite.SetActive(false);

		action.Play(false);
	}

	void _OnShowClickFlag()
	{
		// The cookie is the target only while it exists and its pivot is active. For example, once
		// the pivot is switched off the checkpoint is used instead.
		GameObject targetObj = (cookie_ != null && cookie_.pivot.activeSelf) ? cookie_.gameObject : CheckpointFlatObject.Current.gameObject;
		// Hide notice before click flag
		if (ClickFlag.Instance.transform.position.x >= targetObj.transform.position.x)
		{
			clickSprite.SetActive(false);
		}
	}

	void _OnHideClickFlag()
	{
		GameObject targetObj = (cookie_ != null && cookie_.pivot.activeSelf) ? cookie_.gameObject : CheckpointFlatObject.Current.gameObject;
		// Show notice after click flag
		// Prevent notice sprite activated before script it called.
		if (needClickMe_ == true)
		{
			if (Mathf.Abs(targetObj.transform.position.x - GameScene.instance.Character.transform.position.x) >= 1f)
			{
				clickSprite.SetActive(true);
			}
		}
	}

	#region ICheckpointEvent member
	public void OnCheckpointTouched(CheckpointFlatObject checkpoint)
	{
		// Ignores checkpoint events while this object is inactive in the hierarchy.
		if (gameObject.activeInHierarchy == false) return;

		InGameDescText.Instance.Hide();
		notice.SetVisible(false);
		clickSprite.SetActive(false);
		needClickMe_ = false;
	}
	#endregion

	#region ICookieEvent member
	public void OnCookieTouched(CookieFlatObjectBase cookie)
	{
		if (gameObject.activeInHierarchy == false) return;
		notice.SetVisible(false);
		clickSprite.SetActive(false);
		needClickMe_ = false;
		ViewCameraFocus.instance.focusAlpha = afterCookieFocusAlpha;
		// The one-second wait in the coroutine comes before the checkpoint hint is shown.
		StartCoroutine(_ShowNotice_ClickMe_Checkpoint());
	}
	#endregion

	IEnumerator _ShowNotice_ClickMe_Checkpoint()
	{
		yield return new WaitForSeconds(1);
		_ShowNotice_ClickMe(CheckpointFlatObject.Current.gameObject);
	}

	void _ShowNotice_ClickMe(GameObject obj)
	{
		// The notice sits 0.5 units above the target, and the click hint sits on the target
		// itself.
		notice.transform.position = obj.transform.position + Vector3.up * 0.5f;
		clickSprite.transform.position = obj.transform.position;
		clickSprite.SetActive(true);
		needClickMe_ = true;
	}

	public void ShowNotice_ClickMe_Cookie()
	{
		// Takes the first cookie in the active map's list and casts it with as.
		cookie_ = GameContext.ActiveMap.CookieFlatObjectManager.CookieObjects[0] as CookieFlatObject;
		_ShowNotice_ClickMe(cookie_.gameObject);
	}

	#region for action
	public void InitSettings()
	{

	}

	public void ShowCookieStatus()
	{
		// Activates the status without the flag, then shows it with true as a separate call.
		StatusGroup.Instance.Activate<ScoreStatus>(false);
		StatusGroup.Instance.Find<ScoreStatus>().Show(true);
	}

	public void ShowLimitStatus()
	{
		StatusGroup.Instance.Activate<LimitStatus>(false);
		StatusGroup.Instance.Find<LimitStatus>().Show(true);
	}

	public void ShowCharacterControl()
	{
		CharacterControlDisplay.Instance.Show(true);
	}
	#endregion
}
