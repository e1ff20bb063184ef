// Stand-in for the app store's billing behind the game engine's purchasing API
// (UnityEngine.Purchasing); the store is not rebuilt. It initializes with the products it is asked
// for that the run gave store data for (StoreStandIn.SetProduct), and answers every purchase
// unpaid: declined, or cancelled when the run says so. Only a test's own call to
// StoreStandIn.ApproveNextPurchase makes it approve one, with the receipt given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> products = new List<Product>();
        public Product[] all => products.ToArray();
        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on the next frame, as a store does later.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn(listener);
            foreach (string id in builder.ids)
            {
                if (StoreStandIn.storeData.TryGetValue(id, out ProductMetadata data))
                {
                    store.products.products.Add(new Product { definition = new ProductDefinition { id = id }, metadata = data });
                }
            }
            EngineLoop.frameTasks.Add(() =>
            {
                if (store.products.products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, null);
            });
        }
    }

    /// <summary>The store stand-in; its static members are what a run or a test gives it.</summary>
    public class StoreStandIn : IStoreController, IExtensionProvider
    {
        internal static readonly Dictionary<string, ProductMetadata> storeData = new Dictionary<string, ProductMetadata>();
        private static string _approvedReceipt;
        private readonly IStoreListener _listener;

        internal StoreStandIn(IStoreListener listener) { _listener = listener; }

        /// <summary>Unpaid purchases are cancelled by the user instead of declined.</summary>
        public static bool CancelPurchases { get; set; }

        public static void SetProduct(string id, string title, string description, string priceString, string currencyCode, decimal price) =>
            storeData[id] = new ProductMetadata { localizedTitle = title, localizedDescription = description, localizedPriceString = priceString, isoCurrencyCode = currencyCode, localizedPrice = price };

        /// <summary>For a test only: the next purchase is paid, with this receipt.</summary>
        public static void ApproveNextPurchase(string receipt) => _approvedReceipt = receipt;

        public static void Reset()
        {
            storeData.Clear();
            _approvedReceipt = null;
            CancelPurchases = false;
        }

        public ProductCollection products { get; } = new ProductCollection();

        /// <summary>The answer comes on the next frame.</summary>
        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            string receipt = _approvedReceipt;
            _approvedReceipt = null;
            EngineLoop.frameTasks.Add(() =>
            {
                if (product != null && receipt != null)
                {
                    product.receipt = receipt;
                    _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    _listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable
                        : CancelPurchases ? PurchaseFailureReason.UserCancelled : PurchaseFailureReason.PaymentDeclined);
                }
            });
        }
    }
}
