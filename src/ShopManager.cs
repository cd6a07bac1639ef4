/*
 * Abstract base that drives Unity IAP for a list of NorrizaShopItems and hands granted purchases
 * to subclass hooks. Init registers each item's Google and iTunes ids and starts UnityPurchasing,
 * whose OnInitialized callback fills the static controller and extension provider that later calls
 * check. BuyProduct records the in-game item name and starts a purchase. Unity IAP then calls
 * ProcessPurchase, which matches the item, unpacks and validates the receipt and routes it to
 * ProcessValidPurchase or ProcessSuscriptionPurchase, or calls OnPurchaseFailed. Subscribers learn
 * the outcome through OnGHPurchaseSuccesfull and OnGHPurchaseFailed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public abstract class ShopManager : MonoBehaviour, IStoreListener {
    /// <summary>
    /// Raised after a granted purchase; the shown callers always pass true for _isValid.
    /// </summary>
    public delegate void PurchaseCorrect(NorrizaShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId);

    public event PurchaseCorrect OnGHPurchaseSuccesfull;

    /// <summary>
    /// Raised from PurchaseFailed with the failed product and a readable reason.
    /// </summary>
    public event Action<Product, string> OnGHPurchaseFailed;

    /// <summary>
    /// Raised by OpenShopWindows; whatever subscribes is what actually opens the shop window.
    /// </summary>
    public event Action<string, bool> OnShopOpenRequest;

    /// <summary>
    /// Static, so the store connection outlives any one ShopManager; once these are set, Init and
    /// InitializePurchasing skip initialization.
    /// </summary>
    private static IStoreController unityStoreController;
    private static IExtensionProvider unityStoreExtensionProvider;

    public List<NorrizaShopItem> ShopItems;

    public MerchantRewardGenerator rewardGenerator;
    public bool debugInfo;
    public GenericMesageWindows purchaseInfoPanel;

    /// <summary>
    /// Set just before InitiatePurchase and cleared by ProcessValidPurchase,
    /// ProcessSuscriptionPurchase or PurchaseFailed; while it is true, BuyProduct ignores requests.
    /// </summary>
    public bool PendingTransactions {
        get;
        private set;
    }

    private ConfigurationBuilder builder;
    /// <summary>
    /// True only while an Apple restore runs; it is passed to DoSuscriptionPurchaseActions as
    /// isRestore.
    /// </summary>
    private bool PendingRestoration;
    /// <summary>
    /// Set by BuyProduct and read by ProcessPurchase to choose between GetItem and GetItemFromId.
    /// </summary>
    private string currentProductInGameName;

    [SerializeField]
    private BazaarManager.BazaarIABManager bazaarManager;

    private static ShopManager instance;
    /// <summary>
    /// Finds the first ShopManager in the loaded scenes on first use; it never creates one, so it
    /// returns null when none exists.
    /// </summary>
    public static ShopManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(ShopManager)) as ShopManager;
            }
            return instance;
        }
        private set {
            instance = value;
        }
    }

    public virtual void Init() {
        // Purchasing starts only while the static controller is still null, so a second
        // ShopManager or a second Init call reuses the existing store connection.
        if (!IsInitialized() && unityStoreController == null) {
            InitializePurchasing();
        }

        DontDestroyOnLoad(this);

        if (purchaseInfoPanel != null) {
            // The field is swapped for the scene copy, so later calls talk to the instance rather
            // than the prefab.
            purchaseInfoPanel = Instantiate(purchaseInfoPanel);
            purchaseInfoPanel.name = "PurchaseInfoWindow";
        }
    }

    protected void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Products must be added to the builder before Initialize, since the builder is the
        // configuration UnityPurchasing reads.
        InitilizeInAppPurchasables();

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized() {
        //Only say we are initialized if both the Purchasing references are set.
        return unityStoreController != null && unityStoreExtensionProvider != null;
    }

    private void InitilizeInAppPurchasables() {
        // Nothing is registered when ShopItems is null or empty, and Initialize then starts with
        // no products; empty ids are skipped per store.
        if (ShopItems != null && ShopItems.Count > 0) {
            foreach (NorrizaShopItem item in ShopItems) {
                if (item.consumable) {
                    if (!string.IsNullOrEmpty(item.GetProductId(NorrizaShopItem.ShopItemStore.GOOGLE)))
                        builder.AddProduct(item.GetProductId(NorrizaShopItem.ShopItemStore.GOOGLE), ProductType.Consumable);
                    if (!string.IsNullOrEmpty(item.GetProductId(NorrizaShopItem.ShopItemStore.ITUNES)))
                        builder.AddProduct(item.GetProductId(NorrizaShopItem.ShopItemStore.ITUNES), ProductType.Consumable);
                }

                // Subscriptions are registered under their Google id too, the id NorrizaShopItem.Buy asks for.
                if (item.isSubcription) {
                    if (!string.IsNullOrEmpty(item.GetProductId(NorrizaShopItem.ShopItemStore.GOOGLE)))
                        builder.AddProduct(item.GetProductId(NorrizaShopItem.ShopItemStore.GOOGLE), ProductType.Subscription);
                    if (!string.IsNullOrEmpty(item.GetProductId(NorrizaShopItem.ShopItemStore.ITUNES)))
                        builder.AddProduct(item.GetProductId(NorrizaShopItem.ShopItemStore.ITUNES), ProductType.Subscription);
                }
            }
        }
    }

    /// <summary>
    /// Matches premiumAndroidProductId without regard to case and also requires inGameItemName to
    /// equal the name saved by BuyProduct, so items sharing a product id are told apart by name;
    /// returns null if none match. Every item needs a non-null premiumAndroidProductId, since
    /// ToLower is called on it.
    /// </summary>
    public NorrizaShopItem GetItem(string _id) {
        foreach (NorrizaShopItem item in ShopItems) {
            var productId = item.premiumAndroidProductId;

            productId = productId.ToLower();

            string Id = _id.ToLower();

            if (productId == Id && this.currentProductInGameName == item.inGameItemName) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Same case-insensitive id match as GetItem but ignoring the in-game name, so the first item
    /// with the id wins.
    /// </summary>
    public NorrizaShopItem GetItemFromId(string _id) {
        foreach (NorrizaShopItem item in this.ShopItems) {
            var productId = item.premiumAndroidProductId;
            productId = productId.ToLower();

            string Id = _id.ToLower();

            if (productId == Id) {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// First item flagged as a subscription, or null when there is none.
    /// </summary>
    public NorrizaShopItem GetSubscriptionItem() {
        var result = this.ShopItems.Find(x => x.isSubcription == true);
        return result;
    }

    /// <summary>
    /// Exact, case-sensitive match on the id for the given store; null when nothing matches.
    /// </summary>
    public NorrizaShopItem SearchItem(string _id, NorrizaShopItem.ShopItemStore _storeType) {
        foreach (NorrizaShopItem item in this.ShopItems) {
            if (item.GetProductId(_storeType) == _id) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Always reports Google as the store.
    /// </summary>
    public NorrizaShopItem.ShopItemStore GetStorePlatform() {
        var platform = NorrizaShopItem.ShopItemStore.GOOGLE;
        return platform;
    }

    /// <summary>
    /// Null when the id is empty, the store is not initialized, or WithID finds no product with
    /// that id.
    /// </summary>
    public Product GetShopInfoProductById(string productId) {
        Product result = null;

        if (!string.IsNullOrEmpty(productId) && IsInitialized()) {
            result = unityStoreController.products.WithID(productId);
        }

        return result;
    }

    public void BuyProduct(string productId, string _productInGameName) {
        // The background-skip toggle is switched on before any check, so it is set even when no
        // purchase starts.
        GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground(true);
        if (!PendingTransactions && IsInitialized()) {
            // Saved before the purchase so ProcessPurchase can match the item by both id and
            // in-game name.
            this.currentProductInGameName = _productInGameName;
            Product product = unityStoreController.products.WithID(productId);
            // Unknown or unavailable products start nothing and leave PendingTransactions false.
            if (product != null && product.availableToPurchase) {
                this.PendingTransactions = true;

                if (this.purchaseInfoPanel != null) {
                    this.purchaseInfoPanel.SendContactingMSG(loadingMessage: false);
                }

                GameFSM.Instance.SkipInitializationWhenReturningFromBackground(60f);
                unityStoreController.InitiatePurchase(product);
            }
        }
    }

    public void RestorePurchases() {
        if (!IsInitialized())
            return;
        GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground(true);
        // Restoring only runs on iPhone and macOS players; on other platforms an initialized store
        // just gets the background-skip toggle set.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            IAppleExtensions apple = unityStoreExtensionProvider.GetExtension<IAppleExtensions>();

            // While this is true, subscription purchases delivered to ProcessPurchase are passed
            // on to the hook as restores.
            this.PendingRestoration = true;

            if (GladiatorShopWindows.Instance != null) {
                GladiatorShopWindows.Instance.restoreButton.gameObject.SetActive(false);
            }

            if (this.purchaseInfoPanel != null) {
                purchaseInfoPanel.SendContactingMSG(loadingMessage: true);
            }

            GameFSM.Instance.SkipInitializationWhenReturningFromBackground(60f);

            // The callback's result flag is not read: the panel gets the success message and the
            // restore button reappears either way.
            apple.RestoreTransactions((result) => {
                this.PendingRestoration = false;

                if (this.purchaseInfoPanel != null) {
                    purchaseInfoPanel.SendMsgSuccess();
                }

                if (GladiatorShopWindows.Instance != null) {
                    GladiatorShopWindows.Instance.restoreButton.gameObject.SetActive(true);
                }
            });
        }
    }

    /// <summary>
    /// Confirms the purchase with the store first, then runs one hook: offers take priority over
    /// hard-coin items. Items that are neither get no hook call but still clear PendingTransactions
    /// and raise the success event.
    /// </summary>
    protected void ProcessValidPurchase(PurchaseEventArgs args, string receipt, NorrizaShopItem item, string signature, string transactionId) {
        GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground(false);
        if (unityStoreController != null) {
            unityStoreController.ConfirmPendingPurchase(args.purchasedProduct);
        }
        if (item.isOffer) {
            DoSpecialOfferPurchaseActions(item, "Passed");
        } else if (item.isHardCoinsPayment) {
            DoInGamePurchaseActions(item, "Passed");
        }

        this.PendingTransactions = false;

        if (this.OnGHPurchaseSuccesfull != null) {
            this.OnGHPurchaseSuccesfull(item, true, receipt, signature, transactionId);
        }
    }

    /// <summary>
    /// Like ProcessValidPurchase, but hands the expiration date and the restore flag to
    /// DoSuscriptionPurchaseActions; non-subscription items get no hook call.
    /// </summary>
    protected void ProcessSuscriptionPurchase(PurchaseEventArgs args, string receipt, NorrizaShopItem item, string signature, DateTime expirationDate, string transactionId) {
        GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground(false);
        if (unityStoreController != null) {
            unityStoreController.ConfirmPendingPurchase(args.purchasedProduct);
        }
        if (item.isSubcription) {
            DoSuscriptionPurchaseActions(item, "Passed", expirationDate, PendingRestoration);
        }

        this.PendingTransactions = false;

        if (this.OnGHPurchaseSuccesfull != null) {
            this.OnGHPurchaseSuccesfull(item, true, receipt, signature, transactionId);
        }
    }

    /// <summary>
    /// Clears the pending flag, turns the reason into text, confirms the product with the store so
    /// it isn't redelivered as pending, and raises OnGHPurchaseFailed.
    /// </summary>
    protected void PurchaseFailed(Product product, PurchaseFailureReason failureReason) {

        GameFSM.Instance.ToggleSkipInitializationWhenReturningFromBackground(false);
        this.PendingTransactions = false;

        // Reasons not listed in the switch keep this generic text.
        string log = "Purchase Fail";
        switch (failureReason) {
            case PurchaseFailureReason.DuplicateTransaction:
                log = "Duplicate Transaction";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                log = "Existing Purchase Pending";
                break;
            case PurchaseFailureReason.PaymentDeclined:
                log = "Payment Declined";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                log = "Product Unavailable";
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                log = "Purchasing Unavailable";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                log = "Signature Invalid";
                break;
            case PurchaseFailureReason.UserCancelled:
                log = "User Cancelled";
                break;
            case PurchaseFailureReason.Unknown:
                log = "Unknown";
                break;
        }

        if (unityStoreController != null) {
            unityStoreController.ConfirmPendingPurchase(product);
        }

        if (this.OnGHPurchaseFailed != null) {
            this.OnGHPurchaseFailed(product, log);
        }

        // The failure message only shows while the shop window exists and is active.
        if (this.purchaseInfoPanel != null && GladiatorShopWindows.Instance != null && GladiatorShopWindows.Instance.isActiveAndEnabled) {
            this.purchaseInfoPanel.SendMsgFailed(log);
        }
    }

    public void OpenShopWindows(string _menuWhereOpened, bool _showItems = true) {
        if (this.OnShopOpenRequest != null) {
            this.OnShopOpenRequest(_menuWhereOpened, _showItems);
        }
    }

    public void CloseShopWindows() {
        // GladiatorShopWindows.Instance must exist here, since it is not null-checked.
        GladiatorShopWindows.Instance.Close(null);
    }

    /// <summary>
    /// Checks only Google ids with exact matching; returns true at the first item whose id equals
    /// the argument.
    /// </summary>
    public bool CheckIfProductIdIsOk(string _productId) {
        bool result = false;
        NorrizaShopItem.ShopItemStore platform = NorrizaShopItem.ShopItemStore.GOOGLE;
        foreach (var item in this.ShopItems) {
            var itemProductId = item.GetProductId(platform);
            if (itemProductId == _productId) {
                result = true;
                break;
            }
        }
        return result;
    }

    #region INTERFACE
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        // Overall Purchasing system, configured with products for this application.
        unityStoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        unityStoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Leaves the static references null, so IsInitialized stays false and BuyProduct and
    /// RestorePurchases do nothing.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _purchaseEvents) {
        #region INIT_VARIABLES_ITEM

        NorrizaShopItem item = null;
        // With no name saved by BuyProduct, the item is matched by id alone.
        if (string.IsNullOrEmpty(this.currentProductInGameName)) {
            item = GetItemFromId(_purchaseEvents.purchasedProduct.definition.storeSpecificId);
        } else {
            item = GetItem(_purchaseEvents.purchasedProduct.definition.storeSpecificId);
        }

        #endregion

        string receipt = string.Empty;
        string transactionId = string.Empty;
        string signature = string.Empty;
        DateTime subscriptionDate = new DateTime();

        #region INIT_VARIABLES_RECEIPT

        // The Unity IAP receipt is JSON with Store and Payload fields; on Android the payload is
        // itself JSON holding the purchase data under json and its signature under signature.
        var dict = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(_purchaseEvents.purchasedProduct.receipt);
        if (dict != null) {
            var store = (string)dict["Store"];
            var payload = (string)dict["Payload"];
            if (Application.platform == RuntimePlatform.Android) {
                var payloadDict = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(payload);
                signature = (string)payloadDict["signature"];
                receipt = (string)payloadDict["json"];
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                // Encoding to Base64 and decoding straight back yields the same text, so receipt
                // ends up equal to the payload.
                byte[] convertedInputBytes = System.Text.Encoding.UTF8.GetBytes(payload);
                string asBase64 = System.Convert.ToBase64String(convertedInputBytes);
                byte[] convertedOutputBytes = System.Convert.FromBase64String(asBase64);
                string asScreenText = System.Text.Encoding.UTF8.GetString(convertedOutputBytes);
                receipt = asScreenText;
            }
        }
        #endregion

        bool isPurchaseValid = true;

        // Validation uses the Google and Apple tangle data and the app's identifier; Validate
        // throws IAPSecurityException for a receipt that fails the check.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try {
            var result = validator.Validate(_purchaseEvents.purchasedProduct.receipt);
            IPurchaseReceipt purchaseReceipt = null;
            var purchaseReceiptIndex = 0;
            // Subscriptions use the last receipt the validator returns, and other items use the
            // first.
            if (item.isSubcription) {
                purchaseReceiptIndex = result.Length - 1;
            } else {
                purchaseReceiptIndex = 0;
            }
            purchaseReceipt = result[purchaseReceiptIndex];

            if (purchaseReceipt != null) {
                GooglePlayReceipt google = purchaseReceipt as GooglePlayReceipt;
                if (null != google) {
                    transactionId = google.transactionID;
                    // The subscription expiry is one calendar month after the purchase date; for
                    // non-Google receipts subscriptionDate keeps the default DateTime value.
                    subscriptionDate = google.purchaseDate.AddMonths(1);
                }

                // A receipt whose product id is not among the Google ids in ShopItems is treated
                // like a failed validation.
                var productCorrect = CheckIfProductIdIsOk(purchaseReceipt.productID);
                if (productCorrect == false) {
                    throw new IAPSecurityException(string.Format("Product id: {0} isn't contained in our product list", purchaseReceipt.productID));
                }
            } else {
                // A null receipt entry completes the transaction without running any hook.
                return PurchaseProcessingResult.Complete;
            }
        } catch (IAPSecurityException) {
            isPurchaseValid = false;
        }

        // Falls back to the product's own transaction id when the receipt didn't provide one.
        if (string.IsNullOrEmpty(transactionId)) {
            transactionId = _purchaseEvents.purchasedProduct.transactionID;
        }

        // The success message is sent before the validity result is known.
        if (this.purchaseInfoPanel != null) {
            purchaseInfoPanel.SendMsgSuccess();
        }

        if (isPurchaseValid) {
            if (item.isSubcription) {
                ProcessSuscriptionPurchase(_purchaseEvents, receipt, item, signature, subscriptionDate, transactionId);
            } else {
                ProcessValidPurchase(_purchaseEvents, receipt, item, signature, transactionId);
            }
            return PurchaseProcessingResult.Complete;
        } else {
            // Pending leaves the purchase unconfirmed in Unity IAP, so no hook runs and the store
            // keeps the transaction open.
            return PurchaseProcessingResult.Pending;
        }
    }

    /// <summary>
    /// Sends the panel's success message first; PurchaseFailed may then send a failure message.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        if (purchaseInfoPanel != null) {
            this.purchaseInfoPanel.SendMsgSuccess();
        }

        PurchaseFailed(product, failureReason);
    }
    #endregion

    #region ABSTRACT_METHODS
    /// <summary>
    /// Subclass hook for hard-coin items; it receives "Passed" as the verification message.
    /// </summary>
    public abstract void DoInGamePurchaseActions(NorrizaShopItem _item, string _verificationMsg);

    /// <summary>
    /// Subclass hook for subscriptions; isRestore is true when the purchase arrived during an Apple
    /// restore.
    /// </summary>
    public abstract void DoSuscriptionPurchaseActions(NorrizaShopItem _item, string _verificationMsg, DateTime expirationDate, bool isRestore);

    /// <summary>
    /// Subclass hook for special offers, which takes priority over DoInGamePurchaseActions for
    /// items flagged as both.
    /// </summary>
    public abstract void DoSpecialOfferPurchaseActions(NorrizaShopItem _item, string _verificationMsg);

    public abstract int GetQuantityByID(string id);
    #endregion
}
