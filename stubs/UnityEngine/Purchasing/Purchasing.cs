// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security): a store that is there but never takes money.
// UnityPurchasing.Initialize answers OnInitialized with the configured products (ids and a localized price string);
// a purchase ends in OnPurchaseFailed(PaymentDeclined); the receipt validator refuses every receipt; Apple restore
// answers false. Stand-in only: UnityPurchasing.PayNextPurchaseForTest(), which only a test calls, makes the next
// purchase pay (the listener's ProcessPurchase receives it with a Google Play style receipt).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
        DuplicateTransaction, Unknown
    }
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, AppleAppStore, MacAppStore, fake }

    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
    public interface IPurchasingModule { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string _id, string _storeSpecificId, ProductType _type) { this.id = _id; this.storeSpecificId = _storeSpecificId; this.type = _type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get { return true; } }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string _priceString, string _title, string _description, string _currencyCode, decimal _localizedPrice)
        {
            this.localizedPriceString = _priceString;
            this.localizedTitle = _title;
            this.localizedDescription = _description;
            this.isoCurrencyCode = _currencyCode;
            this.localizedPrice = _localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition _definition, ProductMetadata _metadata) { this.definition = _definition; this.metadata = _metadata; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true here, whereas in Unity it depends on what the store reports.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(this.receipt); } }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;
        internal ProductCollection(List<Product> _products) { this.products = _products; }
        public Product[] all { get { return this.products.ToArray(); } }
        public HashSet<Product> set { get { return new HashSet<Product>(this.products); } }
        public Product WithID(string _id) { return this.products.Find(p => p.definition.id == _id); }
        public Product WithStoreSpecificID(string _id) { return this.products.Find(p => p.definition.storeSpecificId == _id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product _purchasedProduct) { this.purchasedProduct = _purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
        public static StandardPurchasingModule Instance(AppStore _store) { return instance; }
        /// <summary>
        /// Always GooglePlay, whatever store Instance was given; Unity reports the store the app
        /// actually runs on.
        /// </summary>
        public AppStore appStore { get { return AppStore.GooglePlay; } }
        public bool useFakeStoreAlways { get; set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(IPurchasingModule _first, params IPurchasingModule[] _rest) { return new ConfigurationBuilder(); }
        public HashSet<ProductDefinition> Products { get { return new HashSet<ProductDefinition>(this.products); } }

        public ConfigurationBuilder AddProduct(string _id, ProductType _type)
        {
            if (!this.products.Exists(p => p.id == _id)) this.products.Add(new ProductDefinition(_id, _id, _type));
            return this;
        }

        /// <summary>
        /// Returns default, which is null for an interface or class, where Unity returns the
        /// store's configuration object. Calls on the result then fail.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration { return default(T); }
    }

    public static class UnityPurchasing
    {
        private static bool payNext;
        private static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();

        /// <summary>A test's request to pay lasts until the engine is reset (the next test), not beyond.</summary>
        static UnityPurchasing() { EngineLoop.OnReset += () => payNext = false; }

        /// <summary>Stand-in only, for tests: the next InitiatePurchase pays (ProcessPurchase) instead of being declined.</summary>
        public static void PayNextPurchaseForTest() { payNext = true; }

        /// <summary>Stand-in only: the store's price of a product (US dollars; 0.99 when not set).</summary>
        public static void SetStorePrice(string _productId, decimal _price) { prices[_productId] = _price; }

        /// <summary>The store starts at once and hands the listener a controller holding the configured products.</summary>
        public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in _builder.products)
            {
                decimal price;
                if (!prices.TryGetValue(definition.id, out price)) price = 0.99m;
                string priceString = price.ToString("C", CultureInfo.GetCultureInfo("en-US"));
                // The title is the product id and the description is empty. No store is asked, so
                // Initialize never calls OnInitializeFailed as Unity's can.
                products.Add(new Product(definition, new ProductMetadata(priceString, definition.id, string.Empty, "USD", price)));
            }
            StoreController controller = new StoreController(_listener, new ProductCollection(products));
            _listener.OnInitialized(controller, controller);
        }

        /// <summary>
        /// The body is empty: this stub keeps no transaction log to clear.
        /// </summary>
        public static void ClearTransactionLog() { }

        internal static bool TakePayNext()
        {
            bool pay = payNext;
            payNext = false;
            return pay;
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        private readonly HashSet<string> pending = new HashSet<string>();

        public StoreController(IStoreListener _listener, ProductCollection _products) { this.listener = _listener; this.collection = _products; }

        public ProductCollection products { get { return this.collection; } }

        public void InitiatePurchase(string _productId) { this.InitiatePurchase(this.collection.WithID(_productId)); }

        /// <summary>Declined, unless a test asked the next purchase to pay: then ProcessPurchase receives it with a receipt.</summary>
        public void InitiatePurchase(Product _product)
        {
            if (_product == null)
            {
                this.listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (this.pending.Contains(_product.definition.id))
            {
                this.listener.OnPurchaseFailed(_product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!UnityPurchasing.TakePayNext())
            {
                this.listener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string transactionId = "GPA." + Guid.NewGuid().ToString("N");
            string json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", transactionId }, { "packageName", Application.identifier }, { "productId", _product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "purchaseToken", Guid.NewGuid().ToString("N") }
            });
            // The signature is left empty, where a Google Play receipt carries one.
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object> { { "json", json }, { "signature", string.Empty } });
            _product.transactionID = transactionId;
            _product.receipt = JsonConvert.SerializeObject(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", transactionId }, { "Payload", payload } });
            if (this.listener.ProcessPurchase(new PurchaseEventArgs(_product)) == PurchaseProcessingResult.Pending)
            {
                this.pending.Add(_product.definition.id);
            }
        }

        public void ConfirmPendingPurchase(Product _product)
        {
            if (_product != null) this.pending.Remove(_product.definition.id);
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

        /// <summary>Nothing was bought on this device: the restore answers false.</summary>
        public void RestoreTransactions(Action<bool> _callback) { if (_callback != null) _callback(false); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string _message) : base(_message) { }
    }

    public class InvalidSignatureException : IAPSecurityException { }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string _productId, string _orderId, string _packageName, string _purchaseToken, DateTime _purchaseTime)
        {
            this.productID = _productId;
            this.transactionID = _orderId;
            this.packageName = _packageName;
            this.purchaseToken = _purchaseToken;
            this.purchaseDate = _purchaseTime;
        }
        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
    }

    /// <summary>The obfuscated store keys: none are shipped here.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Holds no store keys, so no receipt can be proved genuine: Validate refuses every receipt.</summary>
    public class CrossPlatformValidator
    {
        private readonly string appId;

        public CrossPlatformValidator(byte[] _googlePublicKey, byte[] _appleRootCert, string _appBundleId) { this.appId = _appBundleId; }
        public CrossPlatformValidator(byte[] _googlePublicKey, byte[] _appleRootCert, string _googleBundleId, string _appleBundleId) { this.appId = _googleBundleId; }

        public IPurchaseReceipt[] Validate(string _unityIAPReceipt)
        {
            throw new InvalidSignatureException();
        }
    }
}
