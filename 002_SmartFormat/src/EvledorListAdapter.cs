/*
 * Supplies a recycled list with its item count, sizes and content. Init is called by the list; it
 * records the template's size and hides the template. CreateItem clones the template for the pool,
 * and FillItem writes an index's data into a reused item. UpdateList runs the list's rebuild and
 * then raises OnUpdateList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class EvledorListAdapterBase : MonoBehaviour
{
	[Tooltip ("아이템을 ListObject의 child로 지정해주세요.")]
	[SerializeField]
	private GameObject itemSource;

	private EvledorListBase list_;
	public EvledorListBase List { get { return list_; } }

	internal void Init (EvledorListBase list)
	{
		this.list_ = list;

		// The template's size becomes the default returned by GetItemSize and GetMinimumItemSize.
		// The template is then hidden so that only clones show.
		this.defaultItemSize_ = itemSource.GetComponent<RectTransform> ().sizeDelta;
		itemSource.SetActive (false);

		OnInitialize ();
	}

	protected virtual void OnInitialize() {}

	private Vector2 defaultItemSize_ = Vector2.zero;

	public Vector2 DefaultItemSize { get { return defaultItemSize_; } }

	public virtual Vector2 GetItemSize (int index)
	{
		return this.defaultItemSize_;
	}

	public virtual Vector2 GetItemPivot (int index)
	{
		return new Vector2 (0.5f, 0.5f);
	}

	public virtual Vector2 GetMinimumItemSize ()
	{
		return this.defaultItemSize_;
	}

	public virtual int GetItemCount ()
	{
		return 0;
	}

	public abstract void FillItem (int index, EvledorListItem item);

	public EvledorListItem CreateItem ()
	{
		var obj = Instantiate (itemSource);
		// Clones keep the template's name and are activated before Initialize links them back to
		// this adapter.
		obj.name = itemSource.name;
		obj.SetActive (true);

		var item = obj.GetComponent<EvledorListItem> ();
		item.Initialize (this);

		return item;
	}

	public event Action OnUpdateList;

	public void UpdateList()
	{
		// Does nothing until Init has run.
		if( list_ == null ) {
			return ;
		}

		list_.UpdateList ();

		if (OnUpdateList != null) {
			OnUpdateList ();
		}
	}
}

public abstract class EvledorListAdapter<T> : EvledorListAdapterBase where T : EvledorListItem
{
	public sealed override void FillItem (int index, EvledorListItem item)
	{
		// The as cast hands OnFillItem null for any item that is not a T.
		OnFillItem (index, item as T);
	}

	public abstract void OnFillItem (int index, T item);
}
