// Stand-in for Unity IAP (UnityEngine.Purchasing): billing answers unpaid. The store knows the
// products it is given (and fetches any asked for later); every purchase ends in OnPurchaseFailed
// as declined, unless test code sets Store.Approve, which hands back the receipt of a paid purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
        public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition;
        public string receipt;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
        void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            store.Add(builder.products);
            Host.Post(() => listener.OnInitialized(store, store));
        }
    }

    // The phone's store: its answers come in a later frame, as the store's own would.
    public class Store : IStoreController, IExtensionProvider
    {
        // Set by test code only: the receipt of a paid purchase of the product, or null to decline.
        public static Func<Product, string> Approve;

        readonly IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        internal Store(IStoreListener listener) { this.listener = listener; }

        internal void Add(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions)
            {
                if (products.WithID(d.id) == null) products.all.Add(new Product { definition = d });
            }
        }

        public void InitiatePurchase(Product product)
        {
            Console.WriteLine("[store] purchase " + product.definition.id);
            Host.Post(() =>
            {
                string receipt = Approve?.Invoke(product);
                if (receipt == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = receipt;
                // The listener's result is ignored here, unlike Unity IAP, where Pending keeps the
                // purchase open until ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        /// <summary>
        /// Only prints here, while Unity IAP finishes the pending transaction with the store.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { Console.WriteLine("[store] confirmed " + product.definition.id); }

        /// <summary>
        /// Always succeeds here without asking any store, so failCallback is never called, while
        /// Unity IAP can fail and report a reason.
        /// </summary>
        public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            Add(additionalProducts);
            Host.Post(successCallback);
        }
    }
}
