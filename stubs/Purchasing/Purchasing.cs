// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security, and the generated GooglePlayTangle/AppleTangle).
// The store initializes with the products registered, prices from its own small catalogue, and never pays:
// every purchase ends in OnPurchaseFailed. Receipt validation refuses every receipt. Only a test's own call to
// FakeStore.ApproveNextPurchase lets one purchase reach ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> _ids = new Dictionary<string, string>();
        /// <summary>
        /// Takes a single store per call and keeps one id per store name. Unity IAP's IDs.Add
        /// accepts several stores at once.
        /// </summary>
        public void Add(string id, string store) { _ids[store] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _ids.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _ids.GetEnumerator();
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // storeIDs is ignored here. Unity IAP keeps the store-specific ids of the product.
            _products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public class ProductDefinition { public string id; public ProductType type; }
    public class ProductMetadata { public string localizedPriceString; }
    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
    }
    public class ProductCollection
    {
        internal readonly List<Product> _all = new List<Product>();
        public Product[] all => _all.ToArray();
        public Product WithID(string id) => _all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs { public Product purchasedProduct; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener);
            int n = 0;
            foreach (var def in builder._products)
                store.products._all.Add(new Product { definition = def, metadata = new ProductMetadata { localizedPriceString = FakeStore.Catalogue[n++ % FakeStore.Catalogue.Length] } });
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store: never pays.</summary>
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly string[] Catalogue = { "$9.99", "$5.99", "$0.99", "$1.99", "$14.99", "$2.99" };
        static bool _approveNext;
        readonly IStoreListener _listener;
        public ProductCollection products { get; } = new ProductCollection();
        internal FakeStore(IStoreListener listener) { _listener = listener; }

        /// <summary>For tests only: the next purchase is approved by the store (its receipt is still refused by validation).</summary>
        public static void ApproveNextPurchase() { _approveNext = true; }

        public void InitiatePurchase(string productId)
        {
            Product p = products.WithID(productId) ?? new Product { definition = new ProductDefinition { id = productId } };
            if (_approveNext)
            {
                _approveNext = false;
                p.receipt = "{\"Store\":\"fake\",\"Payload\":\"" + productId + "\"}";
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                return;
            }
            Debug.Log("Store: purchase of " + productId + " declined");
            _listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
        }
        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
        /// <summary>
        /// Always reports failure here. Unity IAP asks the App Store and reports the real result.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback(false); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { public IAPSecurityException(string m) : base(m) { } }
    public interface IPurchaseReceipt { }
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        /// <summary>
        /// Throws for every receipt here. Unity IAP parses the receipt and checks its signature.
        /// </summary>
        public IPurchaseReceipt[] Validate(string receipt) => throw new IAPSecurityException("Receipt refused");
    }
}

public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
public static class AppleTangle { public static byte[] Data() => new byte[0]; }
