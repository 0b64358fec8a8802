/*
 * Lays out a recycled list as a single vertical column. OnUpdateItems caches each item's position
 * from the adapter's per-item heights. The base class then uses those positions, the content size,
 * the visible count and the first visible index to decide which pooled items show where. Content
 * size and visibility use the adapter's minimum item size instead.
 */
using UnityEngine;

public sealed class EvledorList : EvledorListBase
{
	[SerializeField]
	private float padding = 5.0f;

	private Vector2[] itemPositions_;

	public void MoveToItem(int index)
	{
		int itemCount = GetItemCount ();
		if (itemCount <= 1) {
			return;
		}

		// Turns the cached centre into the distance from the content top to the item's top edge.
		// With 100-high items and padding 5, item 2 sits at -260, giving 260 - 50 = 210.
		var itemPos = -itemPositions_ [index].y - adapter.GetItemSize (index).y * 0.5f;

		var vp = ScrollRect.viewport;
		if( vp == null ) {
			vp = (RectTransform) ScrollRect.transform;
		}

		var containerHeight = ContentTr.sizeDelta.y - vp.sizeDelta.y;
		// A vertical normalized position of 1 is the top, so distance 0 maps to 1. Distances
		// beyond the scrollable range clamp to the bottom.
		var norm = 1.0f - Mathf.Clamp01 (itemPos / containerHeight);

		ScrollRect.verticalNormalizedPosition = norm;
	}

	protected override void OnUpdateItems ()
	{
		itemPositions_ = GenerateItemPositions ();
	}

	private Vector2[] GenerateItemPositions()
	{
		int itemCount = adapter.GetItemCount ();
		var positions = new Vector2[itemCount];

		if (itemCount > 0) {
			// Starts at minus half the first height and steps down by each height plus padding.
			// Heights of 100 with padding 5 give -50, -155, -260.
			float posY = -adapter.GetItemSize (0).y * 0.5f;
			for( int i = 0; i < itemCount; i++ ) {
				float itemHeight = adapter.GetItemSize (i).y;

				positions [i] = new Vector2 (0, posY);
				posY -= itemHeight + padding;
			}
		}

		return positions;
	}

	protected override void SetItemPosition (RectTransform itemTr, int index)
	{
		itemTr.anchorMin = new Vector2(0.5f, 1.0f);
		itemTr.anchorMax = new Vector2(0.5f, 1.0f);
		itemTr.anchoredPosition = itemPositions_ [index];
	}

	protected override void SetContentTransformSize()
	{
		float itemHeight = adapter.GetMinimumItemSize ().y;
		int itemCount = adapter.GetItemCount ();

		// Three 100-high items with padding 5 give 105 * 2 + 100 = 310.
		float contentHeight = (itemHeight + padding) * (itemCount - 1) + itemHeight;

		ContentTr.sizeDelta = new Vector2 (10f, contentHeight);
	}

	protected override int GetMaxVisibleCount ()
	{
		var itemHeight = adapter.GetMinimumItemSize ().y;

		// A 300-high view with 100-high items and padding 5 gives ceil(2.86) + 1 = 4.
		return Mathf.CeilToInt (this.MyTr.sizeDelta.y / (itemHeight + padding)) + 1;
	}

	protected override bool IsVisibleNow (int index, EvledorListItem item)
	{
		var itemHeight = adapter.GetMinimumItemSize ().y;

		var itemTr = (RectTransform)item.transform;

		var itemPos = itemTr.anchoredPosition.y + ContentTr.anchoredPosition.y;
		var viewportHeight = this.MyTr.sizeDelta.y;

		return itemPos <= itemHeight*0.5f && itemPos >= -viewportHeight - itemHeight*0.5f; 
	}

	protected override int ComputeFirstVisibleIndex ()
	{
		var itemSize = adapter.GetMinimumItemSize ();
		var y = ContentTr.anchoredPosition.y;

		// A scroll of 320 with a row step of 105 gives index 3. Scrolling past the top clamps to
		// 0.
		return Mathf.Max(0, (int) (y / (itemSize.y + padding)));
	}
}
