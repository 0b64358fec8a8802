/*
 * Keeps a pool of item objects inside a ScrollRect's content and reuses them as the view scrolls.
 * UpdateList rebuilds in a fixed order. Each scroll event runs RecycleItems, which keeps the items
 * the subclass reports as visible, pools the rest, and fills gaps from the first visible index
 * onward. itemsWithIndex_ maps list index to live item, items_ holds the same live items, and
 * pooledItems_ holds the inactive ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 재활용되는 리스트입니다.
/// 작은 오브젝트가 재활용되며 Content Transform을 돌려서 위치를 설정합니다.
/// </summary>
[RequireComponent (typeof(ScrollRect))]
public abstract class EvledorListBase : MonoBehaviour
{
	[SerializeField]
	protected EvledorListAdapterBase adapter;

	[SerializeField, Tooltip("true로 설정할 경우, Performance에 영향을 줄 수 있음, 조심해서 사용할 것!")]
	private bool sortItemsByIndex = false;

	private ScrollRect scrollRect_;
	protected ScrollRect ScrollRect
	{
		get
		{
			if( scrollRect_ == null ) {
				scrollRect_ = GetComponent<ScrollRect> ();
			}
			return scrollRect_;
		}
	}

	private RectTransform contentTr_;
	protected RectTransform ContentTr
	{
		get
		{
			if( contentTr_ == null ) {
				contentTr_ = ScrollRect.content;
			}
			return contentTr_;
		}
	}
	
	private RectTransform myTr_;
	protected RectTransform MyTr
	{
		get
		{
			if( myTr_ == null ) {
				myTr_ = GetComponent<RectTransform> ();
			}
			return myTr_;
		}
	}
		
	private bool awaken_;
	private void Awake()
	{
		EnsureAwake ();
	}

	public void EnsureAwake()
	{
		if (awaken_) {
			return;
		}

		awaken_ = true;

		// Subscribes before the first UpdateList so every later scroll recycles items. The flag
		// lets callers run setup before Awake without repeating it.
		ScrollRect.onValueChanged.AddListener (OnScrollValueChanged);

		SetupContentTransform ();

		if (this.adapter != null) {
			adapter.Init (this);
			UpdateList ();
		}
	}

	protected virtual void SetupContentTransform()
	{
		// Pins the content to the top centre, which is where the subclass positions count down
		// from.
		this.ContentTr.pivot = new Vector2( 0.5f, 1.0f );
		this.ContentTr.anchorMin = new Vector2(0.5f, 1.0f);
		this.ContentTr.anchorMax = new Vector2(0.5f, 1.0f);
	}

	protected virtual int GetItemCount()
	{
		return adapter.GetItemCount ();
	}

	protected virtual EvledorListItem CreateItem()
	{
		return adapter.CreateItem ();
	}

	protected virtual void FillItem(int index, EvledorListItem item)
	{
		adapter.FillItem (index, item);
	}

	protected abstract void SetItemPosition (RectTransform itemTr, int index);

	protected virtual void OnPoolItem(EvledorListItem item)
	{
		
	}

	protected abstract void SetContentTransformSize();

	protected abstract int GetMaxVisibleCount();

	protected abstract bool IsVisibleNow (int index, EvledorListItem item);

	protected abstract int ComputeFirstVisibleIndex ();

	private void OnDestroy ()
	{
		if (ScrollRect != null) {
			ScrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
		}
	}

	private readonly List<EvledorListItem> items_ = new List<EvledorListItem>();
	public List<EvledorListItem> Items { get { return items_; } }

	protected abstract void OnUpdateItems();

	private void Relayout()
	{
		int itemCount = GetItemCount ();

		SetContentTransformSize ();

		maxVisibleCount_ = GetMaxVisibleCount ();
		// Capping at the item count keeps the pool from growing past what the list can show.
		maxVisibleCount_ = Mathf.Min (maxVisibleCount_, itemCount);
	}

	private void OnScrollValueChanged(Vector2 value)
	{
		RecycleItems ();
	}

	private Dictionary<int, EvledorListItem> itemsWithIndex_ = new Dictionary<int, EvledorListItem> ();
	private Dictionary<int, EvledorListItem> tempItems_ = new Dictionary<int, EvledorListItem> ();

	private int maxVisibleCount_ = 0;

	private bool isRecycling_;
	private void RecycleItems()
	{
		if (adapter == null) {
			return;
		}

		// Blocks a nested pass, such as one started by a scroll event raised while items are
		// placed or filled.
		if (isRecycling_) {
			return;
		}

		isRecycling_ = true;

		tempItems_.Clear ();

		foreach (var kv in itemsWithIndex_) {
			var index = kv.Key;
			var item = kv.Value;

			if (IsVisibleNow (index, item)) {
				tempItems_.Add (index, item);
			} 
			else {
				PoolObject (item);
				items_.Remove (item);
			}
		}

		// Swaps the two maps instead of allocating a new one. tempItems_ ends up holding the old
		// set and is cleared at the next pass.
		var tempRef = itemsWithIndex_;
		itemsWithIndex_ = tempItems_;
		tempItems_ = tempRef;

		int itemCount = GetItemCount ();

		int firstVisibleIndex = ComputeFirstVisibleIndex ();
		// The pool, not the viewport, ends this loop. The number of live items therefore never
		// exceeds the number of pooled objects.
		for (int i = firstVisibleIndex; i < itemCount; i++) {
			if (itemsWithIndex_.ContainsKey (i)) { 
				continue;
			}

			var item = GetPooledObject ();
			if (item == null) {
				break;
			}

			var itemTr = (RectTransform)item.transform;
			SetItemPosition (itemTr, i);
			// The index is stored before FillItem so the adapter can read item.Index while
			// filling.
			item.__index = i;
			FillItem (i, item);

			itemsWithIndex_.Add (i, item);
			items_.Add (item);
		}

		if (sortItemsByIndex) {
			// Reorders siblings by index and stops at the first index that has no live item.
			for (int i = firstVisibleIndex; i < itemCount; i++) {
				EvledorListItem item = null;

				if (!itemsWithIndex_.TryGetValue (i, out item)) {
					break;
				}

				item.transform.SetAsLastSibling ();
			}
		}

		isRecycling_ = false;
	}

	public void UpdateList()
	{
		// Order matters. All items go back to the pool, the subclass recomputes its layout data,
		// Relayout sizes the content and the visible count, ResizePool creates missing objects,
		// and RecycleItems places them.
		PoolAllItems ();
		OnUpdateItems ();
		Relayout ();
		ResizePool ();
		RecycleItems ();
	}

	private void ResizePool()
	{
		int itemsCount = GetPooledObjectCount ();

		// Every object is in the pool at this point, so only the shortfall is created. The pool
		// never shrinks.
		int objectMoreCount = Mathf.Max (0, maxVisibleCount_ - itemsCount);
		for (int i = 0; i < objectMoreCount; i++) {
			var item = CreateItem ();
			var itemTr = item.transform;
			itemTr.SetParent (ContentTr, Vector3.zero, Vector3.one, Quaternion.identity);

			PoolObject (item);
		}
	}

	private void PoolAllItems()
	{
		foreach (var item in itemsWithIndex_.Values) {
			PoolObject (item);
		}

		itemsWithIndex_.Clear ();
		items_.Clear ();
	}

	private readonly Queue<EvledorListItem> pooledItems_ = new Queue<EvledorListItem>();

	private void PoolObject(EvledorListItem item)
	{
		OnPoolItem (item);

		item.gameObject.SetActive (false);
		pooledItems_.Enqueue (item);
	}

	private EvledorListItem GetPooledObject()
	{
		if (pooledItems_.Count == 0) {
			return null;
		}

		var item = pooledItems_.Dequeue ();
		var itemTr = item.transform;
		var itemObj = item.gameObject;

		// Clears any leftover transform before the item is reused and activated.
		itemTr.localPosition = Vector3.zero;
		itemTr.localScale = Vector3.one;
		itemTr.localRotation = Quaternion.identity;

		itemObj.SetActive (true);
		return item;
	}

	private int GetPooledObjectCount()
	{
		return pooledItems_.Count;
	}
}
