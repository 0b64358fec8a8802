/*
 * Adapts Unity IAP's IStoreListener callbacks into per-call success and failure handlers, tracking
 * at most one pending order by product id. Initialize may run only once, and its handlers are
 * invoked once and then cleared. Purchase records the pending id and handlers, then starts the
 * store purchase. ProcessPurchase and OnPurchaseFailed route results for that id to those
 * handlers, clearing the pending state before invoking them. Any other purchase goes to the
 * potential-purchase listener. Purchase needs a completed initialization.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public sealed class UnityPurchasingWrapper : IStoreListener
{
	public delegate UnityEngine.Purchasing.PurchaseProcessingResult PurchaseSuccessHandler(UnityEngine.Purchasing.Product e);

	// 참고: `이미 보유한 상품`인 경우 구매 실패 코드로 `e`를 내려주지 않음
	public delegate void PurchaseFailureHandler(PurchaseFailureReason e);

	readonly IPotentialPurchaseListener potentialPurchaseListener_;
	/// <summary>
	/// This is set on the first Initialize, so later calls fail instead of calling
	/// UnityPurchasing.Initialize again.
	/// </summary>
	bool initializeCalled_;
	IStoreController storeController_;
	IExtensionProvider storeProvider_;

	Action onInitializeSuccess_;
	Action<InitializationFailureReason> onInitializeFailure_;

	string purchasingProductId_;
	PurchaseSuccessHandler onPurchaseSuccess_;
	PurchaseFailureHandler onPurchaseFailure_;

	public UnityPurchasingWrapper(IPotentialPurchaseListener potentialPurchaseListener)
	{
		potentialPurchaseListener_ = potentialPurchaseListener;
	}

	void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.storeController_ = controller;
		this.storeProvider_ = extensions;

		onInitializeSuccess_?.Invoke();

		// Both init handlers are dropped after one use, so neither can fire twice.
		this.onInitializeSuccess_ = null;
		this.onInitializeFailure_ = null;
	}

	void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
	{
		onInitializeFailure_?.Invoke(error);

		this.onInitializeSuccess_ = null;
		this.onInitializeFailure_ = null;
	}

	PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
	{
		string purchasedProductId = e.purchasedProduct.definition.id;

		// 주문한 상품인 경우의 처리
		if (purchasingProductId_ == purchasedProductId) {
			// The handler is copied and the pending fields are cleared before it runs, so the
			// handler itself can start a new Purchase.
			PurchaseSuccessHandler successHandler = onPurchaseSuccess_;
			{
				this.purchasingProductId_ = null;
				this.onPurchaseSuccess_ = null;
				this.onPurchaseFailure_ = null;
			}

			// With no success handler, a matched purchase falls through to the potential-purchase
			// listener.
			if (successHandler != null) {
				return successHandler(e.purchasedProduct);
			}
		}

		return potentialPurchaseListener_.ProcessPotentialPurchase(e);
	}

	void IStoreListener.OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureReason p)
	{
		// Failures for any product other than the pending one are dropped without notifying
		// anyone.
		string purchasedProductId = i.definition.id;

		// 주문한 상품인 경우의 처리
		if (purchasingProductId_ == purchasedProductId) {
			PurchaseFailureHandler failureHandler = onPurchaseFailure_;
			{
				this.purchasingProductId_ = null;
				this.onPurchaseSuccess_ = null;
				this.onPurchaseFailure_ = null;
			}

			failureHandler?.Invoke(p);

			return;
		}
	}

	public void Initialize(ConfigurationBuilder builder, Action onSuccess, Action<InitializationFailureReason> onFailure)
	{
		// .Initialize()는 첫 호출이 아니면 예외 처리 됨
		if (initializeCalled_) {
			// A repeat call reports PurchasingUnavailable rather than reinitializing.
			onFailure?.Invoke(InitializationFailureReason.PurchasingUnavailable);
			return;
		}

		initializeCalled_ = true;

		this.onInitializeSuccess_ = onSuccess;
		this.onInitializeFailure_ = onFailure;

		UnityPurchasing.Initialize(this, builder);
	}

	public UnityEngine.Purchasing.ProductCollection GetProducts()
	{
		if (storeController_ == null) {
			// This stays null until initialization has succeeded.
			return null;
		}

		return storeController_.products;
	}

	public void Purchase(string productId, PurchaseSuccessHandler onSuccess, PurchaseFailureHandler onFailure)
	{
		// Fails immediately when the store isn't ready or another order is pending, so only one
		// purchase is in flight at a time.
		if (storeController_ == null || purchasingProductId_ != null) {
			onFailure?.Invoke(PurchaseFailureReason.PurchasingUnavailable);
			return;
		}

		purchasingProductId_ = productId;
		onPurchaseSuccess_ = onSuccess;
		onPurchaseFailure_ = onFailure;

		// 소모품 여부 확인
		UnityEngine.Purchasing.Product prod = storeController_.products.WithID(productId);

		// 비소모품의 경우 영수증이 존재한다면 구매를 하지 않고 성공 처리
		if (prod.hasReceipt && prod.definition.type == ProductType.NonConsumable) {
			// A NonConsumable that already has a receipt succeeds at once without contacting the
			// store. The pending id is cleared so another purchase can start, and the handler's
			// return value is not used.
			purchasingProductId_ = null;
			if (onSuccess != null) {
				onSuccess(prod);
			}

			return;
		}

		// 구매 요청
		storeController_.InitiatePurchase(productId);
	}
}
