/*
 * Fades the attached UI Graphic up to white and back down to transparent with a DOTween sequence.
 * Play kills any sequence still running and builds a new one. Its OnKill callback clears seq_, so
 * seq_ is null once the sequence ends or is killed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Graphic))]
public class EvledorColorEffect : MonoBehaviour {
	public enum EffectType { BLINK, BLINK_3_TIMES };

	public bool hideOnAwake = false;

	Graphic graphic_;


	Sequence seq_;



	void Awake() {
		graphic_ = GetComponent<Graphic>();

		if (hideOnAwake)
			Hide();
	}



	public void Hide() {
		graphic_.color = ColorUtil.transparent;
	}

	public void Play(EffectType effectType) {
		seq_.KillIfExists();
		seq_ = CreateSequence(effectType)
			.OnKill(() => seq_ = null);
		seq_.Play();
	}

	Sequence CreateSequence(EffectType type) {
		Sequence seq = DOTween.Sequence();
		switch(type) {
			case EffectType.BLINK:
				seq.Append(graphic_.DOColor(Color.white, 0.3f).SetEase(Ease.OutQuad));
				seq.Append(graphic_.DOColor(ColorUtil.transparent, 0.3f).SetEase(Ease.InQuad));
				break;

			case EffectType.BLINK_3_TIMES:
				seq.Append(graphic_.DOColor(Color.white, 0.45f).SetEase(Ease.OutQuad));
				seq.Append(graphic_.DOColor(ColorUtil.transparent, 0.45f).SetEase(Ease.InQuad));
				
				// Repeats the whole up-and-down pair, so three loops take 3 × 0.9 = 2.7 seconds.
				seq.SetLoops(3);

				break;
		}
		return seq;
	}
}
