// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing, ConfigurationBuilder, IStoreListener, IStoreController, ...): a billing stand-in that answers unpaid.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        UserCancelled = 4,
        PaymentDeclined = 5,
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1,
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    /// <summary>Store-specific extensions; the stand-in store has none.</summary>
    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    /// <summary>The game's side of the store: told when the store is ready and how purchases end.</summary>
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>The store module; the stand-in has one store, FakeStore.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule instance_;

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance_ == null)
            {
                instance_ = new StandardPurchasingModule();
            }
            return instance_;
        }
    }

    /// <summary>The products the game sells, given to UnityPurchasing.Initialize.</summary>
    public class ConfigurationBuilder
    {
        readonly HashSet<ProductDefinition> products_ = new HashSet<ProductDefinition>();
        readonly List<ProductDefinition> order_ = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        internal List<ProductDefinition> ordered
        {
            get { return order_; }
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            var d = new ProductDefinition(id, type);
            if (products_.Add(d))
            {
                order_.Add(d);
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Starts the store with the builder's products; the listener's OnInitialized gets the store
        /// controller (at once: the stand-in store has nothing to fetch).
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null || builder == null)
            {
                throw new System.ArgumentNullException(listener == null ? "listener" : "builder");
            }
            FakeStore.Initialize(listener, builder);
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    /// <summary>A store module given to ConfigurationBuilder.Instance.</summary>
    public interface IPurchasingModule
    {
    }
}
