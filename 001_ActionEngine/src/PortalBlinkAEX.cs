/*
 * Teleports the game character between two portal platforms. It locks movement, marks the opposite
 * portal as the exit, and makes a dust puff and sound at the start. It then hides the character,
 * moves the camera focus to the destination, and makes a puff and sound there. After 0.3 seconds
 * it clears the focus, places and shows the character, and releases the lock.
 */
using UnityEngine;

public static class PortalBlinkAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var current = ctx.GetGameObject("$current", null).GetComponent<PortalPlatform>();
		var opposite = ctx.GetGameObject("$opposite", null).GetComponent<PortalPlatform>();

		var chr = GameScene.instance.Character;

		var startPos = chr.Position;
		var destPos = Vector3.zero;
		// The destination keeps the character's height above the current platform: a character at
		// y 3 on a platform at y 1 lands 2 above the opposite platform's native position.
		destPos.y = chr.Position.y - current.nativePosition.y;
		destPos += opposite.nativePosition;

		// Holds the lock taken by the first script so the last script can release it. It stays
		// null until the action runs.
		LockInstance unmovable = null;

		var action = ActionEngine.AE.Sequence(
			ActionEngine.AE.Script(() => { unmovable = chr.MakeUnmovable(); }),
			ActionEngine.AE.Script(() => { opposite.UseAsExitPortal(); }),

			ActionEngine.AE.Script(() => { Particles.MakeDust(startPos, 7); }),
			ActionEngine.AE.Script(() => { SoundPlayer.Play("Pow"); }),
			ActionEngine.AE.Delay(0.15f),
			ActionEngine.AE.Script(() => { chr.SetViewVisibility(false); }),
			ActionEngine.AE.Script(() => { ViewCameraFocus.instance.AddToFocusTarget("portal", destPos); }),
			ActionEngine.AE.Delay(0.15f),
			ActionEngine.AE.Script(() => { SoundPlayer.Play("Pow"); }),
			ActionEngine.AE.Script(() => { Particles.MakeDust(destPos, 7); }),

			ActionEngine.AE.Delay(0.3f),
			ActionEngine.AE.Script(() => { ViewCameraFocus.instance.ClearFocusTargets(); }),
			ActionEngine.AE.Script(() => {
				// Placement, visibility and the lock release happen in one step, so the character
				// becomes movable exactly when it reappears at the exit.
				chr.Position = destPos;
				chr.SetViewVisibility(true);
				unmovable.Release();
			})
		);

		return action;
	}

}
