/*
 * Places equal-size items in a fixed number of columns, filling row by row downward, with each
 * cell sized by the adapter's minimum item size and no spacing. The columns are centered
 * horizontally under the top of the content.
 */
using UnityEngine;

public class EvledorGridList : EvledorListBase {
	[SerializeField]
	private int columnCount = 3;


	// Item size & position
	Vector2[] itemPositions_;
	




	protected override void OnUpdateItems() {
		itemPositions_ = GenerateItemPositions();
	}
	Vector2[] GenerateItemPositions() {
		int itemCount = adapter.GetItemCount();
		var itemSize = adapter.GetMinimumItemSize();

		Vector2[] retval = new Vector2[itemCount];

		// Shifts the first column left so the columns center on the anchor: 3 columns of width 100
		// start at −100.
		float offsetX = -(columnCount-1) * 0.5f * itemSize.x;

		for(int i = 0; i < itemCount; ++i) {
			// Here column holds the row number and row holds the column number; item 4 with 3
			// columns lands at row 1, column 1, i.e. x 0 and y −1.5 item heights.
			int column = i / columnCount;
			int row = i - column * columnCount;

			float x = offsetX + row * itemSize.x;
			float y = -itemSize.y * 0.5f - column * itemSize.y;

			retval[i] = new Vector2(x, y);
		}
		return retval;
	}

	protected override void SetItemPosition(RectTransform itemTr, int index) {
		itemTr.anchorMin = new Vector2(0.5f, 1.0f);
		itemTr.anchorMax = new Vector2(0.5f, 1.0f);
	    itemTr.anchoredPosition = itemPositions_[index];
	}

	protected override int GetMaxVisibleCount() {
		float itemHeight = adapter.GetMinimumItemSize().y;
		// Rows that fit the list height, plus one, times the columns.
		return (Mathf.CeilToInt(MyTr.sizeDelta.y / itemHeight) + 1) * columnCount;
	}

	protected override void SetContentTransformSize() {
		var itemSize = adapter.GetMinimumItemSize();
		int itemCount = adapter.GetItemCount();

		int rowCount = Mathf.CeilToInt((float)itemCount / (float)columnCount);
		float height = rowCount * itemSize.y;
		
		ContentTr.sizeDelta = new Vector2(10, height);
	}

	protected override bool IsVisibleNow(int index, EvledorListItem item) {
		float itemHeight = adapter.GetMinimumItemSize().y;

		RectTransform itemTr = (RectTransform)item.transform;
		float itemY = itemTr.anchoredPosition.y + ContentTr.anchoredPosition.y;

		float contentHeight = MyTr.sizeDelta.y;

		return (itemY <= (itemHeight * 0.5f) && itemY >= -(contentHeight + itemHeight * 0.5f));
	}

	protected override int ComputeFirstVisibleIndex() {
		var itemSize = adapter.GetMinimumItemSize();
		float currentY = ContentTr.anchoredPosition.y;
		
		return Mathf.Max(0, (int)(currentY / itemSize.y) * columnCount);
	}
}
