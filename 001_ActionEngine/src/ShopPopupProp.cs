/*
 * Carries the shop popup's starting category, which defaults to NONE so that no tab is forced.
 * SetActiveCategory returns the prop for chaining.
 */
using UnityEngine;

/// <summary>
/// Create ShopPopup prop helper class
/// </summary>
public class ShopPopupProp : PopupProp<ShopPopupProp> {

	public ShopPopupProp() {
		ActiveCategory = ShopPopup.Category.NONE;
	}

	public ShopPopup.Category ActiveCategory {
		get;
		private set;
	}

	public ShopPopupProp SetActiveCategory(ShopPopup.Category category) {
		this.ActiveCategory = category;
		return this;
	}
}
