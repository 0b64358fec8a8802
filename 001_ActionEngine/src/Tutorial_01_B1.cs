/*
 * Runs a later tutorial step with the same click-hint logic as the first one. Here the hint hides
 * when the click flag lands at or left of the checkpoint. There is no phase-change handling, and
 * InitSettings does nothing. ShowNotice_ClickMeOrPressKey reveals the checkpoint, plays its effect
 * and sound, and arms needClickMe_ until the checkpoint is touched.
 */
using UnityEngine;
using ActionEngine;

public class Tutorial_01_B1 : FunctionalObject, ICheckpointEvent
{
	public ActionObject action;
	public NoticeFlatObject notice;
	public GameObject clickSprite;
	bool needClickMe_;

	protected override void OnInit()
	{
		base.OnInit();

		clickSprite.SetActive(false);

		GameContext.Listen<ICheckpointEvent>(this);

		ClickFlag.Instance.OnShow += _OnShowClickFlag;
		ClickFlag.Instance.OnHide += _OnHideClickFlag;
	}
	
	protected override void OnUninit()
	{
		base.OnUninit();

		GameContext.Unlisten<ICheckpointEvent>(this);

		ClickFlag.Instance.OnShow -= _OnShowClickFlag;
		ClickFlag.Instance.OnHide -= _OnHideClickFlag;
	}

	void _OnShowClickFlag()
	{
		// Hide notice before click flag
		if (ClickFlag.Instance.transform.position.x <= CheckpointFlatObject.Current.transform.position.x)
		{
			clickSprite.SetActive(false);
		}
	}

	void _OnHideClickFlag()
	{
		// Show notice after click flag
		// Prevent notice sprite activated before script it called.
		if (needClickMe_ == true)
		{
			// The hint comes back only when the character is at least 1 unit from the checkpoint
			// in x.
			if (Mathf.Abs(CheckpointFlatObject.Current.transform.position.x - GameScene.instance.Character.transform.position.x) >= 1f)
			{
				clickSprite.SetActive(true);
			}
		}
	}

	protected override void OnMapPlayable()
	{
		base.OnMapPlayable();

		// The action starts before the hint is hidden, in the same call.
		action.Play(false);

		clickSprite.SetActive(false);
	}

	public void ShowNotice_ClickMeOrPressKey()
	{
		CheckpointFlatObject.Current.gameObject.SetActive(true);
		ObjectPoolParticleUtility.PlayParticleSystem("ActivateGoalEffect", CheckpointFlatObject.Current.nativePosition, Quaternion.identity);
		SoundPlayer.Play("Harp", -1.0f, 1.0f, false);

		clickSprite.SetActive(true);
		needClickMe_ = true;
	}

	#region ICheckpointEvent member
	public void OnCheckpointTouched(CheckpointFlatObject checkpoint)
	{
		notice.SetVisible(false);
		clickSprite.SetActive(false);
		needClickMe_ = false;

		InGameDescText.Instance.Hide();
	}
	#endregion

	#region for action
	public void InitSettings()
	{

	}

	public void ShowCookieStatus()
	{
		StatusGroup.Instance.Activate<ScoreStatus>(true);
	}

	public void ShowLimitStatus()
	{
		StatusGroup.Instance.Activate<LimitStatus>(true);
	}

	public void ShowCharacterControl()
	{
		CharacterControlDisplay.Instance.Show(true);
	}
	#endregion
}
