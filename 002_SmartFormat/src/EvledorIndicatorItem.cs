/*
 * Switches an Image between quarter-alpha white and full white with one paused DOTween color tween
 * that is not auto-killed. SetActive can play it forward or backward repeatedly, or jump to either
 * end without animating.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


[RequireComponent(typeof(Image))]
public class EvledorIndicatorItem : MonoBehaviour {
	Image cImage_;
	Tween colorTween_;


	Image CImage {
		get {
			if(cImage_ == null) {
				cImage_ = GetComponent<Image>();
			}

			return cImage_;
		}
	}

	void Awake() {
		CImage.color = new Color(1, 1, 1, 0.25f);

		colorTween_ = CImage.DOColor(Color.white, 0.25f)
			.SetAutoKill(false)
			.OnKill(() => colorTween_ = null);

		colorTween_.Pause();
	}

	void OnDestroy() {
		colorTween_.KillIfExists();
	}

	public void SetActive(bool active, bool useTween = true) {
		if(!useTween) {
			colorTween_.Goto(active ? colorTween_.Duration() : 0);
			return;
		}


		if(active) {
			colorTween_.PlayForward();
		} else {
			colorTween_.PlayBackwards();
		}
	}
}
