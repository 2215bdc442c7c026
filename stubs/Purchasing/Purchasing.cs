// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that never charges.
// Initialize hands the listener, on the next frame, a store with the products added to the
// builder, all available to purchase. Every purchase answers unpaid on the next frame
// (OnPurchaseFailed with PaymentDeclined); only a test's own call, UnityPurchasing.PayForTest,
// makes the next purchase pay (ProcessPurchase gets the product).
// Written from the game's calls (IAPController, HintMenu).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }

    // Never reported: initialization always succeeds here.
    public enum InitializationFailureReason { }

    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }

        internal ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get { return true; } }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata("$0.99");
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal ProductCollection(List<string> ids) { foreach (string id in ids) all.Add(new Product(id)); }

        public Product WithID(string id)
        {
            foreach (Product product in all) if (product.definition.id == id) return product;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public void AddProduct(string id, ProductType type)
        {
            if (!productIds.Contains(id)) productIds.Add(id);
        }
    }

    public static class UnityPurchasing
    {
        static bool pay;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, new ProductCollection(builder.productIds));
            Engine.Later(() => listener.OnInitialized(store, store));
        }

        // Test switch: the next purchase pays (ProcessPurchase) instead of being declined.
        public static void PayForTest() { pay = true; }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            // Answers on the next frame: the caller sets its "processing" state after this returns.
            public void InitiatePurchase(Product product)
            {
                bool paid = pay;
                pay = false;
                if (paid) Engine.Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
                else Engine.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}
