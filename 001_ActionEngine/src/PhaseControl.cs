/*
 * Moves play from the active map to the next one. SwitchPhase runs a coroutine that emits the
 * start event, stops the character and runs the NORMAL or FALLING transition. It then makes the
 * active map playable, emits the changed event and snaps the character to the next map's starter.
 * Both transitions first place the next map so its starter lands on the checkpoint. Initialize
 * must run first, because it supplies the scene and the character.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public sealed class PhaseControl
{
	public enum Direction {
		NORMAL,
		FALLING,
	}

	private GameScene gameContext_;
	private Character character_;

	public void Initialize(GameScene gameContext)
	{
		gameContext_ = gameContext;
		character_ = gameContext.Character;
	}

	public Coroutine SwitchPhase(IntCoord checkpointPos, Map next, Direction directionType)
	{
		return Co.Run(_SwitchPhase(checkpointPos, next, directionType));
	}

	IEnumerator _SwitchPhase(IntCoord checkpointPos, Map next, Direction directionType)
	{
		gameContext_.Emit<IPhaseChangeEvent>(x => x.OnPhaseChangeStart());

		character_.Stop();
		if (directionType == Direction.NORMAL) {
			yield return Co.Run(NormalDirection(next, checkpointPos));
		}
		else if (directionType == Direction.FALLING) {
			yield return Co.Run(FallingDirection(next, checkpointPos));
		}

		gameContext_.MapSystem.MakeActiveMapPlayable();
		gameContext_.Emit<IPhaseChangeEvent>(x => x.OnPhaseChanged());

		var starter = next.StarterObject;
		Vector3 starterCurPos = starter.transform.position;
		// Placing the character without events puts it on the starter's final position.
		character_.MovePositionWithoutEvents(starterCurPos);
	}

	IEnumerator NormalDirection(Map next, IntCoord checkpointPos)
	{
		SoundPlayer.Play("ManyStars");

		var lockInst = character_.MakeUnmovable();

		Vector3 pos = character_.Position;
		// Only x and z snap to the checkpoint; the height is kept.
		pos.x = checkpointPos.x;
		pos.z = checkpointPos.z;
		character_.Position = pos;

		Map current = gameContext_.ActiveMap;

		LoadNextMap(next, checkpointPos);

		// The character glides onto the starter while the new map shows and the old one hides. The
		// 1.2 s wait covers the 0.75 s tween.
		DOTween.To(() => character_.Position, x => character_.Position = x, next.StarterObject.nativePosition, 0.75f)
			.SetEase(Ease.OutQuad)
			.SetUpdate(false);
		PlatformGroupActions.ShowDown(new GameObject[] { next.gameObject });
		PlatformGroupActions.HideDown(FindObjectsToHide(current));
		yield return new WaitForSeconds(1.2f);

		gameContext_.SetActiveMap(next, true);

		lockInst.Release();
	}

	IEnumerator FallingDirection(Map next, IntCoord checkpointPos)
	{
		Map current = gameContext_.ActiveMap;
		LoadNextMap(next, checkpointPos);

		gameContext_.SetActiveMap(next, false);

		// Polls once per frame until the character lands, then drops the previous map.
		while (!gameContext_.Character.IsActorGrounded) {
			yield return null;
		}

		gameContext_.MapSystem.DeactivatePreviousMap();
	}

	void LoadNextMap(Map next, Vector3 checkPointPos)
	{
		ViewType viewType = gameContext_.ViewType;

		Quaternion rotation = Quaternion.identity;
		// BACK turns the map 180°, LEFT -90°, RIGHT 90°, and any other view leaves it unrotated.
		if (viewType == ViewType.BACK) {
			rotation = Quaternion.Euler(0, 180, 0);
		}
		else if (viewType == ViewType.LEFT) {
			rotation = Quaternion.Euler(0, -90, 0);
		}
		else if (viewType == ViewType.RIGHT) {
			rotation = Quaternion.Euler(0, 90, 0);
		}

		next.transform.rotation = rotation;
		next.transform.position = Vector3.zero;

		StarterObject starter = next.StarterObject;
		Vector3 starterPos = starter.transform.position;
		// Example: checkpoint (4,0,2) and starter at (1,0,0) shift the map by (3,0,2).
		Vector3 delta = checkPointPos - starterPos;

		next.transform.position += delta;
		next.RefreshPositions();
	}

	GameObject[] FindObjectsToHide(Map map)
	{
		var list = new List<GameObject>();
		var objs = map.AllObjects;
		for (int i = 0; i < objs.Count; ++i) {
			var obj = objs[i];
			// Groups and flat checkpoints are left out of the hide list.
			if (obj is MapObjectGroupBase || obj is CheckpointFlatObject) {
				continue;
			}

			list.Add(obj.gameObject);
		}

		return list.ToArray();
	}
}
