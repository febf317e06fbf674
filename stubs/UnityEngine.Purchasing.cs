// A plain stand-in for the UnityEngine.Purchasing part of the Unity engine (the app store), not the
// engine: only what the scripts in src/ call. It has no way to pay: every purchase is answered unpaid.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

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
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            store.products.all.AddRange(builder.products.Select(d => new Product { definition = d, availableToPurchase = true }));
            // The listener hears OnInitialized inside this call; Unity's purchasing library
            // reports initialization later, asynchronously.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider
    {
        internal IStoreListener listener;

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            // The failure arrives inside this call and ProcessPurchase is never reached; Unity
            // reports a purchase later, after the store replies.
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
