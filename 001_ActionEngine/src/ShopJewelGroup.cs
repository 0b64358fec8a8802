/*
 * Fills the serialized jewel slots, in order, with the products whose id starts with "jewel_". The
 * order follows the purchase manager's ProductIds list. For example, ids jewel_a, heart_b and
 * jewel_c put jewel_a in slot 0 and jewel_c in slot 1. Slots beyond the matched products are left
 * untouched.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public sealed class ShopJewelGroup : MonoBehaviour, IShopPopupComponent {
	[SerializeField]
	ShopJewelItem[] jewelItems;

	IapPurchaseManager iapPurchaseManager_;

	void IShopPopupComponent.Initialize(ShopPopup popup) {
		iapPurchaseManager_ = Backpack.Locator.Resolve<IapPurchaseManager>();
		UpdateItems();
	}

	void IShopPopupComponent.Unload() {}

	void UpdateItems() {
		List<string> productIds = iapPurchaseManager_.ProductIds;
		List<IapProductData> jewelProducts = new List<IapProductData>(productIds.Count);
		for(int i = 0; i < productIds.Count; i ++) {
			string productId = productIds[i];
			if(!productId.StartsWith("jewel_")) {
				continue;
			}
			
			IapProductData productData = iapPurchaseManager_.GetProductData(productId);
			jewelProducts.Add(productData);
		}

		for(int i = 0; i < jewelProducts.Count; i ++) {
			ShopJewelItem item = jewelItems[i];
			IapProductData product = jewelProducts[i];

			item.Setup(product.Id);
		}
	}
}
