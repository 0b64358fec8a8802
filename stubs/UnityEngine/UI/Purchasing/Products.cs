// Stand-in for Unity IAP (UnityEngine.Purchasing.Product, ProductDefinition, ProductMetadata, ProductCollection, ProductType): plain product data.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Has no Subscription member, unlike Unity IAP, whose ProductType also has Subscription = 2.
    /// </summary>
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as ProductDefinition;
            return other != null && other.storeSpecificId == storeSpecificId;
        }

        public override int GetHashCode()
        {
            return storeSpecificId == null ? 0 : storeSpecificId.GetHashCode();
        }
    }

    /// <summary>What the store says about a product: its localized price.</summary>
    public class ProductMetadata
    {
        /// <summary>
        /// Takes only the price string; Unity IAP's ProductMetadata constructor also takes title,
        /// description, currency code and the decimal price.
        /// </summary>
        public ProductMetadata(string priceString)
        {
            localizedPriceString = priceString;
        }

        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; internal set; }

        /// <summary>The purchase receipt; null until a purchase of the product was approved.</summary>
        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class ProductCollection
    {
        readonly List<Product> products_;

        internal ProductCollection(List<Product> products)
        {
            products_ = products;
        }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            foreach (var p in products_)
            {
                if (p.definition.id == id)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
