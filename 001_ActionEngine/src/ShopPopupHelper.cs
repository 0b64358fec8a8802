/// <summary>
/// Reuses an open shop popup by switching its tab; otherwise it opens a new popup on that category.
/// </summary>
public static class ShopPopupHelper {
	public static void GoShop(ShopPopup.Category category) {
		var popup = PopupSystem.Default.FindPopup<ShopPopup>();

		if(popup != null) {
			popup.SetCategory(category);
		} else {
			Popup<ShopPopup, ShopPopupProp>.Create()
				.SetActiveCategory(category)
				.Open();
		}
	}
}
