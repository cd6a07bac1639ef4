/*
 * Drives FENLAREXShopManager against the purchasing layers. StartStore boots the shop and records
 * every failure as "productId: log" and every grant by item name in per-test lists. The tests
 * compare those lists with what the shop window, the VIP confirmation, a paid purchase and the
 * Bazaar manager produce. Unpaid store purchases must end as declined failures with nothing left
 * pending. Only DoInGamePurchaseActions or DoSuscriptionPurchaseActions, called with a passed
 * validation, change coins or VIP state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BazaarPlugin;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>SHOP-1, SHOP-2 (packs, VIP, class unlock) and SHOP-11: the store meeting the billing stand-ins.</summary>
    public class StoreTests : ShopTestBase
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these lists start empty every time.
        /// </summary>
        private readonly List<string> failures = new List<string>();
        private readonly List<string> grants = new List<string>();

        private FENLAREXShopManager StartStore()
        {
            FENLAREXShopManager shop = this.BootStore();
            // A failure that carries no product is recorded under "none".
            shop.OnGHPurchaseFailed += (_product, _log) => this.failures.Add((_product == null ? "none" : _product.definition.id) + ": " + _log);
            shop.OnGHPurchaseSuccesfull += (_item, _valid, _receipt, _signature, _transaction) => this.grants.Add(_item.inGameItemName);
            return shop;
        }

        [Fact]
        public void StoreStartsAndPricesEveryProduct()
        {
            FENLAREXShopManager shop = this.StartStore();

            foreach (NorrizaShopItem item in shop.ShopItems)
            {
                // For the current store platform, each item's product id must resolve to a store
                // product.
                Product product = shop.GetShopInfoProductById(item.GetProductId(shop.GetStorePlatform()));
                Assert.True(product != null, item.inGameItemName + " is unknown to the store");
            }
        }

        /// <summary>The shop window's button of an item.</summary>
        private static NorrizaShopItemButton ShopButton(string _inGameName)
        {
            return GladiatorShopWindows.Instance.shopItemsBtn.Single(b => b.shopItem.inGameItemName == _inGameName);
        }

        [Fact]
        public void UnpaidHardCoinPackGrantsNothingAndTheNextPurchaseStillReachesTheStore()
        {
            FENLAREXShopManager shop = this.StartStore();
            int coins = HardCoins();
            GladiatorShopWindows.Instance.Open("Test");
            // Exactly these six buttons are active, in this order, once the window opens.
            Assert.Equal(new[] { "hardCoinPack0", "hardCoinPack1", "hardCoinPack2", "hardCoinPack3", "hardCoinPack4", "vipSubscription" },
                GladiatorShopWindows.Instance.shopItemsBtn.Where(b => b.gameObject.activeInHierarchy).Select(b => b.shopItem.inGameItemName));
            Assert.Equal("+ 2500", ShopButton("hardCoinPack2").rewardText.text);

            Click(ShopButton("hardCoinPack2").buyButton);
            // The second click still reaches the store and fails, which shows the first decline
            // left nothing blocking it.
            Click(ShopButton("hardCoinPack0").buyButton);

            Assert.Equal(new[] { "hard_coin_pack_2: Payment Declined", "hard_coin_pack_0: Payment Declined" }, this.failures);
            Assert.False(shop.PendingTransactions);
            Assert.Empty(this.grants);
            Assert.Equal(coins, HardCoins());
        }

        [Fact]
        public void PaidPurchaseWhoseReceiptIsRefusedGrantsNothingAndStaysPending()
        {
            FENLAREXShopManager shop = this.StartStore();
            int coins = HardCoins();

            // Only the next purchase is paid; because its receipt is refused, the test expects no
            // failure, no grant and a transaction left pending.
            UnityPurchasing.PayNextPurchaseForTest();
            Item("hardCoinPack2").Buy();

            Assert.Empty(this.failures);
            Assert.Empty(this.grants);
            Assert.True(shop.PendingTransactions);
            Assert.Equal(coins, HardCoins());
        }

        [Fact]
        public void ValidatedPackGrantsExactlyItsCoins()
        {
            FENLAREXShopManager shop = this.StartStore();
            LoadArena();
            int coins = HardCoins();

            // The "Passed" validation result is what lets the pack's 2500 coins through.
            shop.DoInGamePurchaseActions(Item("hardCoinPack2"), "Passed");

            Assert.Equal(coins + 2500, HardCoins());
        }

        [Fact]
        public void VipButtonAsksForConfirmationThenReachesTheStoreUnpaid()
        {
            FENLAREXShopManager shop = this.StartStore();
            GladiatorShopWindows.Instance.Open("Test");

            // The first click only opens the confirmation window, so no failure is recorded until
            // its yes button is pressed.
            Click(ShopButton("vipSubscription").buyButton);
            Assert.Empty(this.failures);
            Click(GladiatorShopWindows.Instance.subscriptionInfoWindow.yesButton);

            Assert.Equal(new[] { "vip_subscription: Payment Declined" }, this.failures);
            Assert.False(GameFSM.gameData.GetImVIP(false));
            Assert.False(shop.PendingTransactions);
        }

        [Fact]
        public void ValidatedSubscriptionMakesThePlayerVipUntilItsExpiry()
        {
            FENLAREXShopManager shop = this.StartStore();

            shop.DoSuscriptionPurchaseActions(Item("vipSubscription"), "Passed", DateTime.UtcNow.AddMonths(1), false);
            Assert.True(GameFSM.gameData.GetImVIP(false));

            // A second call whose expiry has already passed leaves the player VIP.
            shop.DoSuscriptionPurchaseActions(Item("vipSubscription"), "Passed", DateTime.UtcNow.AddDays(-1), false);
            Assert.True(GameFSM.gameData.GetImVIP(false));
        }

        [Fact]
        public void BazaarKnowsItsProductsAfterInitAndUnpaidOrPaidPurchasesGrantNothing()
        {
            FENLAREXShopManager shop = this.StartStore();
            BazaarManager.BazaarIABManager bazaar = UnityEngine.Object.FindObjectOfType<BazaarManager.BazaarIABManager>();
            int coins = HardCoins();
            bazaar.Init(shop.ShopItems);
            // The store answers the product query a frame later, to the bridge Init subscribed.
            EngineLoop.Step();
            Assert.NotNull(bazaar.GetSkuInfo("hard_coin_pack_1"));

            bazaar.Buy("hard_coin_pack_1");
            // The first Buy goes unapproved and the second is approved; neither may change the
            // hard-coin balance.
            BazaarIAB.ApproveNextPurchase("hard_coin_pack_1");
            bazaar.Buy("hard_coin_pack_1");

            Assert.Equal(coins, HardCoins());
        }
    }
}
