/*
 * Runs the first tutorial step. Its action plays once the checkpoint is hidden, and
 * ShowNotice_ClickMe later reveals the checkpoint with an effect, a sound and a click hint. While
 * needClickMe_ is set, the click hint hides when the click flag appears at or past the checkpoint.
 * It reappears when the flag hides, if the character is at least 1 unit away. Touching the
 * checkpoint clears the hint and the flag.
 */
using UnityEngine;
using ActionEngine;

public class Tutorial_01_A1 : FunctionalObject, ICheckpointEvent, IPhaseChangeEvent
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
		GameContext.Listen<IPhaseChangeEvent>(this);

		ClickFlag.Instance.OnShow += _OnShowClickFlag;
		ClickFlag.Instance.OnHide += _OnHideClickFlag;
	}
	
	protected override void OnUninit()
	{
		base.OnUninit();

		GameContext.Unlisten<ICheckpointEvent>(this);
		GameContext.Unlisten<IPhaseChangeEvent>(this);

		ClickFlag.Instance.OnShow -= _OnShowClickFlag;
		ClickFlag.Instance.OnHide -= _OnHideClickFlag;
	}

	void _OnShowClickFlag()
	{
		// Hide notice before click flag
		if (ClickFlag.Instance.transform.position.x >= CheckpointFlatObject.Current.transform.position.x)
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
			// For example, with the checkpoint at x 5 and the character at x 4.5 the gap is 0.5,
			// so the hint stays hidden.
			if (Mathf.Abs(CheckpointFlatObject.Current.transform.position.x - GameScene.instance.Character.transform.position.x) >= 1f)
			{
				clickSprite.SetActive(true);
			}
		}
	}

	protected override void OnMapPlayable()
	{
		base.OnMapPlayable();
		clickSprite.SetActive(false);

		CheckpointFlatObject.Current.gameObject.SetActive(false);

		action.Play(false);
	}

	public void InitSettings()
	{
		StatusGroup.Instance.Find<ScoreStatus>().Deactivate();
		StatusGroup.Instance.Find<LimitStatus>().Deactivate();
		CharacterControlDisplay.Instance.Hide(false);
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

	public void ShowNotice_ClickMe()
	{
		CheckpointFlatObject.Current.gameObject.SetActive(true);
		ObjectPoolParticleUtility.PlayParticleSystem("ActivateGoalEffect", CheckpointFlatObject.Current.nativePosition, Quaternion.identity);
		SoundPlayer.Play("Harp", -1.0f, 1.0f, false);

		clickSprite.SetActive(true);
		needClickMe_ = true;
	}

	public void OnCheckpointTouched(CheckpointFlatObject checkpoint)
	{
		InGameDescText.Instance.Hide();
		notice.SetVisible(false);
		clickSprite.SetActive(false);
		needClickMe_ = false;
	}

	#region IPhaseChangeEvent Members
	public void OnPhaseChangeStart()
	{
		// Does nothing while inactive or when there is no next map. Otherwise it hides the next
		// map's checkpoint.
		if (gameObject.active == false) return;

		Map nextMap = GameContext.ActiveMap.Next;
		if (nextMap == null) return;
		
		nextMap.Checkpoint.gameObject.SetActive(false);
	}
	public void OnPhaseChanged()
	{

	}
	#endregion
}
