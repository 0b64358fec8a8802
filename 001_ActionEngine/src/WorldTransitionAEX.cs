/*
 * Builds the world-entry transition as one parallel action. One branch grays the world and scrolls
 * from the previous level to the world's first level. The other plays music and, on fixed delays,
 * lifts the gray with a tween, moves the player pin, plays sounds and reveals the world title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using DG.Tweening;
using ActionEngine;

public static class WorldTransitionAEX
{
	public static ActionBase Create(IAEScriptContext ctx) {
		var graySpread = GraySpreadController.Instance;
		int worldIdx = ctx.GetInt("$world");
		var worldObj = World3DScene.Instance.GetWorldObject(worldIdx);
		var worldTitle = ctx.GetGameObject("$world_title").GetComponent<WorldTitleController>();
		// The level just before the world's first level, where the scroll starts.
		var prevLevObj = World3DScene.Instance.GetLevelObject(worldObj.StartLevel - 1);
		var curLevObj = World3DScene.Instance.GetLevelObject(worldObj.StartLevel);
		var scroller = World3DScene.Instance.Scroller;
		var playerPin = World3DScene.Instance.playerPin;

		// Runs when the action is built, not when it plays, so the level is closed and the title
		// hidden from the start.
		curLevObj.SetClosed();
		worldTitle.SetVisible(false);

		return AE.Parallel(
			AE.Sequence(
				AE.Script(() => { worldObj.Gray = 1; }),
				AE.Script(() =>	{ scroller.CenterTo(prevLevObj.transform.position); }),
				AE.WaitCoroutine(() => scroller.ScrollCenterTo(curLevObj.transform.position))
			),

			AE.Sequence(
				// タイトル表示しながらスクロール
				AE.Script(() => BGMPlayer.instance.Play("GameEpic")),
				AE.Delay(1.4f),
				AE.Parallel(
					AE.Sequence(
						AE.Script(() => {
							// Sets the spread to 1 so the tween below starts from full value.
							worldObj.Gray = 0;
							graySpread.graySpread = 1;
						}),
						AE.Tween(() => graySpread.graySpread,
								   x => graySpread.graySpread = x,
								   0f, 4f).SetEasing(Easings.QuadInOut)
							.SetOnUpdateValue(() => worldObj.UpdateHaloAlpha())
					),
					AE.Sequence(
							AE.Delay(.5f),
							AE.Script(() =>
									playerPin.PlayGoNextLevel(worldObj.StartLevel))
					),
					AE.Sequence(AE.Delay(0.2f), AE.Script(()=>SoundPlayer.Play("TakeStar"))),
					AE.Sequence(
							// 星一行目が解放されるタイミングぴったり
							AE.Delay(3f),
							AE.Script(() =>SoundPlayer.Play("ManyStars")),
							AE.Script(() => {
								worldTitle.SetVisible(true);
								worldTitle.ShowWorldTitle(worldIdx);
							})
					)

				),
				AE.Delay(0.25f),
				AE.Script(()=>BGMPlayer.instance.Play("StageSelection"))
			)
		);

		
	}
	
}
