/*
 * Wraps the Bazaar in-app billing plugin for a list of shop items. Init starts the plugin with the
 * serialized key and logging flag, asks for the inventory of every item's Bazaar product id, and
 * subscribes to the plugin's static IABEventManager events, which OnDestroy removes again. The
 * inventory result arrives through QueryInventorySucceededEvent and fills skusInfo, which
 * GetSkuInfo and GetPrice read, and a failed query is resent up to a set number of times. Buy
 * allows one purchase at a time, guarded by the buying flag that the purchase result events clear.
 * Product and ProductMetadata turn a BazaarSkuInfo into a numeric price and a display price
 * string.
 */
namespace BazaarManager  {
    using BazaarPlugin;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class BazaarIABManager : MonoBehaviour {
        [SerializeField]
        private bool logs;
        [SerializeField]
        private string key;

        /// <summary>
        /// Maximum number of resends after failed inventory queries; the count in
        /// _attemptsToQuerySkus is never reset, so the cap holds for the component's whole life.
        /// </summary>
        [SerializeField]
        private int attemptsToQuerySkus = 50;

        /// <summary>
        /// Kept from Init so a resend after a failed query rebuilds the same product id list.
        /// </summary>
        private List<NorrizaShopItem> shopItems;
        /// <summary>
        /// Null until the first successful inventory query, so lookups return null or an empty
        /// price until then.
        /// </summary>
        private List<BazaarSkuInfo> skusInfo;

        /// <summary>
        /// True from the moment Buy sends a purchase until a purchase succeeded or failed event
        /// arrives; while it is set, further Buy calls do nothing.
        /// </summary>
        private bool buying;

        /// <summary>
        /// Set as soon as any inventory request has been sent, not when one succeeds; Buy refuses
        /// to start before that.
        /// </summary>
        private bool queryInventoryRegistered;

        private int _attemptsToQuerySkus;

        public BazaarIABManager() {
        }

        private void Awake() {
            // Keeps the object alive across scene loads, so the registered event handlers keep
            // receiving plugin results.
            DontDestroyOnLoad(this);
        }

        public void Init(List<NorrizaShopItem> _shopItems) {
            this.shopItems = _shopItems;

            BazaarIAB.init(key);
            BazaarIAB.enableLogging(logs);
            QueryInventory(shopItems);
            // Each handler added here has a matching removal in OnDestroy, because the events are
            // static and would otherwise keep calling a destroyed component.
            IABEventManager.billingSupportedEvent += BillingSupportedEvent;
            IABEventManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            IABEventManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            IABEventManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
            IABEventManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            IABEventManager.purchaseFailedEvent += PurchaseFailedEvent;
            IABEventManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            IABEventManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
        }

        void OnDestroy() {
            IABEventManager.billingSupportedEvent -= BillingSupportedEvent;
            IABEventManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
            IABEventManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
            IABEventManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
            IABEventManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
            IABEventManager.purchaseFailedEvent -= PurchaseFailedEvent;
            IABEventManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
            IABEventManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
        }

        /// <summary>
        /// Skips the query once any SKU info has arrived; a successful query that returned an empty
        /// list still allows a new request.
        /// </summary>
        public void ReloadQueryInventory(List<NorrizaShopItem> _shopItemList) {
            if (skusInfo != null && skusInfo.Count > 0) {
                return;
            } else {
                QueryInventory(_shopItemList);
            }
        }

        /// <summary>
        /// Sends one query holding every item's non-empty premiumBazaarProductId; items without one
        /// are left out, and an empty item list sends an empty array.
        /// </summary>
        private void QueryInventory(List<NorrizaShopItem> _shopItemList) {
            List<string> productIds = new List<string>();

            foreach (var item in _shopItemList) {
                string productId = item.premiumBazaarProductId;
                if (!string.IsNullOrEmpty(productId)) {
                    productIds.Add(productId);
                }
            }

            BazaarIAB.queryInventory(productIds.ToArray());
            this.queryInventoryRegistered = true;
        }

        public void Buy(string id) {
            if (!this.queryInventoryRegistered) {
                return;
            }

            if (!buying) {
                buying = true;
                GameFSM.Instance.SkipInitializationWhenReturningFromBackground(60f);
                BazaarIAB.purchaseProduct(id);
            }
        }

        /// <summary>
        /// Linear search by product id that returns the first match, or null when nothing matches
        /// or no inventory has arrived yet.
        /// </summary>
        public BazaarSkuInfo GetSkuInfo(string id) {
            BazaarSkuInfo result = null;

            if (skusInfo != null) {
                for (int i = 0; i < skusInfo.Count; i++) {
                    if (skusInfo[i].ProductId == id) {
                        result = skusInfo[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the store's price text for the id, or an empty string when the id is unknown or
        /// the inventory hasn't arrived.
        /// </summary>
        public string GetPrice(string id) {
            if (skusInfo != null) {
                var result = skusInfo.Find(x => x.ProductId == id);
                if (result != null) {
                    return result.Price;
                }
            }
            return string.Empty;
        }

        private void BillingSupportedEvent() {
        }

        private void BillingNotSupportedEvent(string obj) {
        }

        /// <summary>
        /// Replaces skusInfo with the SKU list from the plugin; the purchase list in the first
        /// argument is not kept.
        /// </summary>
        private void QueryInventorySucceededEvent(List<BazaarPurchase> arg1, List<BazaarSkuInfo> arg2) {
            this.skusInfo = arg2;
        }

        /// <summary>
        /// Each failure resends the query while the counter is below the limit; with a limit of 2,
        /// the first and second failures each resend and the third does not.
        /// </summary>
        private void QueryInventoryFailedEvent(string obj) {
            if (_attemptsToQuerySkus < attemptsToQuerySkus) {
                QueryInventory(shopItems);
                _attemptsToQuerySkus++;
            }
        }

        /// <summary>
        /// Both purchase outcomes clear buying, so Buy accepts the next request.
        /// </summary>
        private void PurchaseSucceededEvent(BazaarPurchase obj) {
            buying = false;
        }

        private void PurchaseSuccededEventEditor(string productId) {
            buying = false;
        }

        private void PurchaseFailedEvent(string obj) {
            buying = false;
        }

        private void ConsumePurchaseSucceededEvent(BazaarPurchase obj) {
        }

        private void ConsumePurchaseFailedEvent(string obj) {
        }
    }


    /// <summary>
    /// Built from one BazaarSkuInfo: the product id becomes transactionID, the digits of the price
    /// text become the numeric price, and a copy divided by ten with a fixed currency word becomes
    /// the display string.
    /// </summary>
    public class Product {
        public Product(BazaarSkuInfo _sku) {

            transactionID = _sku.ProductId;
            string _value = _sku.Price;
            string _name = _sku.Title;
            string _desc = _sku.Description;
            string _currencyIso = "IRR";
            // For price text "12,000" the digits give 12000, stored as the decimal price 12000.
            decimal _price = (decimal) ArabicNumbers(_value);
            string newCurrency = Get1930Currency(_value);

            metadata = new ProductMetadata(newCurrency, _name, _desc, _currencyIso, _price);
        }

        /// <summary>
        /// Reads the digits, divides by ten with integer division and appends a fixed currency
        /// word; "12,005" gives 12005 / 10 = 1200, followed by that word.
        /// </summary>
        private static string Get1930Currency(string price) {
            string currency;
            currency = price;
            int intCurrency = ArabicNumbers(currency);
            intCurrency /= 10;
            currency = intCurrency.ToString() + " تومان";
            return currency;
        }

        /// <summary>
        /// Concatenates every digit character in order and parses the result, skipping all other
        /// characters. char.IsDigit also accepts non-Latin decimal digits such as Arabic-Indic
        /// ones, and GetNumericValue maps them to 0–9. Text with no digits yields 1, and more
        /// digits than Int32 can hold makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        private static int ArabicNumbers(string arabicnumbers) {
            string fristNum = string.Empty;
            int i;
            for (i = 0; i < arabicnumbers.Length; i++) {
                if (char.IsDigit(arabicnumbers[i])) {
                    fristNum = fristNum + char.GetNumericValue(arabicnumbers, i);
                }
            }

            int final = 1;
            if (!string.IsNullOrEmpty(fristNum)) {
                final = System.Convert.ToInt32(fristNum);
            }

            return final;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="BazaarManager.Product"/> is available to purchase.
        /// </summary>
        /// <value><c>true</c> if available to purchase; otherwise, <c>false</c>.</value>
        public bool availableToPurchase {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>The metadata.</value>
        public ProductMetadata metadata {
            get;
            internal set;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="BazaarManager.Product"/> has receipt.
        /// </summary>
        /// <value><c>true</c> if has receipt; otherwise, <c>false</c>.</value>
        public bool hasReceipt {
            get;
        }

        /// <summary>
        /// Gets the receipt.
        /// </summary>
        /// <value>The receipt.</value>
        public string receipt {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the transaction identifier.
        /// </summary>
        /// <value>The transaction identifier.</value>
        public string transactionID {
            get;
            internal set;
        }
    }

    /// <summary>
    /// Plain holder for the values passed to the constructor; the parameterless constructor leaves
    /// the strings null and the price zero.
    /// </summary>
    public class ProductMetadata {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice) {
            this.localizedPriceString = priceString;
            this.localizedTitle = title;
            this.localizedDescription = description;
            this.isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public ProductMetadata() {
        }

        public string isoCurrencyCode {
            get;
            internal set;
        }

        public string localizedDescription {
            get;
            internal set;
        }

        public decimal localizedPrice {
            get;
            internal set;
        }

        public string localizedPriceString {
            get;
            internal set;
        }

        public string localizedTitle {
            get;
            internal set;
        }
    }
}
