/*
 * Lays out variable-width items left to right inside a horizontally scrolling ScrollRect and
 * tracks which item sits nearest the center. OnUpdateItems caches each item's size and then its x
 * position, and the layout, visibility and snapping methods read these caches. Every LateUpdate
 * scales the live items by their distance from the center and raises onItemChange when the nearest
 * item changes. After a drag ends, a coroutine waits for the scroll velocity to drop and then
 * MoveToItem scrolls the center item into the middle.
 */
using UnityEngine;

using UnityEngine.EventSystems;

using System.Collections;
using ActionEngine;

/// <summary>
/// Items of a EvledorFlowList; OnUpdateScale is called every LateUpdate with a scale of at least 1.
/// </summary>
public abstract class EvledorFlowListItem : EvledorListItem {
	public virtual void OnUpdateScale(float scale) {
	}
}


/// <summary>
/// 가로 방향으로 flow되면서 표시되는 float list
/// </summary>
public sealed class EvledorFlowList : EvledorListBase, IEndDragHandler, IBeginDragHandler {
    
	[System.Serializable]
	public class ItemChangeEvent : UnityEngine.Events.UnityEvent<int> { }


    [SerializeField]
    private RectTransform viewport;

    public ItemChangeEvent onItemChange;


    // Item size & position caches
    Vector2[] itemPositions_;
    Vector2[] itemSizes_;

	// Options
	public float spacing = 5f;
    /// <summary>
    /// Scale given to an item exactly at the center; LateUpdate reduces it by the item's
    /// world-space distance from the center, down to 1.
    /// </summary>
    public float centerScale = 1.5f;
    public float tweenTime = 0.3f;

    Coroutine inertiaWatcher_;

    int centerItemIndex_ = 0;
	public int CenterItemIndex {
		get { return centerItemIndex_; }
	}

	readonly ActionInstance scrollActionInstance_ = new ActionInstance();

	protected override void SetupContentTransform() {
		ContentTr.pivot = new Vector2(0.0f, 0.5f);

		ContentTr.anchorMin = new Vector2(0.0f, 0.5f);
		ContentTr.anchorMax = new Vector2(0.0f, 0.5f);
	}


	/// <summary>
	/// Sizes must be built first because GenerateItemPositions reads itemSizes_.
	/// </summary>
	protected override void OnUpdateItems() {
        itemSizes_ = GenerateItemSizes();
        itemPositions_ = GenerateItemPositions();
	}
    Vector2[] GenerateItemPositions() {
        int itemCount = adapter.GetItemCount();
        var retval = new Vector2[itemCount];
        if(itemCount > 0) {
            float currentX = 0;
            for(int i = 0; i < itemCount; ++i) {
                float width = itemSizes_[i].x;
                float pivotX = adapter.GetItemPivot(i).x;
                // Each position is the item's pivot inside its slot: with widths 100 and 80,
                // spacing 5 and pivot x 0.5, the items sit at 50 and 105 + 40 = 145.
                retval[i] = new Vector2(currentX + width * pivotX, 0);

                currentX += width + spacing;
            }
        }

        return retval;
    }
    Vector2[] GenerateItemSizes() {
        int itemCount = adapter.GetItemCount();
        var retval = new Vector2[itemCount];

        for(int i = 0; i < itemCount; ++i)
            retval[i] = adapter.GetItemSize(i);

        return retval;
    }

	protected override void SetItemPosition(RectTransform itemTr, int index) {
		// Layout은 center-left
		itemTr.anchorMin = new Vector2(0.0f, 0.5f);
		itemTr.anchorMax = new Vector2(0.0f, 0.5f);
        
        itemTr.anchoredPosition = itemPositions_[index];
	}

	protected override void SetContentTransformSize() {
        int itemCount = adapter.GetItemCount();

        // Content 크기 구하기
        float sumWidth = 0;
        for(int i=0;i < itemCount; ++i) {
            float width = itemSizes_[i].x;
            sumWidth += width;
        }
        // Widths 100 and 80 with spacing 5 give 185; the content height is fixed at 10.
        sumWidth += (itemCount - 1) * spacing;

		ContentTr.sizeDelta = new Vector2(sumWidth, 10);
	}


	protected override int ComputeFirstVisibleIndex() {
		float currentX = ContentTr.anchoredPosition.x;

        float contentEdgeLeft = GetContentEdgeLeft();
        // The edges are half of this list's own width either side of zero; content that has not
        // scrolled past the left edge starts at item 0.
        if(currentX >= contentEdgeLeft)
            return 0;

        // Walks widths and gaps until the scrolled-off distance is used up: list width 400 gives
        // edge −200, content x −350 leaves 150, item 0 of width 100 leaves 50, the gap leaves 45,
        // and item 1 of width 100 goes below zero, so 1 is returned.
        float restContentOffset = contentEdgeLeft - currentX;

        int count = adapter.GetItemCount();
		for(int i=0; i < count; ++i) {
            var itemWidth = itemSizes_[i].x;
			restContentOffset -= itemWidth;

            // 내리고 보니 더해진 순간
            if(restContentOffset <= 0)
                return i;

            restContentOffset -= spacing;
		}

		return 0;
	}

	protected override int GetMaxVisibleCount() {
		float itemWidth = adapter.GetMinimumItemSize().x;
        // Uses the smallest item width for an upper bound, e.g. 400 / 80 gives 5, plus 1 = 6; a
        // zero width returns 0 instead of dividing.
        if(itemWidth == 0)
            return 0;

		return Mathf.CeilToInt(MyTr.sizeDelta.x / itemWidth) + 1;
	}

	protected override bool IsVisibleNow(int index, EvledorListItem item) {
		var itemWidth = itemSizes_[index].x;

		RectTransform itemTr = (RectTransform)item.transform;
		float itemX = itemTr.anchoredPosition.x + ContentTr.anchoredPosition.x;

        // The item is taken to span half its width either side of its anchored x plus the content
        // offset.
        float itemEdgeLeft = itemX - itemWidth * 0.5f;
        float itemEdgeRight = itemX + itemWidth * 0.5f;

		float contentEdgeLeft = GetContentEdgeLeft();
        float contentEdgeRight = GetContentEdgeRight();

        if(itemEdgeRight < contentEdgeLeft || itemEdgeLeft > contentEdgeRight)
            return false;

		return true;
	}

    float GetContentEdgeLeft() {
        return -MyTr.sizeDelta.x * 0.5f;
    }
    float GetContentEdgeRight() {
        return (MyTr.sizeDelta.x) * 0.5f;
    }

    Vector3 GetItemPosition(int index) {
        var position2 = itemPositions_[index];
        return new Vector3(position2.x, position2.y, 0);
    }

    void LateUpdate() {
        if(Items.Count == 0)
            return;

        // Items are cast to EvledorFlowListItem below, so every live item must derive from it or
        // the cast throws.
        var centerItem = (EvledorListItem)Items[0];
        var minDistanceToCenter = 9900f;

        var contentLocalToWorld = ContentTr.localToWorldMatrix;
        for(int i = 0; i < Items.Count; ++i) {
            var currentItem = (EvledorFlowListItem)Items[i];

            var itemPosition = GetItemPosition(currentItem.__index);
            var TestItemPosition = contentLocalToWorld.MultiplyPoint3x4(itemPosition);
            // The distance is the world-space x of the item's cached position, so the center is
            // taken as world x = 0.
            var distanceToCenter = Mathf.Abs(TestItemPosition.x);

            if(minDistanceToCenter > distanceToCenter) {
                minDistanceToCenter = distanceToCenter;
                centerItem = currentItem;
            }

            // 스케일 계산하여 업데이트 하기..
            var t = Mathf.Clamp01((centerScale - distanceToCenter) / centerScale);
            var scale = Mathf.Max(1.0f, t * centerScale);
            

            currentItem.OnUpdateScale(scale);
        }

        int centerItemIndex = centerItem.__index;
        // Fires only on a change, and not for an index MoveToItem already stored.
        if(centerItemIndex_ != centerItemIndex) {
            centerItemIndex_ = centerItemIndex;
            onItemChange.Invoke(centerItemIndex);
        }
    }
    public void OnBeginDrag(PointerEventData eventData) {
        scrollActionInstance_.Kill();
        inertiaWatcher_ = inertiaWatcher_.StopCoroutineSafely(this);
    }
    public void OnEndDrag(PointerEventData eventData) {
        inertiaWatcher_ = StartCoroutine(WatchInertia());
    }
    IEnumerator WatchInertia() {
        while(true) {
            if(Mathf.Abs(ScrollRect.velocity.x) <= 150) {
                MoveToItem(centerItemIndex_);
                break;
            }
            yield return null;
        }
    }

	public void MoveToItem(int index, bool useTween = true) {
        var itemCount = GetItemCount();
        if(itemCount <= 1)
            return;

		var itemPosition = itemPositions_[index];

		float sumWidth = ContentTr.sizeDelta.x;
        float viewportWidth = viewport.sizeDelta.x;
        float desiredContentPosCenterX = itemPosition.x - (viewportWidth * 0.5f);
        // Converts the item's x into the ScrollRect's 0–1 horizontal position: item x 145,
        // viewport 100 and content 400 give (145 − 50) / 300 ≈ 0.32.
        float desiredHorizontalNormalized = desiredContentPosCenterX / (sumWidth - viewportWidth);

        scrollActionInstance_.Kill();

        if(useTween)
            AE.PlayUnscaled(ScrollRect.AEHorizontalNormalizedPosition(desiredHorizontalNormalized, 0.5f), scrollActionInstance_);
        else
            ScrollRect.horizontalNormalizedPosition = desiredHorizontalNormalized;

        centerItemIndex_ = index;
	}
}
