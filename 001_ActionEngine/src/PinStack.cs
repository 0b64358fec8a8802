/*
 * Lays out its children as a diagonal stack: child i goes to i times offset with scale
 * scaleMultiply to the power i, either at once or through a staggered DOTween sequence. Test
 * triggers a tweened relayout.
 */
using UnityEngine;
using DG.Tweening;

public sealed class PinStack : TestBehaviour
{
	public Vector3 offset = new Vector3(1.5f, -1.5f, 0);
	public float scaleMultiply = 1f;

	Tween tween_;

	public override void Test()
	{
		base.Test();
		Relayout(true);
	}

	public void Relayout(bool useTween)
	{
		if (transform.childCount == 0) {
			return;
		}

		// Any earlier layout tween is killed so two layouts never run together.
		TweenEx.KillIfExists(tween_);

		Vector3[] positions = new Vector3[transform.childCount];
		float[] scales = new float[transform.childCount];
		

		// With offset (1.5, -1.5, 0) and scaleMultiply 0.9, three children go to (0,0,0),
		// (1.5,-1.5,0) and (3,-3,0) with scales 1, 0.9 and 0.81.
		Vector3 pos = Vector3.zero;
		float curScale = 1f;
		for (int i = 0; i < transform.childCount; i++) {
			positions[i] = pos;
			scales[i] = curScale;
			pos += offset;
			curScale *= scaleMultiply;
		}


		if (useTween) {
			var seq = DOTween.Sequence();
			// Walking from the last child makes it move first; each earlier child starts 0.1 s
			// later than the one after it.
			for (int i = transform.childCount - 1; i >= 0; i--) {
				int order = transform.childCount - 1 - i;
				var child = transform.GetChild(i);
				seq.Insert(0, child.DOLocalMove(
					positions[i], 0.35f).SetEase(Ease.InOutQuad).SetDelay(order * 0.1f));
				seq.Insert(0, child.DOScale(
					Vector3.one * scales[i], 0.25f).SetDelay(order * 0.1f));
			}

			tween_ = seq.Play().OnKill(() =>
			{
				tween_ = null;
			});
		} else {
			for (int i = 0; i < transform.childCount; i++) {
				var child = transform.GetChild(i);
				child.localPosition = positions[i];
				child.localScale = Vector3.one * scales[i];
			}
		}
	}
}
