/*
 * Rule for normal play, built on the rotation-limited rules. On initialize it shows the score
 * status, prepares the current map's checkpoint and starts listening for phase changes. When a
 * phase change starts it prepares the following map's checkpoint, if one exists. Touching an
 * inactive checkpoint shows a balloon over the current checkpoint and a localized notice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//-----------------------------------------------------------------------------
// NormalModeRule
//-----------------------------------------------------------------------------
public sealed class NormalModeRule : RotationBasedModeRule, IPhaseChangeEvent
{
	public NormalModeRule()
	{

	}

	public override PlayMode GetModeEnum()
	{
		return PlayMode.NORMAL_MODE;
	}

	public override void OnInitialize()
	{
		base.OnInitialize();

		StatusGroup.Instance.Activate<ScoreStatus>(immediately: true);

		ActivateCheckpointByRules(ActiveMap);
		GameContext.Listen<IPhaseChangeEvent>(this);
	}

	public void OnPhaseChanged()
	{
		
	}

	public void OnPhaseChangeStart()
	{
		var nextMap = GameContext.ActiveMap.Next;
		// On the last map there is no next checkpoint to prepare.
		if (nextMap == null)
		{
			return;
		}

		ActivateCheckpointByRules(nextMap);
	}

	/// <summary>
	/// Blue butterfly when another map follows, gold on the last map. With a girl object on the
	/// map, activation is left to another path.
	/// </summary>
	public static void ActivateCheckpointByRules(Map map)
	{
		var checkpoint = map.Checkpoint as CheckpointFlatObject;

		// Butterfly color
		var hasNext = (checkpoint.Parent.Next != null);
		var colorType = (hasNext == true) ? Butterfly.ResourceType.BLUE : Butterfly.ResourceType.GOLD;
		checkpoint.SetButterflyColor(colorType);

		// Activation
		var ellie = map.GirlObject;
		if (ellie != null)
		{
			return;
		}

		checkpoint.Activate();
	}

	/// <summary>
	/// Normal mode plays no intro.
	/// </summary>
	public override IEnumerator DoPlayIntro()
	{
		yield break;
	}

	protected override void ShowCheckpointConditions()
	{
		// Only reached for a checkpoint that is not activated, which ActivateCheckpointByRules
		// leaves so when the map has a girl object.
		CheckpointFlatObject.Current.ShowBalloon("ellie", 0f, 1.5f);
		FeedbackNoticeController.Instance.Show(Locale.Text("game.find_ellie_first"));
	}
	
}
