/*
 * Floor switch that acts on the OnOffPlatforms whose groupId equals targetGroupId. Its color
 * follows targetGroupId: 1 yellow, 2 red, 3 green, with other values clamped. The first stand by a
 * character with platform events enabled, when targetGroupId is positive, marks it used, disables
 * its block's events and plays standAction. The public Action_ methods lock and unlock the
 * character, focus and unfocus the camera on the targets, invert them and play their effects.
 */
using System.Collections.Generic;
using DG.Tweening;
using ActionEngine;
using UnityEngine;

[ExecuteInEditMode]
public sealed class SwitchPlatform : BasePlatform
{
	[MapEditing]
	public int targetGroupId;

	public ColorMultiplier platformColor;

	public ColorMultiplier glowColor;

	public GameObject[] yellowObjects;

	public GameObject[] redObjects;

	public GameObject[] greenObjects;

	public Animator animator;

	public ActionObject standAction;

	LockInstance lockInst_;

	int GetMaterialId()
	{
		// Example: 0 gives max(0, -1) = 0, and 5 gives min(2, 4) = 2.
		int matIdx = Mathf.Min(2, targetGroupId - 1);
		matIdx = Mathf.Max(0, matIdx);
		return matIdx;
	}

	protected override void OnInit()
	{
		base.OnInit();

		int matIdx = GetMaterialId();
		PrimaryBlock.onActorStand += OnActorStand;

		UpdateColor(matIdx);
	}

	/// <summary>
	/// Ignores index and returns the renderer of the first object in the current color set.
	/// </summary>
	public override Renderer GetViewRenderer(int index)
	{
		return _GetViewRenderer(GetMaterialId());
	}

	Renderer _GetViewRenderer(int matIdx)
	{
		// Index 0, and any value other than 1 or 2, falls back to yellow.
		GameObject result = yellowObjects[0];
		if (matIdx == 1) {
			result = redObjects[0];
		}
		else if (matIdx == 2) {
			result = greenObjects[0];
		}
		return result.GetComponent<Renderer>();
	}

	void UpdateColor(int matIdx)
	{
		foreach (var obj in yellowObjects) {
			obj.SetActive(matIdx == 0);
		}
		foreach (var obj in redObjects) {
			obj.SetActive(matIdx == 1);
		}
		foreach (var obj in greenObjects) {
			obj.SetActive(matIdx == 2);
		}
	}

	private delegate void PlatformFunc(OnOffPlatform platform);

	/// <summary>
	/// A null list does nothing, and group members that are not OnOffPlatforms are skipped.
	/// </summary>
	void ExecuteFuncOnPlatformBy(int groupId, PlatformFunc func)
	{
		var list = Parent.FindPlatformsBy(groupId);
		if (list == null) {
			return;
		}

		foreach (var _platform in list) {
			var platform = _platform as OnOffPlatform;
			if (platform == null) {
				continue;
			}

			func(platform);
		}
	}

	public void Action_OnPlay()
	{
		animator.Play("work");

		Character.Stop();
		// The lock is held in lockInst_ until Action_OnEnd releases it.
		lockInst_ = Character.MakeUnmovable();
	}

	public void Action_OnEnd()
	{
		lockInst_.Release();
	}

	public void Action_FocusOnPlatforms()
	{
		ExecuteFuncOnPlatformBy(targetGroupId, platform => {
			ViewCameraFocus.instance.AddToFocusTarget(platform.transform);
		});
	}

	public void Action_ClearFocusOnPlatforms()
	{
		ExecuteFuncOnPlatformBy(targetGroupId, platform => {
			ViewCameraFocus.instance.RemoveFromFocusTarget(platform.transform);
		});
	}

	public void Action_InvertPlatforms()
	{
		ExecuteFuncOnPlatformBy(targetGroupId, (platform) => {
			// Flips active; the collider and view follow the new state, and the glass color takes
			// the opposite.
			platform.PrimaryBlock.active = !platform.PrimaryBlock.active;
			platform.PrimaryBlock.colliderActive = platform.PrimaryBlock.active;
			platform.SetGlassColorActive(!platform.PrimaryBlock.active);
			platform.SetViewActive(platform.PrimaryBlock.active);

			SoundPlayer.Play("SwitchClick");
		});

		// The map refreshes once, after all platforms in the group are toggled.
		GameContext.RefreshMap();
	}

	public void Action_PlayEffectsOnPlatforms()
	{
		ExecuteFuncOnPlatformBy(targetGroupId, (platform) => {
			platform.PlayEffect();

			SoundPlayer.Play("SwitchBG");
		});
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

		// Zero or negative targets are ignored and leave the switch unused.
		if (targetGroupId <= 0) {
			return;
		}

		Used = true;

		RecordManager.Incremental("steppedOnSwitch", 1);

		PrimaryBlock.DisableEvents();
		standAction.Play();
	}

	public override void Editing_Restore(Dictionary<string, object> props) {
		base.Editing_Restore(props);

		// A missing key restores 0, which makes OnActorStand ignore the switch.
		targetGroupId = props.GetValue("targetGroupId", 0);
	}

	public override void Editing_Save(Dictionary<string, object> props) {
		base.Editing_Save(props);

		props.Add("targetGroupId", targetGroupId);
	}
}
