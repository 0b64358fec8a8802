/*
 * Builds the boss-defeat cutscene. The view is centred on the boss's level and the camera dives,
 * the boss plays "die" with two timed shakes and a shrink, then the camera returns with
 * celebration effects and a popup. Everything reads from the boss object, the animator and the
 * scene camera, all resolved once up front. The confetti is stopped only after the popup's
 * coroutine finishes.
 */
using UnityEngine;
using ActionEngine;

public static class WorldBossDieAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		BossObject bossObj = ctx.GetGameObject("$boss_obj").GetComponent<BossObject>();
		Animator animator = ctx.GetGameObject("$animator").GetComponent<Animator>();
		int bossLevel = bossObj.Level;

		Camera nestCam = World3DScene.Instance.MainCamera;
		Transform nestCamTr = nestCam.transform;
		Transform nestCamTrParent = nestCam.transform.parent;
		var scroller = World3DScene.Instance.Scroller;
		// Resolved once from the boss level so the scroller centres on that level's object.
		LevelObject2 focusLevObj = World3DScene.Instance.GetLevelObject(bossObj.Level);

		// The boss is first snapped to scale 1 with zero duration, so the later shrink to 0.8
		// always starts from full size. The branches of the last Parallel all count from the same
		// start. "die" plays at 0 s and the soft shake comes at 0.1 s. The shrink runs from 2.2 s
		// to 2.5 s, the boom shake comes at 2.5 s and the camera return starts at 3 s. Each return
		// offset (+5 field of view, +1.7 X, +20 Y, +30 pitch) cancels the dive.
		// "ColorPaperEffect2" keeps playing until the popup closes.
		return AE.Sequence(
			bossObj.transform.AEScale(1f, 0f),
			AE.Script(() => scroller.CenterTo(focusLevObj.transform.position)),
			AE.Parallel(
				nestCam.AEFov(-5f, 0f).SetRelative(),
				nestCamTr.AEMoveX(-1.7f, 1f).SetRelative().SetEasing(Easings.ExpoOut),
				nestCamTr.AEMoveY(-20f, 1f).SetRelative().SetEasing(Easings.ExpoOut),
				nestCamTr.AERotate(new Vector3(-30f, 0f, 0f), 1f).SetRelative().SetEasing(Easings.ExpoOut)
			),
			AE.Parallel(
				AE.Script(() => animator.Play("die")),
				AE.Sequence(
					AE.Delay(0.1f),
					AE.Script(() => SoundPlayer.Play("SoftBoom")),
					nestCamTrParent.AEShakePosition(new Vector3(1f, 1f, 0f), 5f, 0.1f)
				),
				AE.Sequence(
					AE.Delay(2.5f),
					AE.Script(() => SoundPlayer.Play("Boom")),
					nestCamTrParent.AEShakePosition(new Vector3(1f, 1f, 0f), 35f, 0.5f)
				),
				AE.Sequence(
					AE.Delay(2.2f),
					bossObj.transform.AEScale(0.8f, 0.3f)
				),
				AE.Sequence(
					AE.Delay(3f),
					AE.Parallel(
						nestCam.AEFov(5f, 1f).SetRelative(),
						nestCamTr.AEMoveX(1.7f, 1f).SetRelative().SetEasing(Easings.QuadOut),
						nestCamTr.AEMoveY(20f, 1f).SetRelative().SetEasing(Easings.QuadOut),
						nestCamTr.AERotate(new Vector3(30f, 0f, 0f), 1f).SetRelative().SetEasing(Easings.QuadOut)
					),
					AE.Script(() => SoundPlayer.Play("Claps")),
					AE.Script(() => SoundPlayer.Play("Fanfare", 0.7f)),
					AE.Script(() => ObjectPoolParticleUtility.PlayParticleSystem("ColorPaperEffect2", TopCanvas.instance.PaperEffectPosition)),
					AE.WaitCoroutine(() => CreateMessagePopup(bossLevel).OpenAndWait()),
					AE.Script(() => ObjectPoolParticleUtility.StopParticles("ColorPaperEffect2"))
				)
			)
		);
	}

	/// <summary>
	/// Follows the same key pattern with "_die_", so level 2 reads
	/// "worldmap_scene.boss_2_die_title". Unlike the appear popup, it plays no sound here.
	/// </summary>
	static MessagePopupProp CreateMessagePopup(int bossLevel)
	{
        string titleStrID = "worldmap_scene.boss_" + bossLevel + "_die_title";
        string msgStrID = "worldmap_scene.boss_" + bossLevel + "_die_msg";

        string titleStr = Locale.Text(titleStrID);
        string msgStr = Locale.Text(msgStrID);

        var popup = Popup<MessagePopup, MessagePopupProp>.Create() as MessagePopupProp;
        popup.AsPositive()
            .SetTitle(titleStr)
            .SetMessage(msgStr);

        return popup;
	}
}
