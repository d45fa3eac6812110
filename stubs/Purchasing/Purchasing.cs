// Plain stand-in for Unity IAP (a billing service, not rebuilt): it initialises at once and ANSWERS UNPAID — every purchase fails with PaymentDeclined.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, bool availableToPurchase)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product WithID(string id)
        {
            foreach (Product p in products)
                if (string.Equals(p.definition.id, id, StringComparison.Ordinal)) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// The module argument is ignored and no store is picked, whereas Unity IAP builds its
        /// configuration around the modules passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }
        public IReadOnlyList<ProductDefinition> products { get { return definitions.AsReadOnly(); } }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only a test's own call sets it: then purchases are paid (ProcessPurchase); otherwise they answer unpaid.
        public static bool TestPaymentsAccepted;
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var found = new List<Product>();
            // Every product is marked available without asking any store. An empty list still
            // reaches OnInitialized, where Unity IAP would call OnInitializeFailed with
            // NoProductsAvailable.
            foreach (ProductDefinition d in builder.products) found.Add(new Product(d, true));
            listener.OnInitialized(new StoreController(listener, new ProductCollection(found.ToArray())),
                                   new ExtensionProvider());
        }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                // The PurchaseProcessingResult that ProcessPurchase returns is dropped, so a
                // Pending answer is never delivered again. Unity IAP keeps pending purchases and
                // sends them to ProcessPurchase again.
                if (TestPaymentsAccepted)
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        private sealed class ExtensionProvider : IExtensionProvider
        {
            private readonly AppleExtensions apple = new AppleExtensions();

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (typeof(T) == typeof(IAppleExtensions)) return (T)(object)apple;
                return default;
            }
        }

        private sealed class AppleExtensions : IAppleExtensions
        {
            // Nothing was ever paid, so there is nothing to restore: report success, send no ProcessPurchase.
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(true);
            }
        }
    }
}
