/*
 * Filters a product table by each entry's enabled flag and the social-gaming setting, registers
 * the remaining ids with Unity IAP through UnityPurchasingWrapper, and fills localized prices once
 * the store initializes. ExecutePurchase wraps a store purchase in a Promise: it first asks the
 * UnifiedPurchaseProcessor whether the product's purchase id and value are available, then starts
 * the store purchase and grants it through ProcessPurchase on success. Purchases that arrive with
 * no pending order come back through ProcessPotentialPurchase and are granted the same way, marked
 * as background. Initialize must run before ExecutePurchase or ProcessPurchase, since both use the
 * processor it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityPromise;


public sealed class IapPurchaseManager : IPotentialPurchaseListener {
	private UnityPurchasingWrapper unityPurchasing_;
	private readonly Dictionary<string, IapProductData> productsData_ = new Dictionary<string, IapProductData>();
	private readonly List<string> productIds_ = new List<string>();

	private readonly GameManager gameManager_;
	private readonly GameConfig gameConfig_;
	private UnifiedPurchaseProcessor purchaseProcessor_;

	public List<string> ProductIds {
		get { return productIds_; }
	}

    public IapPurchaseManager(GameManager gameManager, GameConfig gameConfig) {
		gameManager_ = gameManager;
		gameConfig_ = gameConfig;
	}

	/// <summary>
	/// The wrapper calls this for store purchases that don't match its pending order. The product
	/// goes to ProcessPurchase as a background purchase, and Complete is always returned.
	/// </summary>
	PurchaseProcessingResult IPotentialPurchaseListener.ProcessPotentialPurchase(UnityEngine.Purchasing.PurchaseEventArgs e) {
		var purchasedProdId = e.purchasedProduct.definition.id;
		ProcessPurchase(purchasedProdId, true);
		return PurchaseProcessingResult.Complete;
	}

	public void Initialize(UnifiedPurchaseProcessor purchaseProcessor, Dictionary<string, object> iapProductData) {
		purchaseProcessor_ = purchaseProcessor;

		SetupProducts(iapProductData);
		InitializeUnityPurchasing();
	}

	/// <summary>
	/// Both collections are cleared first, so a second call replaces the earlier set rather than
	/// appending to it. Afterwards productIds_ and productsData_ always hold the same ids.
	/// </summary>
	private void SetupProducts(Dictionary<string, object> productsData) {
		productsData_.Clear();
		productIds_.Clear();

		bool useSocialGaming = gameConfig_.features.useSocialGaming;

		foreach (var productItem in productsData) {
			string productId = productItem.Key;
			var productArrtibutes = productItem.Value as Dictionary<string, object>;

			var productData = new IapProductData(productId, productArrtibutes);
			if (!productData.Enabled) {
				continue;
			}

			// Products flagged social-only are dropped whenever the social gaming feature is off.
			if (productData.IsSocialOnly && useSocialGaming == false) {
				continue;
			}

			productsData_.Add(productId, productData);
			productIds_.Add(productId);
		}
	}

	private void InitializeUnityPurchasing() {
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		foreach(var productData in productsData_.Values) {
			bool consumable = productData.IsConsumable();
			var productType = consumable ? ProductType.Consumable : ProductType.NonConsumable;

			// This config flag overrides each product's own type, so every product is registered
			// as Consumable.
			if (gameConfig_.makeAllProductsConsumable) {
				productType = ProductType.Consumable;
			}

			builder.AddProduct(productData.Id, productType);
		}

		LogMediator.LogEvent("purchase", "initialize");

		unityPurchasing_ = new UnityPurchasingWrapper(this);
		// On success the store's product collection supplies the localized prices. A failure is
		// only logged, and no prices are set.
		unityPurchasing_.Initialize(builder, onSuccess:delegate() {
			LogMediator.LogEvent("purchase", "initialize_success");
			SetupLocalizedPrices(unityPurchasing_.GetProducts());
		}, onFailure:delegate(InitializationFailureReason e) {
			LogMediator.LogEvent("purchase", "initialize_failure");
		});
	}

	public Promise<object> ExecutePurchase(string productId) {
		LogMediator.LogEvent("purchase", "buy", productId);

		return new Promise<object>((resolve, reject) => {
			var productData = GetProductData(productId);

			try {
				// The availability check runs before the store is contacted. Any exception it
				// throws rejects the promise, and no store purchase starts.
				purchaseProcessor_.ThrowExceptionIfUnavailable(productData.PurchaseId, productData.PurchaseValue);
			} catch (Exception e) {
				LogMediator.LogEvent("purchase", "buy_unavailable", productId);
				reject(e);
				return;
			}

			// When the store confirms the pending order, the purchase is granted immediately with
			// isBackgroundPurchase false, and the promise resolves with null.
			unityPurchasing_.Purchase(productId, delegate (UnityEngine.Purchasing.Product e) {
				LogMediator.LogEvent("purchase", "buy_success", productId);

				// 소모품의 경우 구매시 바로 처리
				ProcessPurchase(e.definition.id, false);

				resolve(null);

				return PurchaseProcessingResult.Complete;
			}, delegate(PurchaseFailureReason e) {
				LogMediator.LogEvent("purchase", "buy_failed", productId);

				// Every failure other than user cancellation maps to code 201, and cancellation
				// maps to 200. Both are rejected as a StateOperationException.
				int serverErrorCode = 201;
				if (e == PurchaseFailureReason.UserCancelled) {
					serverErrorCode = 200; // 사용자 취소
				}

				reject(StateOperationException.Create(serverErrorCode));
			});
		});
	}

	/// <summary>
	/// Products the store didn't return are skipped and keep whatever price they already had.
	/// </summary>
	private void SetupLocalizedPrices(ProductCollection products) {
		foreach(var productData in productsData_.Values) {
			string productId = productData.Id;
			var product = products.WithID(productId);
			if (product == null) {
				continue;
			}

			productData.SetLocalizedPrice(product.metadata.localizedPriceString);
		}
	}

	public IapProductData GetProductData(string productId) {
		IapProductData productData = null;
		productsData_.TryGetValue(productId, out productData);
		return productData;
	}

	/// <summary>
	/// An id outside the filtered table is ignored silently. Otherwise the USD price is logged as a
	/// transaction, and the processor grants the purchase. Persistent states are saved in Finally
	/// whether the grant succeeds or fails, and errors go through HandleErrorMessages.
	/// </summary>
	public void ProcessPurchase(string productId, bool isBackgroundPurchase) {
		var productData = GetProductData(productId);
		if (productData == null) {
			// 등록되지 않은 아이템에 대한 결제 처리
			return;
		}

		LogMediator.LogTransaction(productData.Price_USD, productId, "default");

		purchaseProcessor_.Purchase(productData.PurchaseId, productData.PurchaseValue, isBackgroundPurchase)
			.Finally(delegate {
				gameManager_.SavePersistentStates(true);
			})
			.HandleErrorMessages()
			.Run();
	}
}
