/*
 * Runs a letterbox overlay whose top and bottom curtain rects grow from zero to curtainHeight on
 * Show and shrink on Hide, or on Skip first close to half the screen height each and then shrink
 * away. A fading skip label and an optional skip handler are used when it is shown with canSkip.
 * visible_ gates Show, Hide and Skip, so repeated calls are ignored. Every curtain sequence uses
 * the id this, so DOTween.Kill(this) stops the previous one before a new one starts.
 * makeSkipEffectAction passes the same objects and heights to an action loaded by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using DG.Tweening;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class BossWarning : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    RectTransform top;

    [SerializeField]
    RectTransform bottom;

    [SerializeField]
    Graphic skipText;

    [SerializeField]
    float curtainHeight = 150.0f;

    [SerializeField]
    Text topText;

    [SerializeField]
    Text descTitleText;

    [SerializeField]
    Text descBodyText;

    [SerializeField]
    GameObject topBar;

    [SerializeField]
    GameObject bottomBar;

    CanvasGroup canvasGroup_;
    RectTransform rootCanvasTr_;
    Action skipHandler_;
    bool canSkip_;
    bool visible_;

    /// <summary>
    /// Half the root canvas height, so the two curtains together can cover the screen. For example,
    /// a 1080-tall canvas gives 540.
    /// </summary>
    float screenHalfHeight
    {
        get { return rootCanvasTr_.rect.height * 0.5f; }
    }

    public static BossWarning Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// The overlay starts inactive with both curtains at zero height and the skip label clear. It
    /// needs a parent Canvas for rootCanvasTr_.
    /// </summary>
    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
        canvasGroup_ = GetComponent<CanvasGroup>();
        rootCanvasTr_ = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        skipText.color = ColorUtil.transparent;
        top.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        bottom.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        HideTopText();
        HideDescText();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks only count while the overlay is shown and was opened with canSkip true.
        if (!visible_ || !canSkip_)
            return;
        Skip();
    }

    public void Skip()
    {
        // The handler is taken and cleared before the visibility check, so it runs at most once. A
        // Skip while hidden just drops it.
        var skipHandler = skipHandler_;
        skipHandler_ = null;
        if (!visible_)
            return;
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_UI_LetterBoxSkip());
        canvasGroup_.blocksRaycasts = false;
        visible_ = false;
        HideTopText();
        HideDescText();
        // Stops any running Show or Hide sequence. SetUpdate(false) keeps the sequence on scaled
        // game time.
        DOTween.Kill(this);
        Sequence seq = DOTween.Sequence().SetId(this).SetUpdate(false);
        // Timeline: from 0 to 0.35s the curtains close to screenHalfHeight, at 0.37s the handler
        // runs behind the closed curtains, from 0.55 to 0.9s they shrink to -50, then the object
        // is deactivated.
        seq.Insert(0, top.DOSizeDeltaY(screenHalfHeight, 0.35f).SetEase(Ease.InSine));
        seq.Insert(0.55f, top.DOSizeDeltaY(-50, 0.35f).SetEase(Ease.InSine));
        seq.Insert(0, bottom.DOSizeDeltaY(screenHalfHeight, 0.35f).SetEase(Ease.InSine));
        seq.Insert(0.55f, bottom.DOSizeDeltaY(-50, 0.35f).SetEase(Ease.InSine));
        seq.Insert(0.1f, skipText.DOColor(ColorUtil.transparent, 0.3f));
        if (skipHandler != null)
            seq.InsertCallback(0.37f, () => skipHandler());
        seq.OnComplete(() => gameObject.SetActive(false));
        seq.Play();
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

    public void ShowDescText()
    {
        descTitleText.gameObject.SetActive(true);
        descBodyText.gameObject.SetActive(true);
        var seq = DOTween.Sequence().SetUpdate(false);
        // The title pulses to 1.2 and back over 0.95s, five times, about 4.75s in all. This
        // sequence has no id, so DOTween.Kill(this) does not stop it.
        seq.Append(descTitleText.transform.DOScale(1.2f, 0.4f)).Append(descTitleText.transform.DOScale(1.0f, 0.55f)).SetLoops(5).Play();
    }

    public void HideDescText()
    {
        descTitleText.gameObject.SetActive(false);
        descBodyText.gameObject.SetActive(false);
    }

    public void ShowBar()
    {
        topBar.SetActive(true);
        bottomBar.SetActive(true);
    }

    public void HideBar()
    {
        topBar.SetActive(false);
        bottomBar.SetActive(false);
    }

    public void Show(bool canSkip, Action skipHandler = null)
    {
        // A second Show while visible is ignored, so the first call's canSkip and handler stay in
        // effect.
        if (visible_)
            return;
        visible_ = true;
        canSkip_ = canSkip;
        skipHandler_ = skipHandler;
        gameObject.SetActive(true);
        canvasGroup_.blocksRaycasts = true;
        skipText.color = ColorUtil.transparent;
        ShowBar();
        DOTween.Kill(this);
        Sequence seq = DOTween.Sequence().SetId(this).SetUpdate(false);
        seq.Insert(0, top.DOSizeDeltaY(curtainHeight, 0.7f).SetEase(Ease.OutBack));
        seq.Insert(0, bottom.DOSizeDeltaY(curtainHeight, 0.7f).SetEase(Ease.OutBack));
        if (canSkip)
            seq.Insert(0.15f, skipText.DOColor(Color.white, 0.3f));
        seq.Play();
    }

    public ActionConverter makeSkipEffectAction(bool make_close = true)
    {
        var arg = new Dictionary<string, object>();
        arg["self"] = gameObject;
        arg["$top"] = top.gameObject;
        arg["$bottom"] = bottom.gameObject;
        arg["$skip_text"] = skipText.gameObject;
        arg["$close_height"] = screenHalfHeight;
        // When closing, the action is told to end with the curtains at zero height. When
        // reopening, it ends at curtainHeight.
        arg["$open_height"] = make_close ? 0.0f : curtainHeight;
        arg["$make_open"] = !make_close;
        // The action gets a no-op handler, so skipHandler_ is not called and visible_ is not
        // changed here.
        arg["skipHandler"] = (Action)(() => { });
        return ActionConverter.load(ActionManager.Get("action_letter_box_skip"), arg);

    }

    public void Hide()
    {
        // Unlike Skip, Hide neither calls nor clears skipHandler_, and it only hides the top text.
        if (!visible_)
            return;
        canvasGroup_.blocksRaycasts = false;
        DOTween.Kill(this);
        Sequence seq = DOTween.Sequence().SetId(this).SetUpdate(false);
        seq.Insert(0, top.DOSizeDeltaY(-50, 0.7f).SetEase(Ease.OutBack));
        seq.Insert(0, bottom.DOSizeDeltaY(-50, 0.7f).SetEase(Ease.OutBack));
        seq.Insert(0.15f, skipText.DOColor(ColorUtil.transparent, 0.3f));
        seq.OnComplete(() => gameObject.SetActive(false));
        seq.Play();
        HideTopText();
        visible_ = false;
    }
}
