// Stand-in for the Cafe Bazaar billing plug-in (BazaarPlugin: BazaarIAB, IABEventManager,
// BazaarSkuInfo, BazaarPurchase). Billing is supported and the asked products are listed a frame later, as
// the store answers (with no price known, there being no store to ask); every purchase fails as unpaid, unless a test has called
// the stand-in-only BazaarIAB.ApproveNextPurchase(productId) for that product.
using System;
using System.Collections.Generic;

namespace BazaarPlugin
{
    public class BazaarSkuInfo
    {
        public string ProductId { get; set; }
        public string Title { get; set; }
        public string Price { get; set; }
        public string Description { get; set; }
    }

    public class BazaarPurchase
    {
        public string ProductId { get; set; }
    }

    public static class IABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<BazaarPurchase>, List<BazaarSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<BazaarPurchase> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<BazaarPurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }

        internal static void RaiseQueryInventorySucceeded(List<BazaarPurchase> _purchases, List<BazaarSkuInfo> _skus)
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(_purchases, _skus);
            }
        }

        internal static void RaisePurchaseSucceeded(BazaarPurchase _purchase)
        {
            if (purchaseSucceededEvent != null)
            {
                purchaseSucceededEvent(_purchase);
            }
        }

        internal static void RaisePurchaseFailed(string _error)
        {
            if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(_error);
            }
        }
    }

    public static class BazaarIAB
    {
        private static readonly List<string> approved = new List<string>();

        static BazaarIAB() { UnityEngine.EngineLoop.OnReset += () => approved.Clear(); }

        public static bool LoggingEnabled { get; private set; }

        /// <summary>Stand-in only: a test makes the next purchase of this product pay.</summary>
        public static void ApproveNextPurchase(string _productId)
        {
            approved.Add(_productId);
        }

        public static void init(string _publicKey)
        {
            IABEventManager.RaiseBillingSupported();
        }

        public static void enableLogging(bool _enable)
        {
            LoggingEnabled = _enable;
        }

        /// <summary>Lists the asked products on the next frame; the player owns none.</summary>
        public static void queryInventory(string[] _skus)
        {
            List<BazaarSkuInfo> skus = new List<BazaarSkuInfo>();
            foreach (string sku in _skus)
            {
                skus.Add(new BazaarSkuInfo { ProductId = sku, Title = sku, Price = string.Empty, Description = string.Empty });
            }
            Action answer = null;
            answer = () =>
            {
                UnityEngine.EngineLoop.OnUpdate -= answer;
                IABEventManager.RaiseQueryInventorySucceeded(new List<BazaarPurchase>(), skus);
            };
            UnityEngine.EngineLoop.OnUpdate += answer;
        }

        public static void purchaseProduct(string _productId)
        {
            if (approved.Remove(_productId))
            {
                IABEventManager.RaisePurchaseSucceeded(new BazaarPurchase { ProductId = _productId });
            }
            else
            {
                IABEventManager.RaisePurchaseFailed("Purchase not paid");
            }
        }
    }
}
