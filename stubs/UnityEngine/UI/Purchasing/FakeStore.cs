// Stand-in for Unity IAP's store (UnityEngine.Purchasing; Unity's editor "fake store"): every purchase is answered unpaid unless a test approves it.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The only store of the stand-in. It lists the configured products with no price of its own
    /// (an empty price string, so the game shows its datasheet's prices) and answers each purchase
    /// as not paid: OnPurchaseFailed with UserCancelled. Only a test's own call changes the next
    /// answer: ApproveNextPurchaseForTest makes the next purchase succeed
    /// (ProcessPurchase gets the product), FailNextPurchaseForTest picks the failure reason. Nothing
    /// else, no host and no setting, approves a purchase.
    /// </summary>
    public sealed class FakeStore : IStoreController, IExtensionProvider
    {
        static bool approveNext_;
        static PurchaseFailureReason? failNext_;
        static int transactions_;

        readonly IStoreListener listener_;
        readonly ProductCollection products_;
        readonly List<Product> pending_ = new List<Product>();

        FakeStore(IStoreListener listener, ProductCollection products)
        {
            listener_ = listener;
            products_ = products;
        }

        /// <summary>Test only: the next purchase is approved (paid) instead of cancelled.</summary>
        public static void ApproveNextPurchaseForTest()
        {
            approveNext_ = true;
            failNext_ = null;
        }

        /// <summary>Test only: the next purchase fails with this reason (e.g. PaymentDeclined).</summary>
        public static void FailNextPurchaseForTest(PurchaseFailureReason reason)
        {
            approveNext_ = false;
            failNext_ = reason;
        }

        /// <summary>Test only: forgets a pending approval or failure choice.</summary>
        public static void ResetForTest()
        {
            approveNext_ = false;
            failNext_ = null;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var list = new List<Product>();
            foreach (var d in builder.ordered)
            {
                var metadata = new ProductMetadata("");
                list.Add(new Product(d, metadata));
            }
            var store = new FakeStore(listener, new ProductCollection(list));
            listener.OnInitialized(store, store);
        }

        public ProductCollection products
        {
            get { return products_; }
        }

        public void InitiatePurchase(string productId)
        {
            var product = products_.WithID(productId);
            if (product == null)
            {
                listener_.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata("")), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            InitiatePurchase(product);
        }

        /// <summary>Answers at once: approved only after ApproveNextPurchaseForTest, otherwise failed (UserCancelled).</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                return;
            }
            if (pending_.Contains(product))
            {
                listener_.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            bool approve = approveNext_;
            var failure = failNext_ ?? PurchaseFailureReason.UserCancelled;
            approveNext_ = false;
            failNext_ = null;

            if (!approve)
            {
                listener_.OnPurchaseFailed(product, failure);
                return;
            }

            transactions_++;
            product.transactionID = "fake-transaction-" + transactions_;
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
            var result = listener_.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Pending)
            {
                pending_.Add(product);
            }
            else
            {
                Finish(product);
            }
        }

        static void Finish(Product product)
        {
            // A consumable is used up when the purchase completes; a non-consumable keeps its receipt.
            if (product.definition.type == ProductType.Consumable)
            {
                product.receipt = null;
                product.transactionID = null;
            }
        }
    }
}
