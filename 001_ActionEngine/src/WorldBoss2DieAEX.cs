/*
 * Plays a world boss death. The scroller centres on the boss level, and the camera zooms, drops
 * and tilts relative to its current pose. From the start, the die animation plays. A small shake
 * comes at 0.1 seconds, and a large shake and shrink to 0.8 at 1.5 seconds. At 3 seconds the
 * camera moves are reversed by equal and opposite relative tweens, and sounds and confetti follow.
 * The sequence then waits for the boss message popup before stopping the confetti.
 */
using ActionEngine;
using UnityEngine;

public static class WorldBoss2DieAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		var bossObj = ctx.GetGameObject("$boss_obj", null).GetComponent<BossObject>();
		var animator = ctx.GetGameObject("$animator", null).GetComponent<Animator>();

		// Captured at build time so the popup keys use this level even if the boss object changes
		// later.
		int bossLevel = bossObj.Level;
		var cam = World3DScene.Instance.MainCamera;
		var camTr = cam.transform;
		var camParentTr = cam.transform.parent;
		var scroller = World3DScene.Instance.Scroller;
		var focusLevObj = World3DScene.Instance.GetLevelObject(bossObj.Level);

		return AE.Sequence(bossObj.transform.AEScale(1f, 0f),
				AE.Script(() => scroller.CenterTo(focusLevObj.transform.position)),
				AE.Parallel(
					cam.AEFov(-5, 0f).SetRelative(),
					camTr.AEMoveX(-1.7f, 1f).SetEasing(Easings.ExpoOut).SetRelative(),
					camTr.AEMoveY(-20f, 1f).SetEasing(Easings.ExpoOut).SetRelative(),
					camTr.AERotate(new Vector3(-30f, 0f, 0f), 1f).SetEasing(Easings.ExpoOut).SetRelative()
				),
				AE.Parallel(
					AE.Script(() => { animator.Play("die"); }),

					AE.Sequence(
						AE.Delay(0.1f),
						AE.Script(() => { SoundPlayer.Play("SoftBoom"); }),
						camParentTr.AEShakePosition(new Vector3(1, 1, 0), 5.0f, 0.1f)
					),
					AE.Sequence(
						AE.Delay(1.5f),
						AE.Script(() => { SoundPlayer.Play("Boom"); }),
						camParentTr.AEShakePosition(new Vector3(1, 1, 0), 35f, 0.5f)
					),
					AE.Sequence(
						AE.Delay(1.5f),
						bossObj.transform.AEScale(0.8f, 0.3f)
					),

					AE.Sequence(
						AE.Delay(3f),
						AE.Parallel(
							cam.AEFov(5, 1f).SetRelative(),
							camTr.AEMoveX(1.7f, 1f).SetRelative().SetEasing(Easings.QuadOut),
							camTr.AEMoveY(20f, 1f).SetRelative().SetEasing(Easings.QuadOut),
							camTr.AERotate(new Vector3(30f, 0f, 0f), 1f).SetRelative().SetEasing(Easings.QuadOut)
						),

						AE.Script(() => SoundPlayer.Play("Claps")),
						AE.Script(() => SoundPlayer.Play("Fanfare", 0.7f)),

						AE.Script(() => ObjectPoolParticleUtility.PlayParticleSystem("ColorPaperEffect2", TopCanvas.instance.PaperEffectPosition)),

						AE.WaitCoroutine(() => CreateMessagePopup(bossLevel).OpenAndWait()),

						AE.Script(() => ObjectPoolParticleUtility.StopParticles("ColorPaperEffect2"))
					)//Delay
				)
		);//Sequence
	}

	/// <summary>
	/// Builds localisation keys from the level: level 2 gives "worldmap_scene.boss_2_die_title" and
	/// "worldmap_scene.boss_2_die_msg".
	/// </summary>
	private static MessagePopupProp CreateMessagePopup(int bossLevel) {
		string titleKey = "worldmap_scene.boss_" + bossLevel + "_die_title";
		string messageKey = "worldmap_scene.boss_" + bossLevel + "_die_msg";
		return Popup<MessagePopup, MessagePopupProp>.Create().AsPositive()
						.SetTitle(Locale.Text(titleKey))
						.SetMessage(Locale.Text(messageKey));
	}
}
