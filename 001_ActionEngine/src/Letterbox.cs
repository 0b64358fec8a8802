/*
 * Drives one static letterbox made of a top and a bottom bar, animating their heights with DOTween
 * sequences, and lets a pointer click skip the scene. Show grows both bars to curtainHeight and,
 * when skipping is allowed, fades the skip label in and enables skipping after a delay. Skip and
 * Hide collapse the bars and deactivate the object. Show, Skip, Hide, Open and Close each kill the
 * sequence held in sizeTweener_ before starting their own, so only one bar animation runs at a
 * time, and each OnKill callback clears that field. visible_ blocks a second Show and makes Hide
 * and Skip do nothing while hidden.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Letterbox : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	private RectTransform top;
	
	[SerializeField]
	private RectTransform bottom;
	
	[SerializeField]
	private float curtainHeight = 150f;
	
	[SerializeField]
	private Graphic skipText;

	[SerializeField]
	private Text topText;

	private CanvasGroup canvasGroup_;
	private RectTransform rootCanvasTr_;	
	/// <summary>
	/// Half the root canvas height, so growing both bars to it makes them meet in the middle; a
	/// 1920-high canvas gives 960 per bar.
	/// </summary>
	private float screenHalfHeight
	{
		get { return rootCanvasTr_.rect.height * 0.5f; }
	}
	private Tween sizeTweener_;
	private Action skipHandler_;
	/// <summary>
	/// Stays false during Show until the delayed callback sets it, so clicks before then are
	/// ignored.
	/// </summary>
	private bool canSkip_;
	private bool visible_;
	
	public static Letterbox Instance { get; private set; }
	
	void Awake()
	{
		// Registers the instance, then deactivates the object with both bars at zero height and
		// the texts hidden, so the first Show grows the bars from nothing.
		Instance = this;
		gameObject.SetActive(false);
		
		canvasGroup_ = GetComponent<CanvasGroup>();
		rootCanvasTr_ = (GetComponentInParent<Canvas>() as Canvas).GetComponent<RectTransform>();
		skipText.color = ColorUtil.transparent;
		topText.gameObject.SetActive(false);
		
		top.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
		bottom.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		// A click only skips when the letterbox is shown and skipping has been enabled.
		if (!visible_ || !canSkip_)
			return;
		
		Skip();
	}

	public void Skip()
	{
		// The handler is taken and cleared before the visibility check, so it runs at most once
		// and is dropped even when nothing is shown.
		var skipHandler = skipHandler_;
		skipHandler_ = null;
		
		if (!visible_)
			return;

		InGamePlayLogger.Instance.AddLog(new InGamePlayLog_UI_LetterBoxSkip());
		
		// Input is released at once so it reaches the scene during the closing animation.
		canvasGroup_.blocksRaycasts = false;
		HideTopText();
		
		sizeTweener_.KillIfExists();
		var seq = DOTween.Sequence().SetUpdate(false)
		                 .OnKill(() => {
			sizeTweener_ = null;
		});
		// Timeline: from 0 to 0.35s both bars grow to half the screen and cover it, and from 0.55s
		// to 0.9s they shrink to zero. The label fades out from 0.1s to 0.4s. The handler fires at
		// 0.37s, while the screen is covered.
		seq.Insert(0, top.DOSizeDeltaY(screenHalfHeight, 0.35f).SetEase(Ease.OutBack));
		seq.Insert(0.55f, top.DOSizeDeltaY(0, 0.35f).SetEase(Ease.OutBack));
		
		seq.Insert(0, bottom.DOSizeDeltaY(screenHalfHeight, 0.35f).SetEase(Ease.OutBack));
		seq.Insert(0.55f, bottom.DOSizeDeltaY(0, 0.35f).SetEase(Ease.OutBack));
		
		seq.Insert(0.1f, skipText.DOColor(ColorUtil.transparent, 0.3f));
		
		if (skipHandler != null) {
			seq.InsertCallback(0.37f, () => {
				skipHandler();
			});
		}
		
		// visible_ stays true until the whole sequence completes, and only then is the object
		// deactivated.
		seq.OnComplete(() => {
			gameObject.SetActive(false);
			visible_ = false;
		});
		
		seq.Play();
		
		sizeTweener_ = seq;
	}

	public bool CanSkip
	{
		get { return canSkip_; }
		set { _setCanSkip(value); }
	}

	public bool Visible
	{
		get { return visible_; }
	}

	public void ShowTopText(string txt)
	{
		topText.text = txt;
		topText.gameObject.SetActive(true);
	}

	public void HideTopText()
	{
		topText.gameObject.SetActive(false);
	}
	
	public void Show(bool canSkip, Action skipHandler = null, float skipDelay = 0f)
	{
		if (visible_)
			return;
		visible_ = true;
		// Skipping stays off until the delayed callback; with skipDelay 0.5 the label starts
		// fading in and skipping opens at 0.65s.
		canSkip_ = false;
		skipHandler_ = skipHandler;
		
		gameObject.SetActive(true);
		canvasGroup_.blocksRaycasts = true;
		skipText.color = ColorUtil.transparent;
		
		sizeTweener_.KillIfExists();
		var seq = DOTween.Sequence().SetUpdate(false)
			.OnKill(() => {
			sizeTweener_ = null;
		});

		seq.Insert(0, top.DOSizeDeltaY(curtainHeight, 0.7f).SetEase(Ease.OutExpo));
		seq.Insert(0, bottom.DOSizeDeltaY(curtainHeight, 0.7f).SetEase(Ease.OutExpo));
		
		if (canSkip) {
			seq.Insert(0.15f + skipDelay, skipText.DOColor(Color.white, 0.3f));
			// Assigns the captured canSkip, which is true inside this branch.
			seq.InsertCallback(0.15f + skipDelay, () => canSkip_ = canSkip);
		}
		
		sizeTweener_ = seq;
		seq.Play();
	}

	void _setCanSkip(bool value)
	{
		// Fades the label only when the value changes; these tweens are not stored in
		// sizeTweener_, so the bar animations do not kill them.
		if (canSkip_ != value) {
			if (value)
				skipText.DOColor(Color.white, 0.3f);
			else
				skipText.DOColor(new Color(1f, 1f, 1f, 0f), 0.3f);
		}
		
		canSkip_ = value;
	}
	
	/// <summary>
	/// Adds close tweens that take both bars to half the screen height, starting at time 0 of the
	/// caller's sequence, and returns it; playing the sequence is left to the caller.
	/// </summary>
	public Sequence MakeCloseSequence(Sequence seq, float duration = 0.3f)
	{
		seq.Insert(0, top.DOSizeDeltaY(screenHalfHeight, duration).SetEase(Ease.OutExpo));
		seq.Insert(0, bottom.DOSizeDeltaY(screenHalfHeight, duration).SetEase(Ease.OutExpo));

		return seq;
	}
	
	/// <summary>
	/// Replaces the current bar animation with a close sequence; visible_ and input blocking are
	/// not changed.
	/// </summary>
	public void Close(float duration = 0.3f)
	{
		sizeTweener_.KillIfExists();
		
		var seq = DOTween.Sequence().SetUpdate(false)
			.OnKill(() => {
			sizeTweener_ = null;
		});
		
		MakeCloseSequence(seq, duration);
		
		sizeTweener_ = seq;
	}
	
	/// <summary>
	/// Same as MakeCloseSequence, but takes the bars back to curtainHeight.
	/// </summary>
	public Sequence MakeOpenSequence(Sequence seq, float duration = 0.3f)
	{
		seq.Insert(0, top.DOSizeDeltaY(curtainHeight, duration).SetEase(Ease.OutExpo));
		seq.Insert(0, bottom.DOSizeDeltaY(curtainHeight, duration).SetEase(Ease.OutExpo));

		return seq;
	}
	
	public void Open(float duration = 0.3f)
	{
		sizeTweener_.KillIfExists();
		
		var seq = DOTween.Sequence().SetUpdate(false)
			.OnKill(() => {
				sizeTweener_ = null;
			});
		
		MakeOpenSequence(seq, duration);
		
		sizeTweener_ = seq;
	}
	
	/// <summary>
	/// Builds an action from the action_letter_box_skip template, passing the bars, label, heights
	/// and handler as named parameters; a null handler becomes a no-op. With make_close the open
	/// height is 0, otherwise curtainHeight.
	/// </summary>
	public ActionConverter makeSkipEffectAction(bool make_close = true, Action skipHandler = null)
	{
		if (skipHandler == null)
			skipHandler = () => {};

		return ActionConverter.load(ActionManager.Get("action_letter_box_skip"), new Dictionary<string, object>() {
			{ "self", gameObject },
			{ "$top", top.gameObject },
			{ "$bottom", bottom.gameObject },
			{ "$skip_text", skipText.gameObject },
			{ "$close_height", screenHalfHeight },
			{ "$open_height", make_close ? 0f : curtainHeight },
			{ "$make_open", !make_close },
			{ "skipHandler", skipHandler },
		});
	}
	
	public void Hide()
	{
		if (!visible_)
			return;
		
		// Both bars shrink to zero over 0.7s. Unlike Skip, visible_ is cleared at once, so Show
		// can run again before this ends and kill it.
		canvasGroup_.blocksRaycasts = false;
		
		sizeTweener_.KillIfExists();
		
		var seq = DOTween.Sequence().SetUpdate(false)
			.OnKill(() => {
			sizeTweener_ = null;
		});
		
		seq.Insert(0, top.DOSizeDeltaY(0, 0.7f).SetEase(Ease.OutExpo));
		seq.Insert(0, bottom.DOSizeDeltaY(0, 0.7f).SetEase(Ease.OutExpo));
		
		seq.Insert(0.15f, skipText.DOColor(ColorUtil.transparent, 0.3f));
		
		seq.OnComplete(() => {
			gameObject.SetActive(false);
		});
		
		sizeTweener_ = seq;
		seq.Play();
		
		HideTopText();
		
		visible_ = false;
	}
}
