/*
 * Registers one step that calls ActivateWithAnimation on CheckpointFlatObject.Current. Current is
 * read when the callback fires, not when the sequence is built.
 */
using UnityEngine;
using DG.Tweening;
using TinyJSON;

public static class MapObjectActionExtension
{
	public static void Register()
	{
		ActionConverter.RegisterExtensionFunc("Checkpoint.ActivateWithAnimation", CheckPoint_ActivateWithAnimation);
	}
	
	private static void CheckPoint_ActivateWithAnimation(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			CheckpointFlatObject.Current.ActivateWithAnimation();
		});
	}
}
