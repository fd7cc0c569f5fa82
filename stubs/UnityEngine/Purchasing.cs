// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that declines every payment unless a
// test sets UnityPurchasing.paysForTests.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public static class UnityPurchasing
    {
        /// <summary>Only a test may set this; then the store pays instead of declining.</summary>
        public static bool paysForTests;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Controller controller = new Controller { listener = listener };
            foreach (ProductDefinition d in builder.definitions)
                controller.products.all.Add(new Product { definition = d, availableToPurchase = true });
            // This calls OnInitialized before returning and never calls OnInitializeFailed.
            // Unity's store initializes asynchronously and reports to the listener later.
            listener.OnInitialized(controller, new Extensions());
        }

        class Extensions : IExtensionProvider { }

        class Controller : IStoreController
        {
            internal IStoreListener listener;
            readonly ProductCollection collection = new ProductCollection();
            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(string productId)
            {
                Product product = collection.WithID(productId);
                if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                if (paysForTests)
                {
                    Engine.Print("[store] paid: " + product.definition.id);
                    // The result of ProcessPurchase is ignored, so Pending counts as Complete.
                    // Unity keeps a pending purchase open until ConfirmPendingPurchase is called.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    Engine.Print("[store] payment declined: " + product.definition.id);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
