/*
 * Teleport pad paired with other portals of the same groupId on the parent map. When a character
 * with platform events stands on an unused portal, and it and a partner are both standable in the
 * current view, the portal is marked used and greyed. The character is then locked while the blink
 * script runs with both objects. The particle effect plays only while both ends are standable. A
 * cull after a view change rechecks this and retries the teleport if the character is still
 * standing here.
 */
using System.Collections.Generic;
using DG.Tweening;
using ActionEngine;
using UnityEngine;

[ExecuteInEditMode]
public sealed class PortalPlatform : BasePlatform
{
	[SerializeField]
	ColorMultiplier viewColor;

	[SerializeField]
	Mesh[] colorMeshes;

	[SerializeField]
	ParticleSystem effect;

	[SerializeField]
	AEScriptRunner blinkAEX;

	/// <summary>
	/// Set by UseAsExitPortal; the next qualifying stand only stops the effect and clears the flag.
	/// </summary>
	bool useAsExitPortal_;

	bool isCharacterStanding_;
	readonly ActionInstance grayActionInstance_ = new ActionInstance();

	protected override void OnInit()
	{
		base.OnInit();

		PrimaryBlock.onActorStand += OnActorStand;
		PrimaryBlock.onActorExit += OnActorExit;

		SetEffectActive(false);
		UpdateColor();
	}

	void UpdateColor()
	{
		// groupId 1, 2 and 3 pick meshes 0, 1 and 2; values at or below 0 clamp to 0, and values
		// above 3 clamp to 2.
		var meshIndex = Mathf.Clamp(groupId - 1, 0, 2);
		if (colorMeshes == null || colorMeshes.IsInRange(meshIndex) == false) {
			return;
		}

		GetViewRenderer(0).GetComponent<MeshFilter>().sharedMesh = colorMeshes[meshIndex];
	}

	void SetEffectActive(bool active)
	{
		if (active) {
			effect.Play(true);
		}
		else {
			effect.Stop(true);
		}
	}

	PortalPlatform GetOppositePlatform()
	{
		// Returns the first other portal in the group that is standable, or null.
		IList<BasePlatform> platforms = Parent.FindPlatformsBy(groupId);
		for (int i = 0; i < platforms.Count; i++) {
			var platform = platforms[i];
			if (platform == this) {
				continue;
			}

			var portal = platform as PortalPlatform;
			if (portal == null) {
				continue;
			}

			if (portal.IsStandablePlatform(GameContext.ViewType) == false) {
				continue;
			}

			return portal;
		}

		return null;
	}

	protected override void OnObjectAfterCulled(ViewType viewType)
	{
		base.OnObjectAfterCulled(viewType);

		UpdateEffectVisibility();

		// A character that stood here while the pair was blocked gets another try once culling
		// changes.
		if (isCharacterStanding_) {
			UsePortalIfPossible();
		}
	}

	public void UseAsExitPortal()
	{
		useAsExitPortal_ = true;
	}

	public void MarkUsed()
	{
		if (Used) {
			return;
		}

		Used = true;
		UpdateEffectVisibility();

		MakeGray();
	}

	void MakeGray()
	{
		var grayColor = new Color(0, 1, 1, 1);
		grayActionInstance_.Kill();
		ActionEngine.AE.Play(ActionEngine.AE.Tween(() => viewColor.color, x => viewColor.color = x, grayColor, 0.5f), grayActionInstance_);
	}

	public void OnActorStand(ActorMovement actor)
	{
		if (Used) {
			return;
		}

		var character = actor.GetComponent<Character>();
		if (character == null || character.platformEventEnabled == false) {
			return;
		}

		if (useAsExitPortal_) {
			SetEffectActive(false);
			useAsExitPortal_ = false;
			return;
		}

		// Kept so OnObjectAfterCulled can retry after the view changes.
		isCharacterStanding_ = true;
		UsePortalIfPossible();
	}

	public void OnActorExit(ActorMovement actor)
	{
		var character = actor.GetComponent<Character>();
		if (character == null) {
			return;
		}

		isCharacterStanding_ = false;
		UpdateEffectVisibility();
	}

	void UsePortalIfPossible()
	{
		if (Used) {
			return;
		}

		if (IsStandablePlatform(GameContext.ViewType) == false) {
			return;
		}

		var opposite = GetOppositePlatform();
		if (opposite == null) {
			return;
		}

		// These block all interactions
		MarkUsed();

		RecordManager.Incremental("steppedOnPortal", 1);

		Character character = GameContext.Character;
		LockInstance movingLock = character.MakeTransporting();
		character.EmitTransportStart();

		// The partner is marked used, the lock released and the completion event sent only after
		// the blink script finishes.
		ActionEngine.AE.Play(
			ActionEngine.AE.Sequence(
				blinkAEX.Create(new Dictionary<string, object> {
					{ "$current", this.gameObject },
					{ "$opposite", opposite.gameObject },
				}),
				ActionEngine.AE.Script(() => {
					opposite.MarkUsed();
					// Movement is refreshed before the lock is released and the animation state
					// updated.
					character.ActorMovement.UpdateMovement(0);
					movingLock.Release();
					character.UpdateAnimationState();

					// On teleport platform complete.
					character.EmitTransportComplete();
				})
			)
		);
	}

	void UpdateEffectVisibility()
	{
		ViewType viewType = GameContext.ViewType;

		bool thisStandable = IsStandablePlatform(viewType);
		var opposite = GetOppositePlatform();
		bool oppositeStandable = opposite != null && opposite.IsStandablePlatform(viewType);

		bool effectVisible = thisStandable && oppositeStandable;
		SetEffectActive(effectVisible);
	}

	/// <summary>
	/// Standable means unused, collider on, and no non-semitransparent solid block with x collision
	/// found in front at the view cell one row up.
	/// </summary>
	bool IsStandablePlatform(ViewType viewType)
	{
		if (Used) {
			return false;
		}

		if (PrimaryBlock.colliderActive == false) {
			return false;
		}

		IntCoord viewPos = ViewPosition;
		MapObjectBlock back = Parent.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y + 1,
			x => !x.isSemitransparent);
		if (back != null && back.xCollision) {
			return false;
		}

		return true;
	}
}
