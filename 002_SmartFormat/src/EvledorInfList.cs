/*
 * Recycles a fixed pool of equally spaced rows, one more than fit the height, for data of any
 * length. The content's y offset decides which data index each slot shows.
 */
using UnityEngine;

public sealed class EvledorInfList : EvledorListBase {
	[SerializeField]
	RectTransform container;



	[SerializeField]
	private float padding = 5f;
	


	protected override int ComputeFirstVisibleIndex() {
		return 0;
	}

	protected override void OnUpdateItems() {
	}

	protected override void SetItemPosition(RectTransform itemTr, int index) {
		float posY = ContentTr.anchoredPosition.y;
        var minItemHeight = adapter.GetMinimumItemSize().y;


        // With item height 40 and padding 5 the step is 45; content y 100 gives floor(100 / 45) =
        // 2 steps, so slot 0 sits at −90 and FillItem gives it data index 2.
        int offsettedItemCount = Mathf.FloorToInt(posY / (minItemHeight + padding));

        var offset = -(minItemHeight + padding) * offsettedItemCount;
        offset = offset + index * -(minItemHeight + padding);

		itemTr.SetParent(container, true);

		itemTr.anchoredPosition = new Vector2(0, offset);
	}

	protected override void FillItem(int index, EvledorListItem item) {
        float posY = ContentTr.anchoredPosition.y;
        var minItemHeight = adapter.GetMinimumItemSize().y;


        int offsettedItemCount = Mathf.FloorToInt(posY / (minItemHeight + padding));

        index += offsettedItemCount;

        adapter.FillItem(index, item);
    }

	protected override int GetItemCount() {
		return GetMaxVisibleCount() + 1;
	}

	protected override int GetMaxVisibleCount() {
		float itemHeight = adapter.GetMinimumItemSize().y;

		return Mathf.CeilToInt(MyTr.sizeDelta.y / (itemHeight + padding)) + 1;
	}

	protected override bool IsVisibleNow(int index, EvledorListItem item) {
		return false;
	}

	protected override void SetContentTransformSize() {
	}
}
