using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Button that runs one click handler, and reports touches through its OnTouch events. While not
/// interactable it ignores clicks and touches, and a CanvasGroup on it dims to disabledAlpha.
/// </summary>
public class EvledorButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	/// <summary>
	/// Unscaled seconds of the dimming when SetInteractable is called with useTween.
	/// </summary>
	const float FadeDuration = 0.2f;

	[SerializeField] float disabledAlpha = 0.5f;

	/// <summary>
	/// Pointer pressed on the button.
	/// </summary>
	public UnityEvent OnTouchDown = new UnityEvent();

	/// <summary>
	/// Pointer released after pressing the button, inside or outside it.
	/// </summary>
	public UnityEvent OnTouchUp = new UnityEvent();

	public UnityEvent OnTouchEnter = new UnityEvent();
	public UnityEvent OnTouchExit = new UnityEvent();

	[SerializeField] bool interactable_ = true;

	Action onClick_;
	float fadeFrom_;
	float fadeTime_ = -1f;



	/// <summary>
	/// Replaces the handler; null clears it.
	/// </summary>
	public void SetClickHandler(Action onClick) {
		onClick_ = onClick;
	}

	/// <summary>
	/// Setting it dims or restores the button at once.
	/// </summary>
	public bool interactable {
		get { return interactable_; }
		set { SetInteractable(value, false); }
	}

	public void SetInteractable(bool value, bool useTween = false) {
		interactable_ = value;

		var group = GetComponent<CanvasGroup>();
		if (group == null)
			return;

		if (useTween && isActiveAndEnabled) {
			fadeFrom_ = group.alpha;
			fadeTime_ = 0f;
		}
		else {
			fadeTime_ = -1f;
			group.alpha = TargetAlpha();
		}
	}

	float TargetAlpha() {
		return interactable_ ? 1f : disabledAlpha;
	}

	void Update() {
		if (fadeTime_ < 0f)
			return;

		var group = GetComponent<CanvasGroup>();
		if (group == null) {
			fadeTime_ = -1f;
			return;
		}

		fadeTime_ += Time.unscaledDeltaTime;
		float t = Mathf.Clamp01(fadeTime_ / FadeDuration);
		group.alpha = Mathf.Lerp(fadeFrom_, TargetAlpha(), t);
		if (t >= 1f)
			fadeTime_ = -1f;
	}



	public void OnPointerClick(PointerEventData eventData) {
		if (!interactable_)
			return;

		if (onClick_ != null)
			onClick_();
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (!interactable_)
			return;

		OnTouchDown.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (!interactable_)
			return;

		OnTouchUp.Invoke();
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if (!interactable_)
			return;

		OnTouchEnter.Invoke();
	}

	public void OnPointerExit(PointerEventData eventData) {
		if (!interactable_)
			return;

		OnTouchExit.Invoke();
	}
}
