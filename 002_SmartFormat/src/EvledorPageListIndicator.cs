/*
 * Mirrors an EvledorPageList in an indicator. Each list refresh rebuilds the indicator from the
 * page count and current page, and each page change marks that page active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class EvledorPageListIndicator : EvledorIndicator
{
	[SerializeField]
	private EvledorPageList pageList;

	protected override void Awake()
	{
		base.Awake ();

		// A missing pageList stops Awake with an exception.
		if (pageList == null)
			throw new Exception ("you must set pageList");

		pageList.OnRefresh += HandleOnRefresh;
		pageList.OnPageChanged += HandleOnPageChanged;
	}

	protected override void OnDestroy() {
		base.OnDestroy ();
		if (pageList != null) {
			pageList.OnRefresh -= HandleOnRefresh;
			pageList.OnPageChanged -= HandleOnPageChanged;
		}
	}

	void RebuildItems ()
	{
		var pageCount = pageList.PageCount;

		CreateItems (pageCount, pageList.CurrentIndex);
	}

	private void HandleOnRefresh ()
	{
		RebuildItems ();
	}

	void HandleOnPageChanged (int pageIndex)
	{
		SetActiveItem(pageIndex, true);
	}
}
