/*
 * Snaps a horizontal ScrollRect to whole pages, one per child of its content. Dragging cancels any
 * running move. On release, a horizontal velocity past flingThreshold goes to the neighbouring
 * page; otherwise the view snaps to a nearby page. _MoveTo stores CurrentIndex, scrolls by tween
 * or directly, and raises OnPageChanged. _Refresh recounts pages, tells each EvledorPageListItem
 * its index, returns to CurrentIndex and raises OnRefresh.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class EvledorPageList : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	private ScrollRect cScrollRect_;
	private ScrollRect CScrollRect { get { return cScrollRect_ ?? (cScrollRect_ = GetComponent<ScrollRect> ()); } }

	public float flingThreshold = 1000f;

	public event Action<int> OnPageChanged;
	public event Action OnRefresh;

	private bool awaken_;
	void Start() {
		EnsureAwake ();
	}

	private void EnsureAwake() {
		if (awaken_) {
			return;
		}

		awaken_ = true;

		_Refresh (false);
	}

	public int CurrentIndex { get; private set; }
	public int PageCount { get; private set; }

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		CancelMove ();
	}

	void IEndDragHandler.OnEndDrag (PointerEventData eventData)
	{
		var vel = CScrollRect.velocity;
		CScrollRect.StopMovement ();

		var xVel = vel.x;

		// Positive x velocity moves the content right, which brings the previous page into view.
		if( xVel > flingThreshold) {
			PrevPage ();
		} 
		else if (xVel < -flingThreshold) {
			NextPage ();
		} 
		else {
			var currentScrollNormalPosition = CScrollRect.horizontalNormalizedPosition;
			MoveTo(FindClosestIndex(CurrentIndex, currentScrollNormalPosition));
		}
	}

	private void NotifyPageChanged(int pageIndex) 
	{
		if (OnPageChanged != null) {
			OnPageChanged (pageIndex);
		}
	}

	private void NotifyRefresh()
	{
		if (OnRefresh != null) {
			OnRefresh ();
		}
	}

	private int FindClosestIndex (int currentIndex, float scrollNormPos)
	{
		// Another page wins only within 0.1/PageCount of the scroll position; otherwise the
		// current page stays. With 5 pages at 0, 0.25, 0.5, 0.75 and 1 the limit is 0.02. From
		// page 0, a position of 0.26 picks page 1 but 0.2 stays on page 0.
		var minDist = 1.0f / PageCount * 0.1f;
		var resultIndex = currentIndex;

		for (int i = 0; i < PageCount; ++i) {
			if (i == currentIndex) {
				continue;
			}

			var viewIndex = (float)i / (PageCount - 1);
			var dist = Mathf.Abs(viewIndex - scrollNormPos);

			if (minDist > dist) {
				minDist = dist;
				resultIndex = i;
			}
		}

		return resultIndex;
	}

	private void _Refresh(bool useTween = true)
	{
		var content = CScrollRect.content;
		this.PageCount = content.childCount;

		for (int i = 0; i < PageCount; ++i) {
			var node = content.GetChild (i).GetComponent<EvledorPageListItem>();
			if (node != null) {
				node._SetPageIndex (this, i);
			}
		}

		_MoveTo (CurrentIndex, useTween);

		NotifyRefresh ();
	}

	private void _MoveTo(int index, bool useTween = true)
	{
		// NextPage on the last page or PrevPage on the first does nothing and raises no event. A
		// refresh that removes the current page also skips moving.
		if (index < 0 || index >= PageCount) {
			return ;
		}

		this.CurrentIndex = index;

		CancelMove ();

		// With one page the position is zero.
		var scrollNormalPos = PageCount > 1 ? (float)index / (float)(PageCount - 1) : 0f;

		if (useTween) {
			moveTween_ = DOTween.To (() => {
				return CScrollRect.horizontalNormalizedPosition;
			}, (x) => {
				CScrollRect.horizontalNormalizedPosition = x;
			}, scrollNormalPos, 0.5f).SetEase (Ease.OutBack).OnKill (() => {
				moveTween_ = null;
			});

		} else {
			CScrollRect.horizontalNormalizedPosition = scrollNormalPos;
		}

		// Raised at once, before any tween finishes.
		NotifyPageChanged (index);
	}

	public void Refresh()
	{
		EnsureAwake ();
		_Refresh ();
	}

	public void MoveTo(int index, bool useTween = true)
	{
		// Public entry points run EnsureAwake first, so they work even before Start.
		EnsureAwake ();
		_MoveTo (index, useTween);
	}

	public void NextPage()
	{
		EnsureAwake ();
		_MoveTo (CurrentIndex + 1);
	}

	public void PrevPage()
	{
		EnsureAwake ();
		_MoveTo (CurrentIndex - 1);
	}

	private Tween moveTween_;

	private void CancelMove()
	{
		moveTween_.KillIfExists ();
	}
}
