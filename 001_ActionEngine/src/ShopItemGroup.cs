/*
 * Shows an item's localized name and description, looked up as items.<itemId>_name and
 * items.<itemId>_desc, plus its owned count. OnEnable subscribes to the item state and draws the
 * count without a tween; later updates tween. OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ShopItemGroup : MonoBehaviour, IShopPopupComponent {
	public string itemId;

	[SerializeField]
	Text nameText;
	[SerializeField]
	Text descText;
	[SerializeField]
	EvledorNumberText countText;

	PlayerItemState itemState_;

	public void Initialize(ShopPopup popup) {
		UpdateDescription();
	}

	public void Unload() { }

	void UpdateDescription() {
		// 데이터 가져오기
		string nameKey = "items." + itemId + "_name";
		string descKey = "items." + itemId + "_desc";

		// locale로 텍스트 설정하기
		string nameString = Locale.Text(nameKey);
		string descString = Locale.Text(descKey);

		// 실제로 텍스트 수정하기
		nameText.text = nameString;
		descText.text = descString;
	}

	void OnEnable() {
		PlayerInventoryService inventoryService = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerInventoryService>();
		// The state is fetched again on each enable, so the current itemId is used every time the
		// group is shown.
		itemState_ = inventoryService.GetItem(itemId);
		itemState_.Listen(OnItemUpdate);

		UpdateDisplay(false);
	}

	void OnDisable() {
		itemState_.Unlisten(OnItemUpdate);
	}

	void OnItemUpdate() {
		UpdateDisplay(true);
	}

	public void UpdateDisplay(bool useTween) {
		countText.SetNumber(itemState_.safeCount.UnsafeValue, useTween);
	}
}
