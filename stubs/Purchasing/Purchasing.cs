// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): the store initialises on a later frame
// with the products the game adds, none owned; every purchase answers unpaid (failed). Only a test's
// own call to UnityPurchasing.MarkOwnedForTest may mark a product owned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public interface IPurchasingModule { }

    public interface IStoreConfiguration { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IExtensionProvider { }

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        /// <summary>
        /// Setting this has no effect here; Unity IAP then adds the products of its catalog.
        /// </summary>
        public bool useCatalogProvider { get; set; }

        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) => new ConfigurationBuilder();

        /// <summary>
        /// Returns the Google Play configuration whatever T is asked for, so any T it does not
        /// implement throws InvalidCastException; Unity IAP hands back the matching store's
        /// configuration.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration => (T)(object)new GooglePlayConfiguration();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            productIds.Add(id);
            return this;
        }

        private sealed class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            /// <summary>
            /// The key is ignored; Unity IAP keeps it to check Google Play purchases.
            /// </summary>
            public void SetPublicKey(string key) { }
        }
    }

    public sealed class PayoutDefinition
    {
        public string data { get; internal set; } = string.Empty;
    }

    public sealed class ProductDefinition
    {
        public string id { get; internal set; }
        public PayoutDefinition payout { get; } = new PayoutDefinition();
    }

    public sealed class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public bool hasReceipt => UnityPurchasing.owned.Contains(definition.id);
        public string transactionID => hasReceipt ? "test-" + definition.id : null;
    }

    public sealed class ProductCollection
    {
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }

        public Product[] all { get; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    public sealed class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public static class UnityPurchasing
    {
        internal static readonly HashSet<string> owned = new HashSet<string>();

        static UnityPurchasing()
        {
            EngineHost.Resetting += () => owned.Clear();
        }

        /// <summary>For tests only: the store reports the product as bought.</summary>
        public static void MarkOwnedForTest(string productId) => owned.Add(productId);

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.productIds);
            UniRx.Scheduler.MainThread.Schedule(() => listener.OnInitialized(controller, new Extensions()));
        }

        private sealed class Extensions : IExtensionProvider { }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, IEnumerable<string> ids)
            {
                this.listener = listener;
                products = new ProductCollection(ids.Select(id =>
                {
                    var product = new Product();
                    product.definition.id = id;
                    return product;
                }));
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                Debug.Log("Store: purchase of " + productId + " answered unpaid");
                var product = products.WithID(productId) ?? new Product();
                UniRx.Scheduler.MainThread.Schedule(() => listener.OnPurchaseFailed(product,
                    products.WithID(productId) == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}
