/*
 * Opens a list of hidden-level sets: on open it reloads the sets into the adapter and rebuilds the
 * list. If the prop names a set id the adapter can find, it scrolls to that set.
 */
using UnityEngine;

public sealed class HiddenLevelPopupProp : PopupProp<HiddenLevelPopupProp>
{
	public string ActiveSetId { get; private set; }

	public HiddenLevelPopupProp SetActiveSetId(string setId) {
		ActiveSetId = setId;
		return this;
	}
}

public sealed class HiddenLevelPopup : Popup<HiddenLevelPopup, HiddenLevelPopupProp>
{
	[SerializeField] private EvledorList list;
	[SerializeField] private HiddenLevelAdapter listAdapter;

	protected override void OnOpen() {
		listAdapter.RefreshSets();
		listAdapter.UpdateList();
		
		if (Prop.ActiveSetId != null) {
			var idx = listAdapter.FindIndex(Prop.ActiveSetId);
			if (idx >= 0) {
				list.MoveToItem(idx);
			}
		}
	}
}
