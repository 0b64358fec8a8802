/*
 * Keeps a single watermark text that static Show and Hide toggle, along with its endless fade
 * tween. Awake registers the instance, throws if one already exists, hides it, and shows it again
 * when the game config asks for a watermark. Show and Hide return early when the state already
 * matches, so repeated calls don't restart the tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Watermark : MonoBehaviour {
	// Static
	//........................
	private static Watermark instance_;
	
	public static bool IsActive {
		get {
			if (instance_ == null) return false;
			return instance_.gameObject.activeSelf;
		}
	}
	
	public static void Show() {
		if (IsActive) return;
		
		instance_.gameObject.SetActive(true);
		_StartTween();
	}
	
	public static void Hide() {
		if (!IsActive) return;
		
		instance_.gameObject.SetActive(false);
		_StopTween();
	}
	
	// Member
	//........................
	[SerializeField] Text text;
	
	Sequence seq_;
	Color textBaseColor_;
	
	// Event
	//........................
	void Awake() {
		if (instance_ != null) throw new Exception("Watermark must be only one");
		
		instance_ = this;
		textBaseColor_ = text.color;
		
		// The object is active during Awake, so Hide really deactivates it and stops any tween.
		// Show then starts from a known hidden state.
		Hide();
		if (GameConfig.Default.showWatermark) Show();
	}
	
	void OnDestroy() {
		_StopTween();
	}
	
	// Tween
	//........................
	private static void _StartTween() {
		if (instance_ == null) return;
		// Any running sequence is killed first so only one fade loop runs.
		_StopTween();
		
		var text = instance_.text;
		text.color = instance_.textBaseColor_;
		
		// Each loop fades to transparent over 0–5 s, stays clear until 7 s and fades back in by 12
		// s. With auto-kill off, the sequence survives across loops, and OnKill clears the stored
		// reference once it is finally killed.
		var seq = instance_.seq_ = DOTween.Sequence()
			.Append(text.DOColor(ColorUtil.transparent, 5f)).Insert(7f, text.DOColor(instance_.textBaseColor_, 5f))
			.SetLoops(-1)
			.SetAutoKill(false)
			.Play()
			.OnKill(() => {
				instance_.seq_ = null;
			});
	}
	
	private static void _StopTween() {
		if (instance_ == null) return;
		
		if (instance_.seq_ != null) TweenEx.KillIfExists(instance_.seq_);
		instance_.seq_ = null;
	}
}
