/*
 * Map platform whose view, in sized mode, tweens to sizedScale and sizedPos when the map starts
 * rotating. When rotation ends it tweens back to scale 1 at the local origin.
 */
using UnityEngine;
using DG.Tweening;
using ActionEngine;

public class PlatformObject : MapObject
{
	[SerializeField]
	protected MapObjectBlock[] blocks;

	[Header("Brush")]
	public PlatformBrush brush;

	[SerializeField]
	MeshFilter baseMf;

	[SerializeField]
	MeshFilter shadowMf;

	readonly ActionInstance scaleTween_ = new ActionInstance();
	readonly ActionInstance posTween_ = new ActionInstance();

	[System.NonSerialized]
	public Vector3 sizedScale;

	[System.NonSerialized]
	public Vector3 sizedPos;

	public MapObjectBlock PrimaryBlock {
		get {
			return blocks[0];
		}
	}

	public MeshFilter BaseMf {
		get { return baseMf; }
	}

	public MeshFilter ShadowMf {
		get { return shadowMf; }
	}

	/// <summary>
	/// A positive x marks sized mode; the default zero leaves the view alone in every hook.
	/// </summary>
	public bool UseSizedScale {
		get {
			return sizedScale.x > 0;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();

		if (UseSizedScale) {
			// Zero-duration tweens apply the resting state at once.
			view.AEScale(1f, 0).SetEasing(Easings.BackOut).Play(scaleTween_);
			view.AELocalMove(Vector3.zero, 0).SetEasing(Easings.BackOut).Play(posTween_);
		}
	}

	protected override void OnRotationStart()
	{
		base.OnRotationStart();

		if (UseSizedScale) {
			// Killing both running tweens stops a half-finished one from pulling against the new
			// target.
			scaleTween_.Kill();
			posTween_.Kill();
			view.AEScale(sizedScale, 0.45f).SetEasing(Easings.BackOut).Play(scaleTween_);
			view.AELocalMove(sizedPos, 0.45f).SetEasing(Easings.BackOut).Play(posTween_);
		}
	}

	protected override void OnRotationEnd(Vector3 angle)
	{
		base.OnRotationEnd(angle);

		if (UseSizedScale) {
			scaleTween_.Kill();
			posTween_.Kill();
			view.AEScale(1f, 0.45f).SetEasing(Easings.BackOut).Play(scaleTween_);
			view.AELocalMove(Vector3.zero, 0.45f).SetEasing(Easings.BackOut).Play(posTween_);
		}
	}
}
