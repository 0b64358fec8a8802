/*
 * Keeps a set of indicator items cloned from itemSource and highlights one of them. CreateItems
 * adds or destroys items to match the count, resets them all to inactive in list order and
 * activates the initial index. SetActiveItem then moves the highlight from the last active item to
 * the new one, skipping any index out of range.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(UnityEngine.UI.LayoutGroup))]
public class EvledorIndicator : MonoBehaviour {

	[SerializeField]
	[Tooltip("it must contains EvledorIndicatorItem")]
	GameObject itemSource;
	
	List<EvledorIndicatorItem> items_ = new List<EvledorIndicatorItem>();


	int lastIndex_ = -1;



	protected virtual void Awake() {
		if(itemSource == null) throw new System.Exception("you must set itemSource");
	}
	protected virtual void OnDestroy() {
	}



	EvledorIndicatorItem CreateItem() {
		var itemObj = Instantiate(itemSource);
		itemObj.transform.SetParent(transform, Vector3.zero, Vector3.one, Quaternion.identity);

		return itemObj.GetComponent<EvledorIndicatorItem>();
	}
	void RemoveItem(EvledorIndicatorItem item) {
		Destroy(item.gameObject);
	}

	public void CreateItems(int count, int initialIndex = 0) {
		if(count > items_.Count) {
			int itemsToCreate = count - items_.Count;
			for(int i=0;i<itemsToCreate;++i) {
				var item = CreateItem();
				items_.Add(item);
			}
		}
		else if(count < items_.Count) {
			int removeCount = items_.Count - count;
			for(int i = 0; i < removeCount; ++i) {
				var item = items_[i];
				RemoveItem(item);
			}

			// Surplus items are removed from the front, so shrinking 5 items to 3 destroys items 0
			// and 1.
			items_.RemoveRange(0, removeCount);
		}

		// 위에서 순서대로 데이터 삽입
		for(int i=0;i<items_.Count;++i) {
			items_[i].SetActive(false, false);
			items_[i].transform.SetSiblingIndex(i);
		}

		// Clearing lastIndex_ keeps SetActiveItem from returning early when the initial index
		// equals the old one, since every item was just deactivated.
		lastIndex_ = -1;
		SetActiveItem(initialIndex, false);
	}
	EvledorIndicatorItem GetItem(int index) {
		if(!items_.IsValidIndex(index)) return null;

		return items_[index];
	}
	public void SetActiveItem(int index, bool useTween = true) {
		if(lastIndex_ == index) return;

		var lastItem = GetItem(lastIndex_);
		var newItem = GetItem(index);

		if(lastItem != null)
			lastItem.SetActive(false, useTween);
		if(newItem != null)
			newItem.SetActive(true, useTween);

		lastIndex_ = index;
	}
}
