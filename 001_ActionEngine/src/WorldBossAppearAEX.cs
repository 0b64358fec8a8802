/*
 * Builds the boss-appearance cutscene as one action tree that the caller runs. The camera dives
 * down and tilts while the boss is hidden, then the boss is shown playing "appear" and "victory"
 * with sounds and parent shakes, and the camera then returns. The closures share the objects
 * captured at the top. A level-specific popup is shown before the player pin advances, and the pin
 * waits until that popup closes.
 */
using UnityEngine;
using ActionEngine;

public static class WorldBossAppearAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		GameObject animatorGo = ctx.GetGameObject("$animator", null);
		Animator animator = animatorGo.GetComponent<Animator>();
		Camera cam = World3DScene.Instance.MainCamera;
		Transform camTr = cam.transform;
		Transform camTrParent = cam.transform.parent;
		PlayerPin pin = World3DScene.Instance.playerPin;
		BossObject bossObj_ = ctx.GetGameObject("$boss_obj").GetComponent<BossObject>();
		// Copied into an int before any lambda is built, so the popup and the pin both use the
		// level read when Create ran.
		int bossLevel = bossObj_.Level;

		// The camera offsets are relative and cancel out. Field of view goes -6, -10 and then +16,
		// so it nets 0. Y goes -24, +1 and then +23, and X goes -1.7 and then +1.7. The pitch goes
		// -40 and then +40. The boss is hidden first so it only appears 1.3 s into the dive
		// branch. Its shake, the roar and the zoom timers all count from that point.
		return AE.Sequence(
			AE.Script(() => animatorGo.SetActive(false)),
			AE.Parallel(
				AE.Parallel(
					cam.AEFov(-6f, 0.5f).SetRelative().SetEasing(Easings.ExpoInOut),
					camTr.AEMoveX(-1.7f, 1f).SetRelative().SetEasing(Easings.ExpoInOut),
					camTr.AEMoveY(-24f, 1f).SetRelative().SetEasing(Easings.ExpoInOut),
					camTr.AERotate(new Vector3(-40f, 0f, 0f), 1f).SetRelative().SetEasing(Easings.ExpoInOut)
				),
				AE.Sequence(
					AE.Delay(1.3f),
					AE.Parallel(
						AE.Sequence(
							AE.Script(() => animatorGo.SetActive(true)),
							AE.Script(() => animator.Play("appear")),
							AE.Delay(0.3f),
							AE.Script(() => SoundPlayer.Play("Boom")),
							camTrParent.AEShakePosition(new Vector3(1f, 1f, 0f), 50f, 0.8f)
						),
						AE.Sequence(
							AE.Delay(1.5f),
							AE.Script(() => SoundPlayer.Play("Roar")),
							AE.Script(() => animator.Play("victory")),
							AE.Delay(0.07f),
							camTrParent.AEShakePosition(new Vector3(1f, 1f, 0f) * 0.5f, 250f, 2.3f)
						),
						AE.Sequence(
							AE.Delay(1.5f),
							AE.Parallel(
								cam.AEFov(-10f, 0.5f).SetRelative().SetEasing(Easings.BackInOut),
								camTr.AEMoveY(1f, 0.5f).SetRelative().SetEasing(Easings.BackInOut)
							)
						)
					)
				)
			),
			AE.Sequence(
				AE.Delay(4.5f),
				AE.Parallel(	
					cam.AEFov(16f, 2f).SetRelative(),
					camTr.AEMoveX(1.7f, 2f).SetRelative().SetEasing(Easings.QuadOut),
					camTr.AEMoveY(23f, 2f).SetRelative().SetEasing(Easings.QuadOut),
					camTr.AERotate(new Vector3(40f, 0f, 0f), 2f).SetRelative().SetEasing(Easings.QuadOut)
				),
				AE.WaitCoroutine(() => CreateMessagePopup(bossLevel).OpenAndWait()),
				AE.WaitCoroutine(() => pin.PlayGoNextLevel(bossLevel))
			)
		);
	}

	/// <summary>
	/// Builds the locale keys from the level, so level 3 reads "worldmap_scene.boss_3_appear_title"
	/// and "worldmap_scene.boss_3_appear_msg". It runs inside the WaitCoroutine lambda, so
	/// "SoftBoom" plays only when that step is reached, not when Create builds the tree.
	/// </summary>
	static MessagePopupProp CreateMessagePopup(int bossLevel)
	{
        string titleStrID = "worldmap_scene.boss_" + bossLevel + "_appear_title";
        string msgStrID = "worldmap_scene.boss_" + bossLevel + "_appear_msg";

        string titleStr = Locale.Text(titleStrID);
        string msgStr = Locale.Text(msgStrID);

        SoundPlayer.Play("SoftBoom");

        var popup = Popup<MessagePopup, MessagePopupProp>.Create() as MessagePopupProp;
        popup.AsPositive()
            .SetTitle(titleStr)
            .SetMessage(msgStr);

        return popup;
	}
}
